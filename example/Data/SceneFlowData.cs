// Static data of the scene-flow and HUD jobs (A2, A3, A5, M1-M6): counters, clips, the scene music of Xefros's hive, header messages and the outcome canvases its things run.
using System.Collections.Generic;
using AdventureCore;
using UnityEngine;

namespace AdventureHost
{
    public static class SceneFlowData
    {
        public static CounterData HiveVisits, HiveLights, LususAccused;
        /// <summary>
        /// Parallel arrays keyed by the index into EvidenceNames: Evidence[i], EvidenceSlots[i] and
        /// NoteEvidence[i] all belong to EvidenceNames[i].
        /// </summary>
        public static CounterData[] Evidence, EvidenceSlots;
        /// <summary>
        /// The length of this list sets the length of Evidence, EvidenceSlots and NoteEvidence, and
        /// each name feeds its counter and canvas names. Adding a fourth name adds one of each.
        /// </summary>
        public static readonly string[] EvidenceNames = { "Muddy Boots", "Torn Letter", "Broken Clock" };
        public static AudioClip HiveTheme, HiveHum;
        public static SceneMusic HiveMusic;
        public static OutcomeCanvas ToHive, ToJoeyStart, HiveArrival, SpawnFromJoey, SwitchLights, Nap, ShowBoard, Accuse, HideHud, ReadSign;
        public static OutcomeCanvas[] NoteEvidence;
        public static OutcomeCanvas Flash, MinorFlash, LongFlash, HoldIt, TakeThat, Objection, Announce;
        public static HeaderMessage[] Announcement;

        /// <summary>
        /// Must run before any of these fields is read, since every static field here stays null
        /// until this method assigns it. The order inside matters in three places: the three arrays
        /// are sized before the loop fills them, HiveTheme is made before HiveMusic refers to it,
        /// and LususAccused exists before the Accuse canvas sets it.
        /// </summary>
        public static void Build()
        {
            HiveVisits = GameData.Counter("Hive Visits", 0, 99);
            HiveLights = GameData.Counter("Hive Lights", 0, 2, 0, DataScope.World, true);
            LususAccused = GameData.Counter("Lusus Accused");
            // All three arrays take their length from EvidenceNames before the loop, so the loop's
            // indices always fit.
            Evidence = new CounterData[EvidenceNames.Length];
            EvidenceSlots = new CounterData[EvidenceNames.Length];
            NoteEvidence = new OutcomeCanvas[EvidenceNames.Length];
            for (int i = 0; i < EvidenceNames.Length; i++)
            {
                Evidence[i] = GameData.Counter("Evidence " + EvidenceNames[i]);
                // The slot names count from 1: i = 0 gives "Chalkboard Slot 1". With three names,
                // the numeric arguments come out as -1, 2 and -1.
                EvidenceSlots[i] = GameData.Counter("Chalkboard Slot " + (i + 1), -1, EvidenceNames.Length - 1, -1);
                // Each note canvas sets its own Evidence counter to 1 with Equals rather than
                // Increment. Noting the same evidence twice therefore leaves it at 1.
                NoteEvidence[i] = Kit.OutcomeCanvas("Note " + EvidenceNames[i], false, Kit.OutcomeNode("Note", 0f, null, SetCounter(Evidence[i], 1)));
            }
            HiveTheme = AudioData.Clip("Hive Theme", 30f);
            HiveHum = AudioData.Clip("Hive Hum", 5f);
            // Ties the XefrosStart scene to HiveTheme under an empty condition. HiveTheme must
            // already be assigned here, or the Music entry would hold null.
            HiveMusic = new SceneMusic { SceneName = Scenes.XefrosStart, Music = new[] { new Music { Conditions = Kit.Condition(), Clip = HiveTheme } } };

            // Both travel canvases are single nodes that hold only a scene change, one to
            // XefrosStart and one back to FirstScene.
            ToHive = Kit.OutcomeCanvas("To Xefros's Hive", false, Kit.OutcomeNode("Climb", 0f, null,
                Kit.Asset<OutcomeActionChangeScene>("Change Scene", "GoToScene", Scenes.XefrosStart)));
            ToJoeyStart = Kit.OutcomeCanvas("Back To Joey's Room", false, Kit.OutcomeNode("Climb", 0f, null,
                Kit.Asset<OutcomeActionChangeScene>("Change Scene", "GoToScene", Scenes.FirstScene)));
            HiveArrival = Kit.OutcomeCanvas("Hive Arrival", false, Kit.OutcomeNode("Banner", 0f, null,
                Kit.Asset<OutcomeActionUI>("UI", "HeaderMessages", new List<HeaderMessage> { Header("XEFROS'S HIVE", "Alternia", 2f) })));
            // Unlike the Equals changes from SetCounter, this adds one to HiveVisits on every run.
            // Three arrivals from Joey's room give 3.
            SpawnFromJoey = Kit.OutcomeCanvas("Spawn From Joey Start", false, Kit.OutcomeNode("Count", 0f, null, Kit.Asset<OutcomeActionCounters>("Counters", "counterChanges",
                new[] { new CounterChange { counter = HiveVisits, ChangeType = CounterChangeType.Increment } })));
            SwitchLights = Kit.OutcomeCanvas("Switch The Lights", false, Kit.OutcomeNode("Switch", 0f, null, Kit.Asset<OutcomeActionCounters>("Counters", "counterChanges",
                new[] { new CounterChange { counter = HiveLights, ChangeType = CounterChangeType.Increment } })));
            // Three nodes with the float arguments 0, 1.5 and 3. Each node does a one-second fade:
            // out, then in, then WakeUp.
            Nap = Kit.OutcomeCanvas("Nap", false, Kit.OutcomeNode("Doze", 0f, null, Fade(FadeType.FadeOut, 1f)), Kit.OutcomeNode("Stir", 1.5f, null, Fade(FadeType.FadeIn, 1f)), Kit.OutcomeNode("Wake", 3f, null, Fade(FadeType.WakeUp, 1f)));
            ShowBoard = Kit.OutcomeCanvas("Study The Board", false, Kit.OutcomeNode("Show", 0f, null, Kit.Asset<OutcomeActionUI>("UI", "ShowChalkboard", true)));
            HideHud = Kit.OutcomeCanvas("Gaze Outside", false, Kit.OutcomeNode("Hide", 0f, null, Kit.Asset<OutcomeActionUI>("UI", "HideHUD", true)));
            // The message action is created directly and its Messages set before the node takes
            // it, because Kit.Asset is not used for this action type.
            OutcomeActionMessage verdict = ScriptableObject.CreateInstance<OutcomeActionMessage>();
            verdict.Messages = new[] { "The lusus did it! The evidence on the board points to it." };
            // The node's actions are listed in this order: hide the chalkboard, set LususAccused
            // to 1, then show the verdict message.
            Accuse = Kit.OutcomeCanvas("Accuse", false, Kit.OutcomeNode("Accuse", 0f, null,
                Kit.Asset<OutcomeActionUI>("UI", "HideChalkboard", true), SetCounter(LususAccused, 1), verdict));
            OutcomeActionMessage welcome = ScriptableObject.CreateInstance<OutcomeActionMessage>();
            welcome.Messages = new[] { "Welcome to Xefros's hive. Mind the slime." };
            ReadSign = Kit.OutcomeCanvas("Read The Sign", false, Kit.OutcomeNode("Read", 0f, null, welcome));

            // Each canvas is named "VFX " plus the enum member, e.g. "VFX Flash" or "VFX HoldIt".
            Flash = Vfx(ConversationLine.LineVFXTypes.Flash);
            MinorFlash = Vfx(ConversationLine.LineVFXTypes.Flash_Minor);
            LongFlash = Vfx(ConversationLine.LineVFXTypes.Long_Flash);
            HoldIt = Vfx(ConversationLine.LineVFXTypes.HoldIt);
            TakeThat = Vfx(ConversationLine.LineVFXTypes.TakeThat);
            Objection = Vfx(ConversationLine.LineVFXTypes.Objection);

            // The first header has a null second line; the second fills both lines. Each has 1 as
            // its time.
            Announcement = new[] { Header("HEAR YE", null, 1f), Header("THE HIVE IS OPEN", "all welcome", 1f) };
            Announce = AnimatorData.Animate("Announcer Horn", "Announce");
        }

