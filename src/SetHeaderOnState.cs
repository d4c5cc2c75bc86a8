/*
 * On animator state entry, queues header messages on the UIHeader of the object named
 * "HeaderMessage". It can also let that header fire the "Next" trigger on this animator.
 */
using UnityEngine;

namespace AdventureCore
{
    public class SetHeaderOnState : StateMachineBehaviour
    {
        public HeaderMessage[] headerMessages;
        public bool goToNextStateWhenFinished;

        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            GameObject header = GameObject.Find("HeaderMessage");
            if (header != null)
            {
                UIHeader headerComponent = header.GetComponent<UIHeader>();

                // Messages are added in array order.
                for (int i = 0; i < headerMessages.Length; ++i)
                {
                    headerComponent.AddNewMessage(headerMessages[i]);
                }

                if (goToNextStateWhenFinished)
                {
                    // Handing over the animator and trigger name is what lets the header advance
                    // the state machine once it is done; nothing here sets the trigger itself.
                    headerComponent.animatorCallback = animator;
                    headerComponent.animatorCallbackTrigger = "Next";
                }
            }
        }
    }
}
