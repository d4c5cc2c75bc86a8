// Stand-in for Unity's UnityEngine.Assertions namespace: HeroPortraitBar imports it and uses none of its members.
namespace UnityEngine.Assertions
{
    internal static class Assert
    {
    }
}
