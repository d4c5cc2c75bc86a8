/*
 * Picks a random point inside the attached 2D collider's actual shape, to serve as a move target.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class MoveActionTarget : MonoBehaviour
{
    private Collider2D _collider;
    private void Awake()
    {
        _collider = GetComponent<Collider2D>();
    }

    public Vector2 GetMovePosition()
    {
        Bounds bounds = _collider.bounds;
        Vector3 position = bounds.center;

        Vector2 result = new Vector2();
        bool validPoint = false;

        // Uses rejection sampling: it draws points in the bounding box until OverlapPoint accepts
        // one. There is no limit on attempts, so the loop ends only when a point lands inside the
        // collider.
        while (!validPoint)
        {
            result.x = Random.Range(position.x - bounds.extents.x, position.x + bounds.extents.x);
            result.y = Random.Range(position.y - bounds.extents.y, position.y + bounds.extents.y);
            if (_collider.OverlapPoint(result))
            {
                validPoint = true;
            }
        }

        return result;
    }
}
