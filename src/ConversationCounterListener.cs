/*
 * Applies configured counter changes when the HUD reports that a conversation is starting or
 * ending, and listens to those HUD events only while the component is enabled.
 */
using UnityEngine;

namespace AdventureCore
{
    public class ConversationCounterListener : MonoBehaviour
    {
        public CounterChange[] OnConvoStartCounters;
        public CounterChange[] OnConvoEndCounters;

        void OnEnable()
        {
            GameManager.instance.Hud.OnConversationStart += OnConversationStart;
            GameManager.instance.Hud.OnConversationEnd += OnConversationEnd;
        }

        /// <summary>
        /// Unsubscribing here pairs with OnEnable, so repeated enable and disable cycles never
        /// leave duplicate handlers that would apply each change twice.
        /// </summary>
        void OnDisable()
        {
            GameManager.instance.Hud.OnConversationStart -= OnConversationStart;
            GameManager.instance.Hud.OnConversationEnd -= OnConversationEnd;
        }

        private void OnConversationStart()
        {
            // A null array means no changes for this event, and entries run in array order.
            if (OnConvoStartCounters != null)
            {
                for (int i = 0; i < OnConvoStartCounters.Length; ++i)
                {
                    OnConvoStartCounters[i].DoChange();
                }
            }
        }

        private void OnConversationEnd()
        {
            if (OnConvoEndCounters != null)
            {
                for (int i = 0; i < OnConvoEndCounters.Length; ++i)
                {
                    OnConvoEndCounters[i].DoChange();
                }
            }
        }
    }
}
