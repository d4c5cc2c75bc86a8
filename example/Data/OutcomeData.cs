// The outcome canvases of the Outcome Hall (jobs D1-D3), built in code as the canvas asset files hold them: OutcomeBase nodes with their actions, ports named by the connection identifiers.
using System.Collections;
using System.Collections.Generic;
using AdventureCore;
using UnityEngine;

namespace AdventureHost
{
    /// <summary>
    /// Fields stay null until Build runs. CounterOutcome is also what ConversationData and
    /// DataJobsData build their counter outcomes with.
    /// </summary>
    public static class OutcomeData
    {
        public static OutcomeCanvas ChainOfEvents;
        public static OutcomeCanvas ToTheHall;
        public static OutcomeCanvas HallArrival;
        public static OutcomeCanvas NoticeBoard;
        public static OutcomeCanvas SupplyChest;
        public static OutcomeCanvas TallyStone;
        public static OutcomeCanvas HallLever;
        public static OutcomeCanvas Lamp;
        public static OutcomeCanvas SpeedRune;
        public static OutcomeCanvas Mirror;
        public static OutcomeCanvas Curtain;
        public static OutcomeCanvas Hourglass;
        public static OutcomeCanvas Ledger;
        public static OutcomeCanvas PuzzleBox;
        public static TrialItemData HallEvidence;
        public static OutcomeCanvas PorterCall;
        public static NPCId Porter;
        public static NPCStateData PorterStart;
        public static OutcomeCanvas Chatterbox;
        public static OutcomeCanvas GossipStone;
        public static OutcomeCanvas StorytellerSeat;
        public static OutcomeCanvas PartyHorn;
        public static VerbData PartyTalk;

