/*
 * On animator state entry, sets the sorting order of the SpriteRenderer on the object found by
 * objName. An empty name or a missing object leaves everything unchanged.
 */
using UnityEngine;

namespace AdventureCore
{
    public class SetSortOrderOnStateEnter : StateMachineBehaviour
    {
        public string objName;
        public int sortingOrder;

        override public void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            if (!string.IsNullOrEmpty(objName))
            {
                GameObject go = GameObject.Find(objName);
                if (go)
                {
                    go.GetComponent<SpriteRenderer>().sortingOrder = sortingOrder;
                }
            }
        }
    }
}
