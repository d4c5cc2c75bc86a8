// The conversation area's static data (F1-F5): Polypa's conversations imported from script text, the notice board and guest book messages, the Chittr conversations, their counters and sounds.
using System.Collections.Generic;
using AdventureCore;
using UnityEngine;

namespace AdventureHost
{
    /// <summary>
    /// All fields stay null until Build assigns them, so anything reading ConversationData before
    /// Build runs sees null counters, conversations, canvases and clips.
    /// </summary>
    public static class ConversationData
    {
        public const string PolypaScript =
            "PG: Oh! A visitor.\n" +
            "JC: Hi! Who are you?\n" +
            "PG: I'm Polypa. I keep the clocks^1^ here.\n" +
            "PG: You signed up for winding duty! Splendid.\n" +
            "PG: Tick, [[FLASH N]]tock, and when the big hand [[FLASH N]]finally reaches twelve, [[FLASH]]the hour strikes!\n" +
            "Choice 1: What do the clocks do?\n" +
            "Choice 2: Can I wind one?\n" +
            "Choice 3: I have to go.\n" +
            "PG: They count down. To what, nobody remembers any more, but every single one of them agrees on the hour, the minute and the second, and if even one of them falls behind the others the whole parlor rattles and hums and chimes until somebody climbs the ladder and sets it right again.\n" +
            "PG: Careful, they bite.\n" +
            "PG: That's all I know about clocks.";

        public static CounterData PolypaNameLearned, PolypaChatPlayed, PolypaChatDone, ClocksWound, ParlorHush, PolypaRefreshed;
        public static CounterData NoticeSigned, SmallPrintRead, GuestBookSignatures;
        public static CounterData BroadcastUnlock, ReminderUnlock, RantUnlock, ChittrChatsFinished;
        public static Conversation PolypaChat, PolypaRefresher, TrizzaBroadcast, TrizzaReminder, CharunRant;
        public static InteractionMessageData NoticeText;
        public static OutcomeCanvas TalkToPolypa, ReadNotice, SignGuestBook, OpenChittr, BroadcastPing, ReminderPing, RantPing;
        public static AudioClip PolypaVoice, ChirpSend, ChirpReceive, PaperRustle, QuillScratch;

