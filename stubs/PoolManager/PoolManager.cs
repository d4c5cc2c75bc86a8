// Stand-in for the PoolManager asset (not available here): src/ only imports its namespace PathologicalGames, so the namespace just has to exist.
namespace PathologicalGames
{
    internal static class NamespaceAnchor
    {
    }
}
