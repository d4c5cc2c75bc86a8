using UnityEngine;

namespace AdventureCore
{
    // Three point scale: like the scene's rear/front floor markers, each marker gives a height (y)
    // and the scale there (localScale.y); a character is scaled between the two markers around it
    public class HeroScaleHandler : MonoBehaviour
    {
        [SerializeField] private Transform _rearMarker;
        [SerializeField] private Transform _middleMarker;
        [SerializeField] private Transform _frontMarker;

        /// <summary>
        /// A point on the rear side of the middle marker lerps toward the rear marker; anything
        /// else lerps toward the front marker.
        /// </summary>
        public float DetermineScale(Vector3 position)
        {
            // The product is positive only when the point and the rear marker lie on the same side
            // of the middle marker; exactly at the middle it is zero, which picks the front
            // marker.
            Transform end = (position.y - _middleMarker.position.y) * (_rearMarker.position.y - _middleMarker.position.y) > 0f
                ? _rearMarker
                : _frontMarker;
            // InverseLerp clamps to 0..1, so past the end marker the scale stays at that marker's
            // scale. With the middle at y 0 and scale 1 and the rear at y 2 and scale 0.5, a point
            // at y 1 gets percent 0.5 and scale 0.75.
            float percent = Mathf.InverseLerp(_middleMarker.position.y, end.position.y, position.y);

            return Mathf.Lerp(_middleMarker.localScale.y, end.localScale.y, percent);
        }
    }
}