        public static void Build()
        {
            GameData.Counter("Outcome Chime Ended", 0, 9);
            GameData.Counter("Outcome Peephole Looks", 0, 9);
            // Kept in locals because the Chain Of Events nodes below use these counters directly.
            CounterData echoes = GameData.Counter("Outcome Bell Echoes", 0, 9);
            CounterData opened = GameData.Counter("Outcome Box Opened");
            CounterData lidChecked = GameData.Counter("Outcome Lid Checked", 0, 9);
            // Kit.OutcomeNode's third argument is the node's condition; null means none, and lid
            // is the only node in this canvas given a test.
            OutcomeBase bell = Kit.OutcomeNode("Bell", 0f, null, Message("The bell rings."));
            OutcomeBase echo = Kit.OutcomeNode("Echo", 0f, null, Counters(Change(echoes, CounterChangeType.Increment)));
            OutcomeBase question = Kit.OutcomeNode("Question", 1f, null,
                Message("A box hums beside the bell. Open it? <link=\"confirm\">Yes</link> <link=\"cancel\">No</link>"));
            OutcomeBase open = Kit.OutcomeNode("Open", 0f, null, Message("The box opens."), Counters(Change(opened, CounterChangeType.Equals, 1)));
            OutcomeBase leave = Kit.OutcomeNode("Leave", 0f, null, Message("You leave the box shut."));
            OutcomeBase lid = Kit.OutcomeNode("Lid", 0f, Kit.Condition(new CounterTest(opened, ComparisonOp.Equals, 1)), Message("The lid is already open."));
            OutcomeBase shut = Kit.OutcomeNode("Shut", 0f, null, Counters(Change(lidChecked, CounterChangeType.Increment)));
            // Bell fans out two ways: echo on the Immediate port and question on Actions_Finished.
            // Question then splits on the player's confirm or cancel link into open or leave.
            Kit.Connect(bell, OutcomeConnectionType.Immediate, echo);
            Kit.Connect(bell, OutcomeConnectionType.Actions_Finished, question);
            Kit.Connect(question, OutcomeConnectionType.Confirm, open);
            Kit.Connect(question, OutcomeConnectionType.Cancel, leave);
            // Lid is joined to shut only through its Activate_Failed port. Lid's own message sits
            // behind the test opened == 1, which the open node's change satisfies.
            Kit.Connect(lid, OutcomeConnectionType.Activate_Failed, shut);
            ChainOfEvents = Kit.OutcomeCanvas("Chain Of Events", false, bell, echo, question, open, leave, lid, shut);

            ToTheHall = Kit.OutcomeCanvas("To The Hall", false, Kit.OutcomeNode("Go", 0f, null,
                Kit.Asset<OutcomeActionChangeScene>("Change Scene", "GoToScene", Scenes.OutcomeHall)));
            CounterData visits = GameData.Counter("Outcome Hall Visits", 0, 99);
            // Welcome is guarded by visits == 0 and increments visits. The first arrival passes
            // the test and moves it from 0 to 1, so later arrivals fail the test.
            HallArrival = Kit.OutcomeCanvas("Hall Arrival", false, Kit.OutcomeNode("Welcome", 0f, Kit.Condition(new CounterTest(visits, ComparisonOp.Equals, 0)),
                Message("You step into the Outcome Hall."), Counters(Change(visits, CounterChangeType.Increment))));

            OutcomeBase notice = Kit.OutcomeNode("Notice", 0f, null, Message("Notice: the hall keeper is {lusus}.", "Ring the bell to begin."));
            OutcomeBase read = Kit.OutcomeNode("Read", 0f, null, Counters(Change(GameData.Counter("Outcome Notice Read"), CounterChangeType.Equals, 1)));
            NoticeBoard = Kit.OutcomeCanvas("Notice Board", true, notice, read);

            // The unlock order counter, title and sprite are set as Kit.Asset field pairs. The
            // item then gets a Guid from its type and name and is added to the catalog's
            // TrialItems.
            HallEvidence = Kit.Asset<TrialItemData>("Hall Evidence", "UnlockOrderCounter", GameData.Counter("Hall Evidence Unlock Order", 0, 20), "TitleText", "Hall Evidence", "IconSprite", Kit.Sprite("Hall Evidence"));
            HallEvidence.Guid = GameData.Guid("TrialItemData/Hall Evidence");
            GameData.Catalog.TrialItems.Add(HallEvidence);
            // The radio icon gets an Image component with its sprite before it is stored in the
            // Hall Radio ability's _iconPrefab.
            Engine.BeginAssets();
            GameObject radioIcon = Kit.Ui("Hall Radio Icon", null);
            radioIcon.AddComponent<UnityEngine.UI.Image>().sprite = Kit.Sprite("Hall Radio");
            Engine.EndAssets();
            Kit.Set(GameData.Ability("Hall Radio"), "_iconPrefab", radioIcon);
            // Supplies targets HeroNum.None and fills every inventory slot: adds the lantern,
            // removes the flashlight, adds the whistle ability and the radio device, and unlocks
            // HallEvidence. ForJude, reached on the Immediate port, only adds the map and passes
            // null for the slots it leaves alone.
            OutcomeBase supplies = Kit.OutcomeNode("Supplies", 0f, null, Inventory(HeroNum.None, new[] { GameData.Item("Hall Lantern") }, new[] { GameData.Item("Flashlight") },
                new[] { GameData.Ability("Hall Whistle") }, new[] { GameData.Ability("Hall Radio") }, new[] { HallEvidence }));
            OutcomeBase forJude = Kit.OutcomeNode("For Jude", 0f, null, Inventory(HeroNum.Jude, new[] { GameData.Item("Hall Map") }, null, null, null, null));
            Kit.Connect(supplies, OutcomeConnectionType.Immediate, forJude);
            SupplyChest = Kit.OutcomeCanvas("Supply Chest", false, supplies, forJude);

            // One use applies five changes in order. Tally goes up twice and down once, so from 3
            // it reads 4, 5, then 4. Outcome Tally Mark is set to 7, and Outcome Tally Spent is
            // reset.
            CounterData tally = GameData.Counter("Outcome Tally", 0, 9);
            TallyStone = Kit.OutcomeCanvas("Tally Stone", false, Kit.OutcomeNode("Tally", 0f, null,
                Counters(Change(tally, CounterChangeType.Increment), Change(tally, CounterChangeType.Increment),
                Change(tally, CounterChangeType.Decrement), Change(GameData.Counter("Outcome Tally Mark", 0, 9), CounterChangeType.Equals, 7),
                Change(GameData.Counter("Outcome Tally Spent", 0, 9), CounterChangeType.Reset))));

            // Goes to OutcomeHall like ToTheHall, but also sets Fade to false and ForceSceneChange
            // to true.
            HallLever = Kit.OutcomeCanvas("Hall Lever", false, Kit.OutcomeNode("Pull", 0f, null,
                Kit.Asset<OutcomeActionChangeScene>("Change Scene", "GoToScene", Scenes.OutcomeHall, "Fade", false, "ForceSceneChange", true)));

            // Dim fades out and Light fades in, each over 0.5 seconds.
            OutcomeBase dim = Kit.OutcomeNode("Dim", 0f, null, Kit.Asset<OutcomeActionFade>("Fade Out", "TypeOfFade", FadeType.FadeOut, "FadeDuration", 0.5f));
            OutcomeBase light = Kit.OutcomeNode("Light", 1f, null, Kit.Asset<OutcomeActionFade>("Fade In", "TypeOfFade", FadeType.FadeIn, "FadeDuration", 0.5f));
            Lamp = Kit.OutcomeCanvas("Lamp", true, dim, light);

            SpeedRune = Kit.OutcomeCanvas("Speed Rune", false, Kit.OutcomeNode("Quicken", 0f, null,
                Kit.Asset<OutcomeActionPolynav>("Polynav", "MaxSpeed", 7f, "StoppingDistance", 0.3f)));

            // UnlockHero is given the hero as an int, hence the cast. DisableSwitching here pairs
            // with EnableSwitching in the Fade Away node, which also removes Jude again, so a
            // change to one node means checking the other.
            OutcomeBase reflect = Kit.OutcomeNode("Reflect", 0f, null, Kit.Asset<OutcomeActionChangeHero>("Change Hero", "UnlockHero", (int)HeroNum.Xefros,
                "AddHeroToParty", HeroNum.Jude, "AddHeroSpawnLocation", "Hall Entrance", "AddHeroFacing", Facing.Left, "DisableSwitching", true));
            OutcomeBase fade = Kit.OutcomeNode("Fade Away", 1f, null,
                Kit.Asset<OutcomeActionChangeHero>("Change Hero", "RemoveHeroFromParty", HeroNum.Jude, "EnableSwitching", true));
            Mirror = Kit.OutcomeCanvas("Mirror", true, reflect, fade);

            // Draw hides the whole HUD and shows the chalkboard. Open reverses both and posts one
            // header message.
            OutcomeBase draw = Kit.OutcomeNode("Draw", 0f, null, Kit.Asset<OutcomeActionUI>("UI", "HideHUDComplete", true, "ShowChalkboard", true));
            OutcomeBase reveal = Kit.OutcomeNode("Open", 1f, null, Kit.Asset<OutcomeActionUI>("UI", "ShowHUD", true, "HideChalkboard", true, "HeaderMessages", new List<HeaderMessage>
            {
                new HeaderMessage { DisplayText = "Curtain up!", time = 1f, fontColor = Color.white, fontColor2 = Color.white }
            }));
            Curtain = Kit.OutcomeCanvas("Curtain", true, draw, reveal);

            // Hourglass loads the checkpoint save and resumes the autosave timer. Ledger does the
            // final save and clears the checkpoint save.
            Hourglass = Kit.OutcomeCanvas("Hourglass", false, Kit.OutcomeNode("Turn", 0f, null,
                Kit.Asset<OutcomeActionUtility>("Utility", "LoadCheckpointSave", true, "ResumeAutosaveTimer", true)));
            Ledger = Kit.OutcomeCanvas("Ledger", false, Kit.OutcomeNode("Sign", 0f, null,
                Kit.Asset<OutcomeActionUtility>("Utility", "DoFinalSave", true, "ClearCheckpointSave", true)));

            // Same pattern as HallEvidence: a Guid from type and name, then the id is added to the
            // catalog's NPCIds.
            Porter = Kit.Asset<NPCId>("Hall Porter");
            Porter.Guid = GameData.Guid("NPCId/Hall Porter");
            GameData.Catalog.NPCIds.Add(Porter);
            // The porter starts at Lodge Door in Porter Lodge facing right. The goal sequence and
            // the Upstairs node below name the same Porter id.
            PorterStart = new NPCStateData { Id = Porter, Scene = "Porter Lodge", StartPosObject = "Lodge Door", FacingDir = Facing.Right };
            // The sequence's single entry starts at Lodge Desk after a 0.5 delay, lasts 1 and ends
            // facing left. Its MoveAction's _object, _targetDestination and _anim are empty
            // strings.
            NPCGoalSequence rounds = Kit.Asset<NPCGoalSequence>("Porter Rounds", "NPCTarget", Porter, "Entries", new List<NPCGoalSequence.GoalEntry>
            {
                new NPCGoalSequence.GoalEntry { SceneName = "Porter Lodge", StartDelay = 0.5f, SequenceDuration = 1f, StartingLocation = "Lodge Desk",
                    MoveAction = Kit.Set(new MovementAction(), "_object", "", "_targetDestination", "", "_anim", ""), EndFacingDir = Facing.Left }
            });
            rounds.Guid = GameData.Guid("NPCGoalSequence/Porter Rounds");
            GameData.Catalog.NPCGoalSequences.Add(rounds);
            OutcomeBase sendOff = Kit.OutcomeNode("Rounds", 0f, null, Kit.Asset<OutcomeActionNPCGoal>("NPC Goal", "Sequence", rounds));
            // Upstairs sends one state update placing the porter at Attic Stairs in Porter Attic,
            // with no FacingDir set.
            OutcomeBase upstairs = Kit.OutcomeNode("Upstairs", 2f, null, Kit.Asset<OutcomeActionNPCGoal>("NPC Goal", "NPCStateUpdates", new List<NPCStateData>
            {
                new NPCStateData { Id = Porter, Scene = "Porter Attic", StartPosObject = "Attic Stairs" }
            }));
            PorterCall = Kit.OutcomeCanvas("Porter Call", true, sendOff, upstairs);

            // Every conversation line built in this class uses this one speaker id.
            const ConversationSpeaker.SpeakerIdTypes box = ConversationSpeaker.SpeakerIdTypes.KUPRUM;
            // The first line's outcome is a one-node canvas whose conversation action sets
            // LineVFXToPlay to Flash. Talk sets exactly one field per action.
            Conversation chat = Convo("Hall Chat", Line(box, "Hello, {lusus}! Watch this.", new OutcomeSequence { Sequence = Kit.OutcomeCanvas("Chat Flash", false, Kit.OutcomeNode("Flash", 0f, null,
                Talk("LineVFXToPlay", ConversationLine.LineVFXTypes.Flash))) }),
                Line(box, "Ta-da."));
            OutcomeBase talk = Kit.OutcomeNode("Talk", 0f, null, Talk("ConversationToTrigger", chat));
            OutcomeBase silence = Kit.OutcomeNode("Silence", 0f, null, Message("The chatterbox falls silent."));
            Chatterbox = Kit.OutcomeCanvas("Chatterbox", true, talk, silence);
            // Secret Gossip is tested on Outcome Tally equal to 9, looked up by the name
            // TallyStone's counter was made with. Plain Gossip follows with a condition that has
            // no test.
            GossipStone = Kit.OutcomeCanvas("Gossip Stone", false, Kit.OutcomeNode("Gossip", 0f, null, Talk("ConditionalConversations", new[]
            {
                new ConditionalConversation { condition = Kit.Condition(new CounterTest(GameData.Counter("Outcome Tally"), ComparisonOp.Equals, 9)), conversation = Convo("Secret Gossip", Line(box, "Nine marks! You found the secret.")) },
                new ConditionalConversation { condition = Kit.Condition(), conversation = Convo("Plain Gossip", Line(box, "Nothing new in the hall today.")) }
            })));
            // The Long Story's first line carries an outcome that sets EndActiveConversation, and
            // two more lines follow it in the list.
            StorytellerSeat = Kit.OutcomeCanvas("Storyteller Seat", false, Kit.OutcomeNode("Tell", 0f, null, Talk("ConversationToTrigger", Convo("Long Story",
                Line(box, "Once upon a time... oh, never mind.", new OutcomeSequence { Sequence = Kit.OutcomeCanvas("Cut Short", false, Kit.OutcomeNode("Cut", 0f, null,
                    Talk("EndActiveConversation", true))) }),
                Line(box, "And then the hall grew a second bell."),
                Line(box, "The end.")))));
            // PartyHorn only sets TriggerPartyConversation. PartyTalk is a separate verb set whose
            // single Talk verb opens its own Party Chat canvas and conversation.
            PartyHorn = Kit.OutcomeCanvas("Party Horn", false, Kit.OutcomeNode("Toot", 0f, null, Talk("TriggerPartyConversation", true)));
            PartyTalk = Kit.Asset<VerbData>("Party Talk", "_verbs", new[] { Kit.Verb("Talk", Kit.OutcomeCanvas("Party Chat", false, Kit.OutcomeNode("Chat", 0f, null, Talk("ConversationToTrigger",
                Convo("Party Chat", Line(box, "Jude and Joey huddle by the chatterbox.")))))) });

            InteractionMessageData riddle = Kit.Asset<InteractionMessageData>("Puzzle Box Riddle");
            riddle.Add(HeroNum.Joey, "The box asks: what opens with a click?");
            // The custom outcome runs a PuzzleBoxRoutine given the riddle and the Outcome Puzzle
            // Solved counter; the Solved node only holds the closing message.
            OutcomeBase puzzle = Kit.OutcomeNode("Puzzle", 0f, null, Kit.Asset<CustomOutcome>("Custom", "customScriptToRun", Kit.Asset<PuzzleBoxRoutine>("Puzzle Box Routine", "Riddle", riddle,
                "Solved", GameData.Counter("Outcome Puzzle Solved"))));
            OutcomeBase solved = Kit.OutcomeNode("Solved", 0f, null, Message("The puzzle box falls open."));
            PuzzleBox = Kit.OutcomeCanvas("Puzzle Box", true, puzzle, solved);
        }

