/*
 * Animator state behaviour that fires a trigger when its state is entered. With objectTag set, the
 * target is the first tagged object whose name starts with objectNameStartsWith, or nothing if no
 * object matches. Otherwise the trigger goes to the animator running the state.
 */
using UnityEngine;

namespace AdventureCore {
    public class SetAnimatorTriggerOnEnter : StateMachineBehaviour {
        public string objectTag;
        public string objectNameStartsWith;
        public string triggerName;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
            if (objectTag != null && objectTag != "" && objectTag.Length > 0) {
                GameObject[] gameObjectsWithTag = GameObject.FindGameObjectsWithTag(objectTag);
                animator = null;
                for (int i = 0; i < gameObjectsWithTag.Length; ++i) {
                    // Objects are taken in the order FindGameObjectsWithTag returns them; an empty
                    // prefix matches the first tagged object.
                    if (gameObjectsWithTag[i].gameObject.name.StartsWith(objectNameStartsWith)) {
                        animator = gameObjectsWithTag[i].GetComponent<Animator>();
                        break; // break out of the for loop
                    }
                }
            }
            if (animator != null) {
                animator.SetTrigger(triggerName);
            }
        }
    }
}
