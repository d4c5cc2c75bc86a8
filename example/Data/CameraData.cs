// The camera area's static data: close-up counters and the two conversations (radio chat for the conversation zoom, the hearing for the trial zooms).
using System.Collections.Generic;
using AdventureCore;
using UnityEngine;

namespace AdventureHost
{
    public static class CameraData
    {
        public static CounterData DeskZoomed;
        public static CounterData DeskVisits;
        public static CounterData DeskCandle;
        public static CounterData DeskNotesRead;
        public static CounterData SafeVisits;
        public static CounterData SafeDialSet;
        public static Conversation RadioChat;
        public static Conversation Hearing;

        /// <summary>
        /// Registers the desk and safe counters and builds both conversations on one shared window.
        /// The radio chat gets a zoom offset, and the hearing ends by ending the trial zoom.
        /// </summary>
        public static void Build()
        {
            DeskZoomed = GameData.Counter("Desk Zoomed");
            DeskVisits = GameData.Counter("Desk Visits", 0, 9);
            // The desk candle takes a third argument, 3, which the other counters here do not.
            DeskCandle = GameData.Counter("Desk Candle", 0, 3, 3);
            DeskNotesRead = GameData.Counter("Desk Notes Read");
            SafeVisits = GameData.Counter("Safe Visits", 0, 9);
            SafeDialSet = GameData.Counter("Safe Dial Set");
            // Built once and passed as the UI override of both conversations.
            ConversationUi window = Scenes.BuildConversationWindow("Camera", "Next Line");
            RadioChat = Convo("Radio Chat", window, null,
                Line(ConversationSpeaker.SpeakerIdTypes.TEGIRI, "Testing, testing."),
                Line(ConversationSpeaker.SpeakerIdTypes.TEGIRI, "Is this thing on?"));
            RadioChat.ConvoZoomOffsetOverride = new Vector3(1f, 0.5f, 0f);
            // When the hearing's last line is done, its final outcome runs a trial action with
            // "EndTrialZoom" set. RadioChat has no final outcome.
            Hearing = Convo("Hearing", window, new OutcomeSequence { Sequence = Kit.OutcomeCanvas("Hearing End", false,
                Kit.OutcomeNode("Hearing End", 0f, null, Kit.Asset<OutcomeActionTrial>("Trial", "EndTrialZoom", true))) },
                Line(ConversationSpeaker.SpeakerIdTypes.CHARUN, "I was at the window all night."),
                Line(ConversationSpeaker.SpeakerIdTypes.ZEBEDE, "And what did you see there?"),
                Line(ConversationSpeaker.SpeakerIdTypes.CHARUN, "A light in the old hive."));
        }

        /// <summary>
        /// Wraps the lines in a list and gives the conversation a Guid derived from its name. For
        /// example, "Radio Chat" becomes "Conversation/Radio Chat", the same pattern CharacterData
        /// uses for "Marvus Chat".
        /// </summary>
        private static Conversation Convo(string name, ConversationUi window, OutcomeSequence finalOutcome, params ConversationLine[] lines)
        {
            Conversation convo = Kit.Asset<Conversation>(name, "Lines", new List<ConversationLine>(lines), "FinalOutcome", finalOutcome, "ConversationUIOverride", window);
            convo.Guid = GameData.Guid("Conversation/" + name);
            return convo;
        }

        private static ConversationLine Line(ConversationSpeaker.SpeakerIdTypes speaker, string text)
        {
            // Every line uses emotion 0 and fast text.
            return new ConversationLine { SpeakerId = speaker, LineText = text, EmotionIndex = 0, DisplaySpeed = ConversationLine.TextSpeed.Fast };
        }
    }
}