        /// <summary>
        /// Each string becomes one entry of the Messages field, in order.
        /// </summary>
        public static OutcomeActionMessage Message(params string[] lines)
        {
            return Kit.Asset<OutcomeActionMessage>("Message", "Messages", lines);
        }

        public static OutcomeActionCounters Counters(params CounterChange[] changes)
        {
            return Kit.Asset<OutcomeActionCounters>("Counters", "counterChanges", changes);
        }

        // An outcome that changes the counter.
        public static OutcomeSequence CounterOutcome(CounterData counter, CounterChangeType type, int value)
        {
            // The canvas and its single node are both named after the counter, and the node has no
            // condition.
            return new OutcomeSequence { Sequence = Kit.OutcomeCanvas(counter.name, false, Kit.OutcomeNode(counter.name, 0f, null, Counters(Change(counter, type, value)))) };
        }

        /// <summary>
        /// Null stands for a slot left untouched, as forJude passes for four of them.
        /// </summary>
        public static OutcomeActionInventory Inventory(HeroNum hero, ItemData[] add, ItemData[] remove, AbilityData[] abilities, AbilityData[] devices, TrialItemData[] trialItems)
        {
            return Kit.Asset<OutcomeActionInventory>("Inventory", "HeroTarget", hero, "ItemsToAdd", add, "ItemsToRemove", remove, "AbilitiesToAdd", abilities,
                "DevicesToAdd", devices, "TrialItemsToUnlock", trialItems);
        }

