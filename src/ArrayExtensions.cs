namespace AdventureCore
{
    public static class ArrayExtensions
    {
        // A random element, or the default value when the array is null or empty
        public static T RandomlySelect<T>(this T[] array)
        {
            if (array == null || array.Length == 0)
            {
                return default(T);
            }

            // Random.Range with ints excludes the maximum, so the index runs from 0 to Length - 1.
            return array[UnityEngine.Random.Range(0, array.Length)];
        }
    }
}