        /// <summary>
        /// Copies the three arguments into a HeaderMessage; line2 may be null, as in the first
        /// Announcement entry.
        /// </summary>
        public static HeaderMessage Header(string line1, string line2, float time)
        {
            return new HeaderMessage { DisplayText = line1, DisplayTextLine2 = line2, time = time };
        }

        /// <summary>
        /// Wraps one VFX action in a one-node canvas, so each LineVFXTypes value gets its own
        /// runnable canvas.
        /// </summary>
        private static OutcomeCanvas Vfx(ConversationLine.LineVFXTypes type)
        {
            return Kit.OutcomeCanvas("VFX " + type, false, Kit.OutcomeNode("Play", 0f, null, Kit.Asset<OutcomeActionVFX>("VFX", "LineVFXToTrigger", type)));
        }

        /// <summary>
        /// Kit.Asset takes field-name/value pairs, here "TypeOfFade" and "FadeDuration".
        /// </summary>
        private static OutcomeActionFade Fade(FadeType type, float seconds)
        {
            return Kit.Asset<OutcomeActionFade>("Fade", "TypeOfFade", type, "FadeDuration", seconds);
        }

        /// <summary>
        /// Uses Equals, so the counter ends at value whatever it held before. With counter at 3 and
        /// value 1, it ends at 1.
        /// </summary>
        private static OutcomeActionCounters SetCounter(CounterData counter, int value)
        {
            return Kit.Asset<OutcomeActionCounters>("Counters", "counterChanges", new[] { new CounterChange { counter = counter, ChangeType = CounterChangeType.Equals, Value = value } });
        }
    }
}
