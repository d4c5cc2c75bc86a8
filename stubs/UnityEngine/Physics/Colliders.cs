// Stand-in for Unity's Collider2D, BoxCollider2D, PolygonCollider2D and the 3D Collider type (the engine is not available here): 2D shapes are polygons placed by the transform.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset;

        // Empty while the collider is disabled or its object inactive, as in Unity.
        public Bounds bounds
        {
            get
            {
                Vector2[] path = WorldPath();
                if (path.Length == 0 || !IsLive)
                {
                    return new Bounds(Vector3.zero, Vector3.zero);
                }
                Vector2 min = path[0];
                Vector2 max = path[0];
                foreach (Vector2 p in path)
                {
                    min = new Vector2(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y));
                    max = new Vector2(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y));
                }
                return new Bounds(new Vector3((min.x + max.x) * 0.5f, (min.y + max.y) * 0.5f, transform.position.z), new Vector3(max.x - min.x, max.y - min.y, 0f));
            }
        }

        internal bool IsLive
        {
            get { return enabled && gameObject.activeInHierarchy; }
        }

        public bool OverlapPoint(Vector2 point)
        {
            return IsLive && Geometry2D.Contains(WorldPath(), point);
        }

        internal virtual Vector2[] LocalPath()
        {
            return new Vector2[0];
        }

        internal Vector2[] WorldPath()
        {
            Vector2[] path = LocalPath();
            for (int i = 0; i < path.Length; i++)
            {
                path[i] = transform.TransformPoint(path[i] + offset);
            }
            return path;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal override Vector2[] LocalPath()
        {
            Vector2 half = size * 0.5f;
            return new[] { new Vector2(-half.x, -half.y), new Vector2(half.x, -half.y), new Vector2(half.x, half.y), new Vector2(-half.x, half.y) };
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        private Vector2[] m_Points = new Vector2[0];

        public Vector2[] points
        {
            get { return (Vector2[])m_Points.Clone(); }
            set { m_Points = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        internal override Vector2[] LocalPath()
        {
            return points;
        }
    }

    /// <summary>
    /// This 3D collider has no members here. Unity's Collider has members such as enabled,
    /// isTrigger and bounds.
    /// </summary>
    public class Collider : Component
    {
    }
}
