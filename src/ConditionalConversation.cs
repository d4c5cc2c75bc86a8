/*
 * Serializable pairing of a condition with a conversation.
 */
using System;

namespace AdventureCore
{
    [Serializable]
    public class ConditionalConversation
    {
        public Condition condition;
        public Conversation conversation;
    }
}