        public static void Build()
        {
            PolypaNameLearned = GameData.Counter("Polypa Name Learned");
            PolypaChatPlayed = GameData.Counter("Polypa Chat Played", 0, 9);
            PolypaChatDone = GameData.Counter("Polypa Chat Done", 0, 9);
            ClocksWound = GameData.Counter("Clocks Wound", 0, 9);
            ParlorHush = GameData.Counter("Parlor Hush");
            PolypaRefreshed = GameData.Counter("Polypa Refreshed", 0, 9);
            NoticeSigned = GameData.Counter("Notice Signed");
            SmallPrintRead = GameData.Counter("Notice Small Print Read", 0, 9);
            GuestBookSignatures = GameData.Counter("Guest Book Signatures", 0, 9);
            BroadcastUnlock = GameData.Counter("Chittr Trizza Broadcast", 0, 99);
            ReminderUnlock = GameData.Counter("Chittr Trizza Reminder", 0, 99);
            RantUnlock = GameData.Counter("Chittr Charun Rant", 0, 99);
            ChittrChatsFinished = GameData.Counter("Chittr Chats Finished", 0, 9);
            // AudioClip.Create takes name, sample count, channels, frequency and stream flag. At
            // 44100 Hz mono, 2205 samples last 0.05 s, 11025 last 0.25 s and 22050 last 0.5 s. No
            // sample data is written to any of these clips.
            PolypaVoice = AudioClip.Create("Polypa Voice", 2205, 1, 44100, false);
            ChirpSend = AudioClip.Create("Chirp Send", 11025, 1, 44100, false);
            ChirpReceive = AudioClip.Create("Chirp Receive", 11025, 1, 44100, false);
            PaperRustle = AudioClip.Create("Paper Rustle", 22050, 1, 44100, false);
            QuillScratch = AudioClip.Create("Quill Scratch", 22050, 1, 44100, false);

            // PolypaChat's final outcome increments PolypaChatDone, the counter TalkToPolypa tests
            // to pick the refresher instead.
            PolypaChat = Import("Polypa Chat", PolypaScript, OutcomeData.CounterOutcome(PolypaChatDone, CounterChangeType.Increment, 0));
            PolypaChat.HasBeenPlayedCounter = PolypaChatPlayed;
            // These indexes match the script's order only if Import kept every line; each line
            // Import drops shifts all later indexes down by one.
            List<ConversationLine> lines = PolypaChat.Lines;
            lines[0].DisplaySpeed = ConversationLine.TextSpeed.Slow;
            lines[2].Outcome = new OutcomeSequence { Sequence = Kit.OutcomeCanvas("Name Learned", false,
                Kit.OutcomeNode("Name Learned", 1f, null, OutcomeData.Counters(OutcomeData.Change(PolypaNameLearned, CounterChangeType.Equals, 1)))) };
            lines[2].HideLineUntilOutcomeFinishes = true;
            lines[2].LinkMappings.Add(new ConversationLinkMapping { LinkIndex = 1, LinkDepth = 0, MessageText = ConversationLine.ParseFootnoteLinks("Seven clocks, all of them a little fast.^2^") });
            lines[2].LinkMappings.Add(new ConversationLinkMapping { LinkIndex = 2, LinkDepth = 1, MessageText = "Nobody has wound them in years." });
            lines[3].Condition = Kit.Condition(new CounterTest(NoticeSigned, ComparisonOp.GreaterThan, 0));
            lines[4].DisplaySpeed = ConversationLine.TextSpeed.Normal;
            lines[4].EmotionIndex = 1;
            lines[5].NextLineIndex = 8;
            lines[6].NextLineIndex = 9;
            lines[6].Outcome = OutcomeData.CounterOutcome(ClocksWound, CounterChangeType.Increment, 0);
            lines[7].NextLineIndex = 11;
            lines[8].DisplaySpeed = ConversationLine.TextSpeed.Fastest;
            lines[8].LoopLineIndex = 5;
            lines[8].NextLineIndex = 10;
            lines[9].TextColorOverride = ConversationSpeaker.BloodTypeTextColor.RUST;
            lines[9].LoopLineIndex = 5;
            lines[9].NextLineIndex = 10;
            // Appended as index 11, after the eleven imported lines; Kit.Set writes
            // EndsConversation by field name, and lines[7] jumps here.
            lines.Add(Kit.Set(new ConversationLine(), "EndsConversation", true));

            // A two-line script with no final outcome, so finishing it changes no counter.
            PolypaRefresher = Import("Polypa Refresher", "PG: Mind the clocks.\nJC: I will!", null);
            PolypaRefresher.IsRefresher = true;
            // The refresher entry is guarded by PolypaChatDone > 0, which turns true only after
            // PolypaChat's final outcome has run at least once. PolypaChat's entry carries a
            // condition with no test.
            TalkToPolypa = Kit.OutcomeCanvas("Talk To Polypa", false, Kit.OutcomeNode("Talk To Polypa", 0f, null, Kit.Asset<OutcomeActionConversation>("Conversation", "ConditionalConversations", new[]
            {
                new ConditionalConversation { condition = Kit.Condition(new CounterTest(PolypaChatDone, ComparisonOp.GreaterThan, 0)), conversation = PolypaRefresher },
                new ConditionalConversation { condition = Kit.Condition(), conversation = PolypaChat }
            })));

            // Created with CreateInstance and named directly, not through Kit.Asset like the other
            // assets here.
            NoticeText = ScriptableObject.CreateInstance<InteractionMessageData>();
            NoticeText.name = "Notice Board Text";
            // Each link id carries a counter's name after "INC: ", so renaming SmallPrintRead
            // changes the link text too. The second Joey message offers the confirm and cancel
            // links that ReadNotice's Confirm and Cancel connections follow.
            NoticeText.Add(HeroNum.Joey, "The parlor notice board. <link=\"smallprint INC: " + SmallPrintRead.name + "\">Read the small print</link>");
            NoticeText.Add(HeroNum.Joey, "Sign up to wind the clocks? <link=\"confirm\">Yes</link> / <link=\"cancel\">No</link>");
            NoticeText.Add(HeroNum.Xefros, "Xefros squints at the notice board. Too many clocks.");
            OutcomeBase read = Kit.OutcomeNode("Read", 0f, null, Kit.Asset<OutcomeActionMessage>("Message", "interactionData", NoticeText));
            OutcomeBase signed = Kit.OutcomeNode("Signed", 0f, null,
                OutcomeData.Counters(OutcomeData.Change(NoticeSigned, CounterChangeType.Equals, 1)), OutcomeData.Message("You sign up for winding duty."));
            OutcomeBase declined = Kit.OutcomeNode("Declined", 0f, null, OutcomeData.Message("Maybe another time."));
            Kit.Connect(read, OutcomeConnectionType.Confirm, signed);
            Kit.Connect(read, OutcomeConnectionType.Cancel, declined);
            ReadNotice = Kit.OutcomeCanvas("Read Notice", false, read, signed, declined);
            // Like the small-print link, the sign link carries GuestBookSignatures' name after
            // "INC: ".
            SignGuestBook = Kit.OutcomeCanvas("Sign Guest Book", false, Kit.OutcomeNode("Sign Guest Book", 0f, null,
                OutcomeData.Message("The guest book lies open. <link=\"sign INC: " + GuestBookSignatures.name + "\">Sign it</link>")));

            // Each of the three Chittr conversations increments ChittrChatsFinished when it
            // finishes, so from 0, running all three once leaves it at 3.
            TrizzaBroadcast = Import("Trizza Broadcast", "TRIZZA: Citizens of Alternia! Chittr is the finest network.\nXT: um ok\nTRIZZA: Chirp responsibly.",
                OutcomeData.CounterOutcome(ChittrChatsFinished, CounterChangeType.Increment, 0));
            TrizzaReminder = Import("Trizza Reminder", "TRIZZA: Reminder: the hour strikes at twelve.\nXT: noted", OutcomeData.CounterOutcome(ChittrChatsFinished, CounterChangeType.Increment, 0));
            CharunRant = Import("Charun Rant", "CK: who keeps winding the clocks\nXT: not me\nCK: SOMEBODY is", OutcomeData.CounterOutcome(ChittrChatsFinished, CounterChangeType.Increment, 0));
            // OpenChittr only sets ShowChittr and UpdateChittrHistory. Each ping canvas below
            // hands one conversation to ChittrConversation, and only RantPing also sets
            // ShowAllTextImmediately.
            OpenChittr = Kit.OutcomeCanvas("Open Chittr", false, Kit.OutcomeNode("Open Chittr", 0f, null,
                Kit.Asset<OutcomeActionChittr>("Chittr", "ShowChittr", true, "UpdateChittrHistory", true)));
            BroadcastPing = Kit.OutcomeCanvas("Broadcast Ping", false, Kit.OutcomeNode("Broadcast Ping", 0f, null,
                Kit.Asset<OutcomeActionChittr>("Chittr", "ChittrConversation", TrizzaBroadcast)));
            ReminderPing = Kit.OutcomeCanvas("Reminder Ping", false, Kit.OutcomeNode("Reminder Ping", 0f, null,
                Kit.Asset<OutcomeActionChittr>("Chittr", "ChittrConversation", TrizzaReminder)));
            RantPing = Kit.OutcomeCanvas("Rant Ping", false, Kit.OutcomeNode("Rant Ping", 0f, null,
                Kit.Asset<OutcomeActionChittr>("Chittr", "ChittrConversation", CharunRant, "ShowAllTextImmediately", true)));
        }

