/*
 * Each frame, builds a horizontal movement vector from the optional fnHorizontalMovement callback,
 * multiplied by horizontalMovementScalar.
 */
using UnityEngine;

namespace AdventureCore
{
    public class ObjectMover : MonoBehaviour
    {
        public System.Func<float> fnHorizontalMovement = null;
        public float horizontalMovementScalar = 1.0f;
        public Animator animatorCallback = null;

        void Update()
        {
            Vector3 movement = Vector3.zero;

            if (fnHorizontalMovement != null)
            {
                // Example: a callback returning 0.5 with a scalar of 2 gives (1, 0, 0).
                movement += Vector3.right * fnHorizontalMovement() * horizontalMovementScalar;
            }
        }
    }
}
