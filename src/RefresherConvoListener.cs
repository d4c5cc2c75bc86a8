/*
 * Runs an outcome when a conversation starts that is marked as a refresher and contains at least
 * one line from the configured speaker.
 */
using UnityEngine;

namespace AdventureCore
{
    public class RefresherConvoListener : MonoBehaviour
    {
        public OutcomeSequence OutcomeToRun;
        public ConversationSpeaker.SpeakerIdTypes Speaker = ConversationSpeaker.SpeakerIdTypes.Hero;

        void OnEnable()
        {
            GameManager.instance.Hud.OnConversationStart += OnConversationStart;
        }

        void OnDisable()
        {
            GameManager.instance.Hud.OnConversationStart -= OnConversationStart;
        }

        private void OnConversationStart()
        {
            Conversation activeConvo = GameManager.instance.Hud.GetActiveConversation();

            if (activeConvo != null)
            {
                // Conversations that are not refreshers are ignored entirely.
                if (!activeConvo.IsRefresher)
                    return;

                foreach (ConversationLine convMessage in activeConvo.Lines)
                {
                    if (convMessage.SpeakerId == Speaker)
                    {
                        OutcomeToRun.RunSequence();
                        // Returning after the first matching line means the outcome runs at most
                        // once per conversation start, however many lines the speaker has.
                        return;
                    }
                }
            }
        }
    }
}
