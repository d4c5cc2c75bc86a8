// Stand-in for the PolyNav asset's PolyNav2D map (the asset is not available here).
using System.Collections.Generic;
using UnityEngine;

public class PolyNav2D : MonoBehaviour
{
    private static PolyNav2D _current;

    // The first polygon outlines the walkable area, the others are obstacles inside it; with none, every point is walkable.
    public List<Vector2[]> polygons = new List<Vector2[]>();

    public static PolyNav2D current
    {
        get
        {
            if (_current == null)
            {
                _current = FindObjectOfType<PolyNav2D>();
            }
            return _current;
        }
    }

    public bool PointIsValid(Vector2 point)
    {
        for (int i = 0; i < polygons.Count; i++)
        {
            if (UnityEngine.Geometry2D.Contains(polygons[i], point) != (i == 0))
            {
                return false;
            }
        }
        return true;
    }
}

// The game imports the PolyNav namespace; the stand-in's types sit in the global namespace, as PolyNavAgent does.
namespace PolyNav
{
    internal static class NamespaceAnchor
    {
    }
}