        public static OutcomeActionConversation Talk(string field, object value)
        {
            return Kit.Asset<OutcomeActionConversation>("Conversation", field, value);
        }

        public static Conversation Convo(string name, params ConversationLine[] lines)
        {
            // ConvoId comes from the name, and the Guid string is "Conversation/" plus the name,
            // as in ConversationData.Import. A name used twice, here or there, passes the same
            // string to GameData.Guid.
            Conversation convo = Kit.Asset<Conversation>(name, "Lines", new List<ConversationLine>(lines), "ConvoId", new ConversationId { IdString = name });
            convo.Guid = GameData.Guid("Conversation/" + name);
            return convo;
        }

        public static ConversationLine Line(ConversationSpeaker.SpeakerIdTypes speaker, string text, OutcomeSequence outcome = null)
        {
            // Lines built here default to Fast display speed, and a null outcome means the line
            // has none.
            return new ConversationLine { SpeakerId = speaker, LineText = text, DisplaySpeed = ConversationLine.TextSpeed.Fast, Outcome = outcome };
        }

        public static CounterChange Change(CounterData counter, CounterChangeType type, int value = 0)
        {
            // Value defaults to 0, which the Increment, Decrement and Reset calls in this file
            // leave out.
            return new CounterChange { counter = counter, ChangeType = type, Value = value };
        }
    }

    /// <summary>
    /// Routine run by the Puzzle Box canvas; Riddle and Solved are filled in there through
    /// Kit.Asset field names.
    /// </summary>
    public class PuzzleBoxRoutine : CustomRoutineBase
    {
        public InteractionMessageData Riddle;
        public CounterData Solved;

        public override IEnumerator routine()
        {
            yield return ActionMacro.Message(Riddle);
            // Solved is set to 1 only after the yielded message returns, so an enumerator that is
            // never resumed past the message leaves the counter unchanged.
            Solved.Set(1);
        }
    }
}
