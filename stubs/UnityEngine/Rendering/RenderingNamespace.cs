// Stand-in for Unity's UnityEngine.Rendering namespace (the engine is not available here): src imports it but uses none of its types.
namespace UnityEngine.Rendering
{
    internal static class NamespaceAnchor
    {
    }
}
