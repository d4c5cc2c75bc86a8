using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lets UI raycasts hit only where the pointer lies inside the Collider2D shape, not anywhere in
/// the rectangle.
/// </summary>
[RequireComponent(typeof(RectTransform), typeof(Collider2D))]
public class Collider2DRaycastFilter : MonoBehaviour, ICanvasRaycastFilter
{
    private Collider2D myCollider;
    private RectTransform rectTransform;

    private void Awake()
    {
        myCollider = this.GetComponent<Collider2D>();
        rectTransform = this.GetComponent<RectTransform>();
    }

    public bool IsRaycastLocationValid(Vector2 screenPos, Camera eventCamera)
    {
        Vector3 worldPointerPos = Vector3.zero;

        // This result only says whether the screen ray reached the rectangle's plane. The collider
        // test decides whether the point is inside.
        bool isInCollider = RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, screenPos, eventCamera, out worldPointerPos);

        if (isInCollider)
        {
            // We use overlap point as it should return true for a collider that the point is inside of. CircleCast is unneeded for what I'm using this for.
            isInCollider = myCollider.OverlapPoint(worldPointerPos);
        }

        return isInCollider;
    }

}
