/*
 * Animator state behaviour that changes a counter in the game manager's counter manager each time
 * its state is exited: Increment and Decrement step it, and any other op sets it to value.
 */
using UnityEngine;

namespace AdventureCore {

    public class SetCounterOnExitState : StateMachineBehaviour {

        [System.Serializable]
        public enum OpType {
            Increment,
            Decrement,
            Set
        }

        public CounterData counter;
        public OpType op;
        public int value;

        private GameManager gameManager => GameManager.instance;
        private CounterManager counterManager => gameManager._dynamicDataManager.CounterManager;

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
            // value is used only by the Set branch and gets clamped there; stepping a non-wrapping
            // counter already at its limit changes nothing and sends no notification.
            switch (op) {
                case OpType.Increment:
                    counterManager.IncrementCounter(counter);
                    break;
                case OpType.Decrement:
                    counterManager.DecrementCounter(counter);
                    break;
                default:
                    counterManager.SetCounterValue(counter, value);
                    break;
            }
        }
    }
}
