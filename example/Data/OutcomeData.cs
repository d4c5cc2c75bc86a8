// The outcome canvases of the Outcome Hall (jobs D1-D3), built in code as the canvas asset files hold them: OutcomeBase nodes with their actions, ports named by the connection identifiers.
using System.Collections;
using System.Collections.Generic;
using AdventureCore;
using NodeEditorFramework;
using UnityEngine;

namespace AdventureHost
{
    public static class OutcomeData
    {
        public const string Immediate = "Immediate";
        public const string ActionsFinished = "Actions Finished";
        public const string Confirm = "Confirm";
        public const string Cancel = "Cancel";
        public const string ActivateFailed = "Activate Failed";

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
            CounterData echoes = GameData.Counter("Outcome Bell Echoes", 0, 9);
            CounterData opened = GameData.Counter("Outcome Box Opened");
            CounterData lidChecked = GameData.Counter("Outcome Lid Checked", 0, 9);
            OutcomeBase bell = Node("Bell", Message("The bell rings."));
            OutcomeBase echo = Node("Echo", Counters(Change(echoes, CounterChangeType.Increment)));
            OutcomeBase question = Node("Question", Message("A box hums beside the bell. Open it? <link=\"confirm\">Yes</link> <link=\"cancel\">No</link>"));
            question.StartDelay = 1f;
            OutcomeBase open = Node("Open", Message("The box opens."), Counters(Change(opened, CounterChangeType.Equals, 1)));
            OutcomeBase leave = Node("Leave", Message("You leave the box shut."));
            OutcomeBase lid = Node("Lid", When(new CounterTest(opened, ComparisonOp.Equals, 1)), Message("The lid is already open."));
            OutcomeBase shut = Node("Shut", Counters(Change(lidChecked, CounterChangeType.Increment)));
            Connect(bell, Immediate, echo);
            Connect(bell, ActionsFinished, question);
            Connect(question, Confirm, open);
            Connect(question, Cancel, leave);
            Connect(lid, ActivateFailed, shut);
            ChainOfEvents = Canvas("Chain Of Events", bell, echo, question, open, leave, lid, shut);

            ToTheHall = Canvas("To The Hall", Node("Go", Kit.Asset<OutcomeActionChangeScene>("Change Scene", "GoToScene", Scenes.OutcomeHall)));
            CounterData visits = GameData.Counter("Outcome Hall Visits", 0, 99);
            HallArrival = Canvas("Hall Arrival", Node("Welcome", When(new CounterTest(visits, ComparisonOp.Equals, 0)),
                Message("You step into the Outcome Hall."), Counters(Change(visits, CounterChangeType.Increment))));

            OutcomeBase notice = Node("Notice", Message("Notice: the hall keeper is {lusus}.", "Ring the bell to begin."));
            OutcomeBase read = Node("Read", Counters(Change(GameData.Counter("Outcome Notice Read"), CounterChangeType.Equals, 1)));
            Connect(notice, ActionsFinished, read);
            NoticeBoard = Canvas("Notice Board", notice, read);

            HallEvidence = Kit.Asset<TrialItemData>("Hall Evidence", "UnlockOrderCounter", GameData.Counter("Hall Evidence Unlock Order", 0, 20), "TitleText", "Hall Evidence", "IconSprite", Kit.Sprite("Hall Evidence"));
            HallEvidence.Guid = GameData.Guid("TrialItemData/Hall Evidence");
            GameData.Catalog.TrialItems.Add(HallEvidence);
            Engine.BeginAssets();
            GameObject radioIcon = Kit.Ui("Hall Radio Icon", null);
            radioIcon.AddComponent<UnityEngine.UI.Image>().sprite = Kit.Sprite("Hall Radio");
            Engine.EndAssets();
            Kit.Set(GameData.Ability("Hall Radio"), "_iconPrefab", radioIcon);
            OutcomeBase supplies = Node("Supplies", Inventory(HeroNum.None, new[] { GameData.Item("Hall Lantern") }, new[] { GameData.Item("Flashlight") },
                new[] { GameData.Ability("Hall Whistle") }, new[] { GameData.Ability("Hall Radio") }, new[] { HallEvidence }));
            OutcomeBase forJude = Node("For Jude", Inventory(HeroNum.Jude, new[] { GameData.Item("Hall Map") }, null, null, null, null));
            Connect(supplies, Immediate, forJude);
            SupplyChest = Canvas("Supply Chest", supplies, forJude);

            CounterData tally = GameData.Counter("Outcome Tally", 0, 9);
            TallyStone = Canvas("Tally Stone", Node("Tally", Counters(Change(tally, CounterChangeType.Increment), Change(tally, CounterChangeType.Increment),
                Change(tally, CounterChangeType.Decrement), Change(GameData.Counter("Outcome Tally Mark", 0, 9), CounterChangeType.Equals, 7),
                Change(GameData.Counter("Outcome Tally Spent", 0, 9), CounterChangeType.Reset))));