        /// <summary>
        /// The final outcome is set when the asset is created, and the Guid is built from
        /// "Conversation/" plus the name. The raw script is kept as ConversationSource beside the
        /// parsed lines.
        /// </summary>
        public static Conversation Import(string name, string script, OutcomeSequence finalOutcome)
        {
            Conversation convo = Kit.Asset<Conversation>(name, "FinalOutcome", finalOutcome);
            convo.Guid = GameData.Guid("Conversation/" + name);
            convo.ConversationSource = new TextAsset(script);
            List<ConversationLine> lines = new List<ConversationLine>();
            // Splits on '\n' only: a trailing newline would add an empty piece, and a '\r' before
            // a newline would stay in the line's text.
            foreach (string text in script.Split('\n'))
            {
                // Lines that begin with ConversationLoader.OptionPrefix parse as option lines. Any
                // other line parses as a regular line tied to this conversation's ConvoId.
                ConversationLine line = text.StartsWith(ConversationLoader.OptionPrefix) ? ConversationLine.ParseOptionLine(text) : ConversationLine.ParseRegularLine(text, convo.ConvoId);
                // A line the parser rejects is logged and skipped instead of stopping the import,
                // which is why Build's fixed indexes rely on every line parsing.
                if (line == null)
                {
                    Debug.LogWarning("Conversation " + name + ": line left out: " + text);
                    continue;
                }
                lines.Add(line);
            }
            // Lines is assigned once, after the loop, through Kit.Set by field name.
            return Kit.Set(convo, "Lines", lines);
        }
    }
}
