// Static data of the character jobs (G1-G6): the NPC Marvus with his starting state and errand sequence, and the outcome canvases of the yard's hotspots.
using System.Collections.Generic;
using AdventureCore;
using NodeEditorFramework;
using UnityEngine;

namespace AdventureHost
{
    public static class CharacterData
    {
        public static NPCId Marvus;
        public static NPCGoalSequence Errands;
        public static Conversation MarvusChat;
        public static OutcomeCanvas ToBackyard, ToStreet, BackToBackyard, JudeJoins, RingBell, Whistle, Trampoline, SprinklerTap, OpenShed, TalkToMarvus, RideLift;

        public static void Build()
        {
            Marvus = Kit.Asset<NPCId>("Marvus");
            Marvus.Guid = GameData.Guid("NPCId/Marvus");
            GameData.Catalog.NPCIds.Add(Marvus);
            GameData.NPCStartingStates.StartingStates.Add(new NPCStateData { Id = Marvus, Scene = Scenes.Backyard, StartPosObject = "Garden Bench", FacingDir = Facing.Left });

            Errands = Kit.Asset<NPCGoalSequence>("Marvus Errands", "NPCTarget", Marvus, "Entries", new List<NPCGoalSequence.GoalEntry>
            {
                new NPCGoalSequence.GoalEntry { SceneName = Scenes.Backyard, StartDelay = 2f, SequenceDuration = 6f, StartingLocation = "", MoveAction = Move("", "Yard Gate", false, Facing.None, Marvus), EndFacingDir = Facing.Right },
                new NPCGoalSequence.GoalEntry { SceneName = Scenes.Street, StartDelay = 1f, SequenceDuration = 8f, IsInteractable = true, StartingLocation = "Street Corner", MoveAction = Move("", "Bus Stop", false, Facing.None, Marvus), EndFacingDir = Facing.Left }
            });
            Errands.Guid = GameData.Guid("NPCGoalSequence/Marvus Errands");
            GameData.Catalog.NPCGoalSequences.Add(Errands);

            ToBackyard = OutcomeData.Canvas("To The Backyard", Node("Go", 0f, Kit.Asset<OutcomeActionChangeScene>("Change Scene", "GoToScene", Scenes.Backyard)));
            ToStreet = OutcomeData.Canvas("To The Street", Node("Go", 0f, Kit.Asset<OutcomeActionChangeScene>("Change Scene", "GoToScene", Scenes.Street)));
            BackToBackyard = OutcomeData.Canvas("Back To The Backyard", Node("Go", 0f, Kit.Asset<OutcomeActionChangeScene>("Change Scene", "GoToScene", Scenes.Backyard)));
            JudeJoins = OutcomeData.Canvas("Jude Joins", Node("Add Jude", 0.1f, Kit.Asset<OutcomeActionChangeHero>("Change Hero", "AddHeroToParty", HeroNum.Jude, "AddHeroSpawnLocation", "Jude Spawn", "AddHeroFacing", Facing.Right)));
            RingBell = OutcomeData.Canvas("Ring The Dinner Bell", Node("Errands", 0f, Kit.Asset<OutcomeActionNPCGoal>("NPC Goal", "Sequence", Errands)));

            OutcomeBase walk = Node("Places Everyone", 0f, Kit.Asset<OutcomeActionMovement>("Movement", "LockFollowerFacing", true, "MovementActions", new[]
            {
                Move("Hero", "Garden Bench", false, Facing.Left),
                Move("Follower", "Flower Bed", false, Facing.Right),
                Move("", "Porch Steps", true, Facing.Right, Marvus),
                Move("Wheelbarrow", "Lawn", true, Facing.None)
            }));
            OutcomeBase open = Node("Open The Shed", 0f, Kit.Asset<OutcomeActionMovement>("Movement", "MovementActions", new[] { Kit.Set(Move("Hero", "Shed", false, Facing.None), "ForceInteractWithTarget", true) }));
            Connect(walk, OutcomeConnectionType.Actions_Finished, open);
            Whistle = OutcomeData.Canvas("Whistle", walk, open);

            OutcomeBase bounce = Node("Bounce", 0f, Kit.Asset<OutcomeActionAnimation>("Animation", "Animation", OneShotAnimation.Id.Flail));
            OutcomeBase land = Node("Land", 0f, OutcomeData.Message("Joey lands in a heap."));
            Connect(bounce, OutcomeConnectionType.Actions_Finished, land);
            Trampoline = OutcomeData.Canvas("Trampoline", bounce, land);

            SprinklerTap = OutcomeData.Canvas("Sprinkler Tap", Node("Spray", 0f, Kit.Asset<OutcomeActionAnimation>("Animation", "AnimParams", new[]
            {
                new AnimParamSet { ObjectName = "Sprinkler", ParamName = "Running", Type = AnimatorControllerParameterType.Bool, Value = "true" },
                new AnimParamSet { ObjectName = "Sprinkler", ParamName = "Burst", Type = AnimatorControllerParameterType.Trigger },
                new AnimParamSet { ObjectName = "Sprinkler", ParamName = "Pressure", Type = AnimatorControllerParameterType.Float, Value = "2.5" },
                new AnimParamSet { ObjectName = "Sprinkler", ParamName = "Heads", Type = AnimatorControllerParameterType.Int, Value = "3" }
            })));
            RideLift = OutcomeData.Canvas("Ride The Garden Lift", Node("Ride", 0f, Kit.Asset<OutcomeActionAnimation>("Animation", "AnimParams", new[]
            {
                new AnimParamSet { ObjectName = "Garden Lift", ParamName = "Ride", Type = AnimatorControllerParameterType.Trigger }
            })));
            OpenShed = OutcomeData.Canvas("Open The Shed", Node("Creak", 0f, OutcomeData.Message("The shed door creaks open.")));
            MarvusChat = Kit.Asset<Conversation>("Marvus Chat", "ConversationUIOverride", Scenes.BuildConversationWindow("Camera", "Next Line"), "Lines", new List<ConversationLine>
            {
                new ConversationLine { SpeakerId = ConversationSpeaker.SpeakerIdTypes.MARVUS, EmotionIndex = 0, LineText = "Honk.", DisplaySpeed = ConversationLine.TextSpeed.Fast },
                new ConversationLine { SpeakerId = ConversationSpeaker.SpeakerIdTypes.MARVUS, EmotionIndex = 1, LineText = "Honk honk!", DisplaySpeed = ConversationLine.TextSpeed.Fast }
            });
            MarvusChat.Guid = GameData.Guid("Conversation/Marvus Chat");
            TalkToMarvus = OutcomeData.Canvas("Talk To Marvus", Node("Honk", 0f, Kit.Asset<OutcomeActionConversation>("Conversation", "ConversationToTrigger", MarvusChat)));
        }

        static MovementAction Move(string mover, string target, bool teleport, Facing endFacing, NPCId npc = null)
        {
            MovementAction move = Kit.Set(new MovementAction(), "_object", mover, "_targetDestination", target, "_anim", "", "_teleportMove", teleport);
            move.EndingFacingDir = endFacing;
            move.TargetNPC = npc;
            return move;
        }

        static OutcomeBase Node(string name, float startDelay, OutcomeActionBase action)
        {
            OutcomeBase node = (OutcomeBase)ScriptableObject.CreateInstance<OutcomeBase>().Create(Vector2.zero);
            node.name = name;
            node.StartDelay = startDelay;
            node.ActionsList.Add(action);
            return node;
        }

        static void Connect(OutcomeBase from, OutcomeConnectionType type, OutcomeBase to)
        {
            string id = OutcomeConnections.GetOutcomeConnectionID(type);
            to.CreateInput(id, id).ApplyConnection(from.CreateOutput(id, id));
        }
    }
}