            HallLever = Canvas("Hall Lever", Node("Pull", Kit.Asset<OutcomeActionChangeScene>("Change Scene", "GoToScene", Scenes.OutcomeHall, "Fade", false, "ForceSceneChange", true)));

            OutcomeBase dim = Node("Dim", Kit.Asset<OutcomeActionFade>("Fade Out", "TypeOfFade", FadeType.FadeOut, "FadeDuration", 0.5f));
            OutcomeBase light = Node("Light", Kit.Asset<OutcomeActionFade>("Fade In", "TypeOfFade", FadeType.FadeIn, "FadeDuration", 0.5f));
            light.StartDelay = 1f;
            Connect(dim, ActionsFinished, light);
            Lamp = Canvas("Lamp", dim, light);

            SpeedRune = Canvas("Speed Rune", Node("Quicken", Kit.Asset<OutcomeActionPolynav>("Polynav", "MaxSpeed", 7f, "StoppingDistance", 0.3f)));

            OutcomeBase reflect = Node("Reflect", Kit.Asset<OutcomeActionChangeHero>("Change Hero", "UnlockHero", (int)HeroNum.Xefros,
                "AddHeroToParty", HeroNum.Jude, "AddHeroSpawnLocation", "Hall Entrance", "AddHeroFacing", Facing.Left, "DisableSwitching", true));
            OutcomeBase fade = Node("Fade Away", Kit.Asset<OutcomeActionChangeHero>("Change Hero", "RemoveHeroFromParty", HeroNum.Jude, "EnableSwitching", true));
            fade.StartDelay = 1f;
            Connect(reflect, ActionsFinished, fade);
            Mirror = Canvas("Mirror", reflect, fade);

            OutcomeBase draw = Node("Draw", Kit.Asset<OutcomeActionUI>("UI", "HideHUDComplete", true, "ShowChalkboard", true));
            OutcomeBase reveal = Node("Open", Kit.Asset<OutcomeActionUI>("UI", "ShowHUD", true, "HideChalkboard", true, "HeaderMessages", new List<HeaderMessage>
            {
                new HeaderMessage { DisplayText = "Curtain up!", time = 1f, fontColor = Color.white, fontColor2 = Color.white }
            }));
            reveal.StartDelay = 1f;
            Connect(draw, ActionsFinished, reveal);
            Curtain = Canvas("Curtain", draw, reveal);

            Hourglass = Canvas("Hourglass", Node("Turn", Kit.Asset<OutcomeActionUtility>("Utility", "LoadCheckpointSave", true, "ResumeAutosaveTimer", true)));
            Ledger = Canvas("Ledger", Node("Sign", Kit.Asset<OutcomeActionUtility>("Utility", "DoFinalSave", true, "ClearCheckpointSave", true)));

            Porter = Kit.Asset<NPCId>("Hall Porter");
            Porter.Guid = GameData.Guid("NPCId/Hall Porter");
            GameData.Catalog.NPCIds.Add(Porter);
            PorterStart = new NPCStateData { Id = Porter, Scene = "Porter Lodge", StartPosObject = "Lodge Door", FacingDir = Facing.Right };
            NPCGoalSequence rounds = Kit.Asset<NPCGoalSequence>("Porter Rounds", "NPCTarget", Porter, "Entries", new List<NPCGoalSequence.GoalEntry>
            {
                new NPCGoalSequence.GoalEntry { SceneName = "Porter Lodge", StartDelay = 0.5f, SequenceDuration = 1f, StartingLocation = "Lodge Desk",
                    MoveAction = Kit.Set(new MovementAction(), "_object", "", "_targetDestination", "", "_anim", ""), EndFacingDir = Facing.Left }
            });
            rounds.Guid = GameData.Guid("NPCGoalSequence/Porter Rounds");
            GameData.Catalog.NPCGoalSequences.Add(rounds);
            OutcomeBase sendOff = Node("Rounds", Kit.Asset<OutcomeActionNPCGoal>("NPC Goal", "Sequence", rounds));
            OutcomeBase upstairs = Node("Upstairs", Kit.Asset<OutcomeActionNPCGoal>("NPC Goal", "NPCStateUpdates", new List<NPCStateData>
            {
                new NPCStateData { Id = Porter, Scene = "Porter Attic", StartPosObject = "Attic Stairs" }
            }));
            upstairs.StartDelay = 2f;
            Connect(sendOff, ActionsFinished, upstairs);
            PorterCall = Canvas("Porter Call", sendOff, upstairs);

