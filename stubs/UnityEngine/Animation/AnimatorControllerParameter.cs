// Stand-in for Unity's UnityEngine.AnimatorControllerParameter and AnimatorControllerParameterType (the engine is not available here).
namespace UnityEngine
{
    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
        internal double defaultValue;
    }
}
