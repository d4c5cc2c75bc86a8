// The minigames' static data (counters, stage music, CSV beat charts, header messages, outcome canvases), built in code as the asset files would be.
using System.Collections.Generic;
using AdventureCore;
using UnityEngine;

namespace AdventureHost
{
    public static class MinigameData
    {
        /// <summary>
        /// CSV text with one time,target row per line. Round1Chart has six rows, no header and a
        /// trailing newline. Round2Chart starts with a "Time,Target" header and has four rows. In
        /// both, times rise by 0.5 from 0.75.
        /// </summary>
        public const string Round1Chart = "0.75,1\n1.25,3\n1.75,5\n2.25,2\n2.75,4\n3.25,6\n";
        public const string Round2Chart = "Time,Target\n0.75,6\n1.25,4\n1.75,2\n2.25,1\n";

        public static AudioClip IntroMusic;
        public static AudioClip Round1Music;
        public static AudioClip Round1Alternate;
        public static AudioClip Round2Music;
        public static AudioClip Round2Alternate;
        public static OutcomeCanvas BeeDanceEnd;
        public static OutcomeCanvas StageEnd;
        public static OutcomeCanvas RockLeftWin;
        public static OutcomeCanvas RockRightWin;

        public static void Build()
        {
            GameData.Counter("Bee Dance Round 1 Score", 0, 99);
            GameData.Counter("Bee Dance Round 2 Score", 0, 99);
            GameData.Counter("Bee Dance Rounds Passed", 0, 9);
            GameData.Counter("Bee Dance Rounds Failed", 0, 9);
            GameData.Counter("Bee Dance Stages Ended", 0, 99);
            GameData.Counter("Bee Dance Finished");
            GameData.Counter("Rock Moved Left");
            GameData.Counter("Rock Moved Right");
            IntroMusic = Clip("Bee Dance Intro", 2f);
            Round1Music = Clip("Bee Dance Round 1", 4f);
            Round1Alternate = Clip("Bee Dance Round 1 Off Beat", 4f);
            Round2Music = Clip("Bee Dance Round 2", 3f);
            Round2Alternate = Clip("Bee Dance Round 2 Off Beat", 3f);
            // StageEnd looks its counter up by the same name as the one made above with 0, 99, and
            // increments it whenever the canvas runs.
            StageEnd = Kit.OutcomeCanvas("Bee Dance Stage End", false, Kit.OutcomeNode("Bee Dance Stage End Node", 0f, null,
                OutcomeData.Counters(OutcomeData.Change(GameData.Counter("Bee Dance Stages Ended"), CounterChangeType.Increment))));
            // BeeDanceEnd and the two rock canvases share one pattern: set a flag counter to 1,
            // then change to Scenes.FirstScene with ShowHUDAfterFade on.
            BeeDanceEnd = Kit.OutcomeCanvas("Bee Dance End", false, Kit.OutcomeNode("Bee Dance End Node", 0f, null,
                OutcomeData.Counters(OutcomeData.Change(GameData.Counter("Bee Dance Finished"), CounterChangeType.Equals, 1)), ChangeScene(Scenes.FirstScene)));
            RockLeftWin = Kit.OutcomeCanvas("Rock Moved Left Win", false, Kit.OutcomeNode("Rock Moved Left Win Node", 0f, null,
                OutcomeData.Counters(OutcomeData.Change(GameData.Counter("Rock Moved Left"), CounterChangeType.Equals, 1)), ChangeScene(Scenes.FirstScene)));
            RockRightWin = Kit.OutcomeCanvas("Rock Moved Right Win", false, Kit.OutcomeNode("Rock Moved Right Win Node", 0f, null,
                OutcomeData.Counters(OutcomeData.Change(GameData.Counter("Rock Moved Right"), CounterChangeType.Equals, 1)), ChangeScene(Scenes.FirstScene)));
        }

        /// <summary>
        /// Wraps chart text in a named TextAsset, so a string such as Round1Chart can stand where a
        /// chart asset file would.
        /// </summary>
        public static TextAsset Chart(string name, string text)
        {
            return new TextAsset(text) { name = name };
        }

        /// <summary>
        /// One HeaderMessage per string, each with time 1, white for both font colours, no stroke
        /// cycle and caps not forced; no strings give an empty list.
        /// </summary>
        public static List<HeaderMessage> Header(params string[] lines)
        {
            List<HeaderMessage> messages = new List<HeaderMessage>();
            foreach (string line in lines)
            {
                messages.Add(new HeaderMessage { DisplayText = line, time = 1f, forceAllCaps = false, strokeCycleTime = 0f, fontColor = Color.white, fontColor2 = Color.white });
            }
            return messages;
        }

        private static OutcomeActionChangeScene ChangeScene(string scene)
        {
            return Kit.Asset<OutcomeActionChangeScene>("Change Scene", "GoToScene", scene, "ShowHUDAfterFade", true);
        }

        /// <summary>
        /// Stereo at 44100 Hz, so the sample count is seconds times 44100: 4 s gives 176400 and 3 s
        /// gives 132300. The int cast drops any fraction, and no sample data is written.
        /// </summary>
        private static AudioClip Clip(string name, float seconds)
        {
            return AudioClip.Create(name, (int)(seconds * 44100), 2, 44100, false);
        }
    }
}
