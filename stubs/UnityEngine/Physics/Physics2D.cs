// Stand-in for Unity's UnityEngine.Physics2D queries and RaycastHit2D (the engine is not available here): exact tests against the polygons of all active, enabled 2D colliders.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Holds only the collider and the point; Unity's RaycastHit2D also reports distance, normal,
    /// fraction and rigidbody, which this stub does not compute.
    /// </summary>
    public struct RaycastHit2D
    {
        internal RaycastHit2D(Collider2D collider, Vector2 point)
        {
            this.collider = collider;
            this.point = point;
        }

        public Collider2D collider { get; }

        public Vector2 point { get; }

        public Transform transform
        {
            get { return collider != null ? collider.transform : null; }
        }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.collider != null;
        }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        // A circle moved from origin along direction; the first collider it touches (at distance 0 if it starts touching one).
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Vector2 dir = direction.normalized;
            RaycastHit2D best = default(RaycastHit2D);
            float bestDistance = float.PositiveInfinity;
            foreach (Collider2D collider in Colliders(layerMask))
            {
                Vector2[] path = collider.WorldPath();
                float t = Geometry2D.SweepCircle(path, origin, radius, dir);
                if (t <= distance && t < bestDistance)
                {
                    bestDistance = t;
                    Vector2 centre = origin + dir * t;
                    best = new RaycastHit2D(collider, Geometry2D.Contains(path, centre) ? centre : Geometry2D.ClosestPoint(path, centre));
                }
            }
            return best;
        }

        private static IEnumerable<Collider2D> Colliders(int layerMask)
        {
            return Object.FindObjectsOfType<Collider2D>().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0);
        }
    }

    internal static class Geometry2D
    {
        // Even-odd rule on the closed path.
        internal static bool Contains(Vector2[] path, Vector2 p)
        {
            bool inside = false;
            for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
            {
                Vector2 a = path[i];
                Vector2 b = path[j];
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x)
                {
                    inside = !inside;
                }
            }
            return inside && path.Length >= 3;
        }

        internal static Vector2 ClosestPoint(Vector2[] path, Vector2 p)
        {
            Vector2 best = path[0];
            for (int i = 0; i < path.Length; i++)
            {
                Vector2 a = path[i];
                Vector2 e = path[(i + 1) % path.Length] - a;
                float along = e.sqrMagnitude > 0f ? Mathf.Clamp01(Dot(p - a, e) / e.sqrMagnitude) : 0f;
                Vector2 q = a + e * along;
                if ((q - p).sqrMagnitude < (best - p).sqrMagnitude)
                {
                    best = q;
                }
            }
            return best;
        }

        // Distance the circle travels along the unit direction before it touches the path; infinity if it never does.
        internal static float SweepCircle(Vector2[] path, Vector2 origin, float radius, Vector2 dir)
        {
            if (path.Length == 0)
            {
                return float.PositiveInfinity;
            }
            if (Contains(path, origin) || (ClosestPoint(path, origin) - origin).sqrMagnitude <= radius * radius)
            {
                return 0f;
            }
            float t = float.PositiveInfinity;
            if (dir.sqrMagnitude == 0f)
            {
                return t;
            }
            for (int i = 0; i < path.Length; i++)
            {
                Vector2 a = path[i];
                Vector2 b = path[(i + 1) % path.Length];
                t = Mathf.Min(t, RayCircle(origin, dir, a, radius));
                Vector2 e = b - a;
                if (e.sqrMagnitude > 0f)
                {
                    Vector2 n = new Vector2(-e.y, e.x) * (radius / e.magnitude);
                    t = Mathf.Min(t, RaySegment(origin, dir, a + n, b + n));
                    t = Mathf.Min(t, RaySegment(origin, dir, a - n, b - n));
                }
            }
            return t;
        }

        private static float RayCircle(Vector2 origin, Vector2 dir, Vector2 centre, float radius)
        {
            Vector2 m = origin - centre;
            float b = Dot(m, dir);
            float disc = b * b - (m.sqrMagnitude - radius * radius);
            if (disc < 0f)
            {
                return float.PositiveInfinity;
            }
            float t = -b - (float)System.Math.Sqrt(disc);
            return t >= 0f ? t : float.PositiveInfinity;
        }

        private static float RaySegment(Vector2 origin, Vector2 dir, Vector2 p, Vector2 q)
        {
            Vector2 e = q - p;
            float denom = Cross(dir, e);
            if (Mathf.Abs(denom) < 1E-9f)
            {
                return float.PositiveInfinity;
            }
            Vector2 w = p - origin;
            float t = Cross(w, e) / denom;
            float s = Cross(w, dir) / denom;
            return t >= 0f && s >= 0f && s <= 1f ? t : float.PositiveInfinity;
        }

        private static float Dot(Vector2 a, Vector2 b)
        {
            return a.x * b.x + a.y * b.y;
        }

        private static float Cross(Vector2 a, Vector2 b)
        {
            return a.x * b.y - a.y * b.x;
        }
    }
}
