// Stand-in for the DOTween asset (not available here): src/ only imports its namespace, so the namespace just has to exist.
namespace DG.Tweening
{
    internal static class NamespaceAnchor
    {
    }
}
