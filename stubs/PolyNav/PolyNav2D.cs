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
            if (PolyNav.Polygon.Contains(polygons[i], point) != (i == 0))
            {
                return false;
            }
        }
        return true;
    }
}

namespace PolyNav
{
    internal static class Polygon
    {
        // Even-odd ray casting test.
        internal static bool Contains(Vector2[] points, Vector2 p)
        {
            bool inside = false;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
            {
                Vector2 a = points[i];
                Vector2 b = points[j];
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x)
                {
                    inside = !inside;
                }
            }
            return inside;
        }
    }
}