            const ConversationSpeaker.SpeakerIdTypes box = ConversationSpeaker.SpeakerIdTypes.KUPRUM;
            Conversation chat = Convo("Hall Chat", Line(box, "Hello, {lusus}! Watch this.", Sequence(Canvas("Chat Flash", Node("Flash", Talk("LineVFXToPlay", ConversationLine.LineVFXTypes.Flash))))),
                Line(box, "Ta-da."));
            OutcomeBase talk = Node("Talk", Talk("ConversationToTrigger", chat));
            OutcomeBase silence = Node("Silence", Message("The chatterbox falls silent."));
            Connect(talk, ActionsFinished, silence);
            Chatterbox = Canvas("Chatterbox", talk, silence);
            GossipStone = Canvas("Gossip Stone", Node("Gossip", Talk("ConditionalConversations", new[]
            {
                new ConditionalConversation { condition = When(new CounterTest(GameData.Counter("Outcome Tally"), ComparisonOp.Equals, 9)), conversation = Convo("Secret Gossip", Line(box, "Nine marks! You found the secret.")) },
                new ConditionalConversation { condition = When(), conversation = Convo("Plain Gossip", Line(box, "Nothing new in the hall today.")) }
            })));
            StorytellerSeat = Canvas("Storyteller Seat", Node("Tell", Talk("ConversationToTrigger", Convo("Long Story",
                Line(box, "Once upon a time... oh, never mind.", Sequence(Canvas("Cut Short", Node("Cut", Talk("EndActiveConversation", true))))),
                Line(box, "And then the hall grew a second bell."),
                Line(box, "The end.")))));
            PartyHorn = Canvas("Party Horn", Node("Toot", Talk("TriggerPartyConversation", true)));
            PartyTalk = Kit.Asset<VerbData>("Party Talk", "_verbs", new[] { Verb("Talk", Canvas("Party Chat", Node("Chat", Talk("ConversationToTrigger",
                Convo("Party Chat", Line(box, "Jude and Joey huddle by the chatterbox.")))))) });

            InteractionMessageData riddle = Kit.Asset<InteractionMessageData>("Puzzle Box Riddle");
            riddle.Add(HeroNum.Joey, "The box asks: what opens with a click?");
            OutcomeBase puzzle = Node("Puzzle", Kit.Asset<CustomOutcome>("Custom", "customScriptToRun", Kit.Asset<PuzzleBoxRoutine>("Puzzle Box Routine", "Riddle", riddle,
                "Solved", GameData.Counter("Outcome Puzzle Solved"))));
            OutcomeBase solved = Node("Solved", Message("The puzzle box falls open."));
            Connect(puzzle, ActionsFinished, solved);
            PuzzleBox = Canvas("Puzzle Box", puzzle, solved);
        }

        public static OutcomeCanvas Canvas(string name, params OutcomeBase[] nodes)
        {
            OutcomeCanvas canvas = Kit.Asset<OutcomeCanvas>(name);
            canvas.nodes.AddRange(nodes);
            return canvas;
        }

        public static OutcomeBase Node(string name, params OutcomeActionBase[] actions)
        {
            return Node(name, When(), actions);
        }

        public static OutcomeBase Node(string name, Condition condition, params OutcomeActionBase[] actions)
        {
            OutcomeBase node = (OutcomeBase)ScriptableObject.CreateInstance<OutcomeBase>().Create(Vector2.zero);
            node.name = name;
            node.ActivateCondition = condition;
            node.ActionsList.AddRange(actions);
            return node;
        }

        public static void Connect(OutcomeBase from, string connection, OutcomeBase to)
        {
            NodeOutput output = from.Outputs.Find(o => o.typeID == connection) ?? from.CreateOutput(connection, connection);
            to.CreateInput(connection, connection).ApplyConnection(output);
        }

        public static OutcomeSequence Sequence(OutcomeCanvas canvas)
        {
            return new OutcomeSequence { Sequence = canvas };
        }

        public static Verb Verb(string name, OutcomeCanvas canvas, bool approach = false)
        {
            return Kit.Set(new Verb(name), "_mustApproach", approach, "_outcome", Sequence(canvas));
        }

        public static Condition When(params CounterTest[] tests)
        {
            return Kit.Set(new Condition(), "_counterTests", tests);
        }

        public static OutcomeActionMessage Message(params string[] lines)
        {
            return Kit.Asset<OutcomeActionMessage>("Message", "Messages", lines);
        }

        public static OutcomeActionCounters Counters(params CounterChange[] changes)
        {
            return Kit.Asset<OutcomeActionCounters>("Counters", "counterChanges", changes);
        }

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
            Conversation convo = Kit.Asset<Conversation>(name, "Lines", new List<ConversationLine>(lines), "ConvoId", new ConversationId { IdString = name });
            convo.Guid = GameData.Guid("Conversation/" + name);
            return convo;
        }

        public static ConversationLine Line(ConversationSpeaker.SpeakerIdTypes speaker, string text, OutcomeSequence outcome = null)
        {
            return new ConversationLine { SpeakerId = speaker, LineText = text, DisplaySpeed = ConversationLine.TextSpeed.Fast, Outcome = outcome };
        }

        public static CounterChange Change(CounterData counter, CounterChangeType type, int value = 0)
        {
            return new CounterChange { counter = counter, ChangeType = type, Value = value };
        }
    }

    public class PuzzleBoxRoutine : CustomRoutineBase
    {
        public InteractionMessageData Riddle;
        public CounterData Solved;

        public override IEnumerator routine()
        {
            yield return ActionMacro.Message(Riddle);
            Solved.Set(1);
        }
    }
}
