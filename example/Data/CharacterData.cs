// Static data of the character jobs (G1-G6): the NPC Marvus with his starting state and errand sequence, and the outcome canvases of the yard's hotspots.
using System.Collections.Generic;
using AdventureCore;
using UnityEngine;

namespace AdventureHost
{
    public static class CharacterData
    {
        public static NPCId Marvus;
        public static NPCGoalSequence Errands;
        public static Conversation MarvusChat;
        public static OutcomeCanvas ToBackyard, ToStreet, BackToBackyard, JudeJoins, RingBell, Whistle, Trampoline, SprinklerTap, OpenShed, TalkToMarvus, RideLift;

        /// <summary>
        /// Registers Marvus (Guid, catalog, starting state), then his two-step errand sequence. It
        /// then builds the yard's outcome canvases, with RingBell starting the errands and
        /// TalkToMarvus playing his chat.
        /// </summary>
        public static void Build()
        {
            Marvus = Kit.Asset<NPCId>("Marvus");
            Marvus.Guid = GameData.Guid("NPCId/Marvus");
            GameData.Catalog.NPCIds.Add(Marvus);
            // Marvus starts in the backyard at "Garden Bench", facing left.
            GameData.NPCStartingStates.StartingStates.Add(new NPCStateData { Id = Marvus, Scene = Scenes.Backyard, StartPosObject = "Garden Bench", FacingDir = Facing.Left });

            // First he walks to "Yard Gate" in the backyard (start delay 2, duration 6, ends
            // facing right). Then, in the street, he starts at "Street Corner", walks to "Bus
            // Stop" and is interactable there (delay 1, duration 8, ends facing left).
            Errands = Kit.Asset<NPCGoalSequence>("Marvus Errands", "NPCTarget", Marvus, "Entries", new List<NPCGoalSequence.GoalEntry>
            {
                new NPCGoalSequence.GoalEntry { SceneName = Scenes.Backyard, StartDelay = 2f, SequenceDuration = 6f, StartingLocation = "", MoveAction = Move("", "Yard Gate", false, Facing.None, Marvus), EndFacingDir = Facing.Right },
                new NPCGoalSequence.GoalEntry { SceneName = Scenes.Street, StartDelay = 1f, SequenceDuration = 8f, IsInteractable = true, StartingLocation = "Street Corner", MoveAction = Move("", "Bus Stop", false, Facing.None, Marvus), EndFacingDir = Facing.Left }
            });
            Errands.Guid = GameData.Guid("NPCGoalSequence/Marvus Errands");
            GameData.Catalog.NPCGoalSequences.Add(Errands);

            ToBackyard = Kit.OutcomeCanvas("To The Backyard", false, Kit.OutcomeNode("Go", 0f, null,
                Kit.Asset<OutcomeActionChangeScene>("Change Scene", "GoToScene", Scenes.Backyard)));
            ToStreet = Kit.OutcomeCanvas("To The Street", false, Kit.OutcomeNode("Go", 0f, null,
                Kit.Asset<OutcomeActionChangeScene>("Change Scene", "GoToScene", Scenes.Street)));
            BackToBackyard = Kit.OutcomeCanvas("Back To The Backyard", false, Kit.OutcomeNode("Go", 0f, null,
                Kit.Asset<OutcomeActionChangeScene>("Change Scene", "GoToScene", Scenes.Backyard)));
            JudeJoins = Kit.OutcomeCanvas("Jude Joins", false, Kit.OutcomeNode("Add Jude", 0.1f, null,
                Kit.Asset<OutcomeActionChangeHero>("Change Hero", "AddHeroToParty", HeroNum.Jude, "AddHeroSpawnLocation", "Jude Spawn", "AddHeroFacing", Facing.Right)));
            RingBell = Kit.OutcomeCanvas("Ring The Dinner Bell", false, Kit.OutcomeNode("Errands", 0f, null,
                Kit.Asset<OutcomeActionNPCGoal>("NPC Goal", "Sequence", Errands)));

            // Four moves in one action. Hero and follower walk; Marvus, named through the NPC and
            // not by name, and the wheelbarrow teleport. Only the hero and follower are given an
            // end facing of Left and Right.
            OutcomeBase walk = Kit.OutcomeNode("Places Everyone", 0f, null, Kit.Asset<OutcomeActionMovement>("Movement", "LockFollowerFacing", true, "MovementActions", new[]
            {
                Move("Hero", "Garden Bench", false, Facing.Left),
                Move("Follower", "Flower Bed", false, Facing.Right),
                Move("", "Porch Steps", true, Facing.Right, Marvus),
                Move("Wheelbarrow", "Lawn", true, Facing.None)
            }));
            // The hero walks to "Shed" with "ForceInteractWithTarget" set on the move.
            OutcomeBase open = Kit.OutcomeNode("Open The Shed", 0f, null,
                Kit.Asset<OutcomeActionMovement>("Movement", "MovementActions", new[] { Kit.Set(Move("Hero", "Shed", false, Facing.None), "ForceInteractWithTarget", true) }));
            Whistle = Kit.OutcomeCanvas("Whistle", true, walk, open);

            OutcomeBase bounce = Kit.OutcomeNode("Bounce", 0f, null, Kit.Asset<OutcomeActionAnimation>("Animation", "Animation", OneShotAnimation.Id.Flail));
            OutcomeBase land = Kit.OutcomeNode("Land", 0f, null, OutcomeData.Message("Joey lands in a heap."));
            Trampoline = Kit.OutcomeCanvas("Trampoline", true, bounce, land);

            // Sets four Sprinkler parameters, one of each type. Their values are passed as
            // strings, "true", "2.5" and "3", and the trigger has none.
            SprinklerTap = Kit.OutcomeCanvas("Sprinkler Tap", false, Kit.OutcomeNode("Spray", 0f, null, Kit.Asset<OutcomeActionAnimation>("Animation", "AnimParams", new[]
            {
                new AnimParamSet { ObjectName = "Sprinkler", ParamName = "Running", Type = AnimatorControllerParameterType.Bool, Value = "true" },
                new AnimParamSet { ObjectName = "Sprinkler", ParamName = "Burst", Type = AnimatorControllerParameterType.Trigger },
                new AnimParamSet { ObjectName = "Sprinkler", ParamName = "Pressure", Type = AnimatorControllerParameterType.Float, Value = "2.5" },
                new AnimParamSet { ObjectName = "Sprinkler", ParamName = "Heads", Type = AnimatorControllerParameterType.Int, Value = "3" }
            })));
            RideLift = Kit.OutcomeCanvas("Ride The Garden Lift", false, Kit.OutcomeNode("Ride", 0f, null, Kit.Asset<OutcomeActionAnimation>("Animation", "AnimParams", new[]
            {
                new AnimParamSet { ObjectName = "Garden Lift", ParamName = "Ride", Type = AnimatorControllerParameterType.Trigger }
            })));
            OpenShed = Kit.OutcomeCanvas("Open The Shed", false, Kit.OutcomeNode("Creak", 0f, null, OutcomeData.Message("The shed door creaks open.")));
            // Two fast lines from Marvus with emotions 0 and 1, shown in a window built here
            // rather than CameraData's.
            MarvusChat = Kit.Asset<Conversation>("Marvus Chat", "ConversationUIOverride", Scenes.BuildConversationWindow("Camera", "Next Line"), "Lines", new List<ConversationLine>
            {
                new ConversationLine { SpeakerId = ConversationSpeaker.SpeakerIdTypes.MARVUS, EmotionIndex = 0, LineText = "Honk.", DisplaySpeed = ConversationLine.TextSpeed.Fast },
                new ConversationLine { SpeakerId = ConversationSpeaker.SpeakerIdTypes.MARVUS, EmotionIndex = 1, LineText = "Honk honk!", DisplaySpeed = ConversationLine.TextSpeed.Fast }
            });
            MarvusChat.Guid = GameData.Guid("Conversation/Marvus Chat");
            TalkToMarvus = Kit.OutcomeCanvas("Talk To Marvus", false, Kit.OutcomeNode("Honk", 0f, null,
                Kit.Asset<OutcomeActionConversation>("Conversation", "ConversationToTrigger", MarvusChat)));
        }

        /// <summary>
        /// Sets the named fields of the movement, then the end facing and the NPC. For NPC moves
        /// the mover name is left empty and the npc argument names who moves; the npc defaults to
        /// null for everyone else.
        /// </summary>
        static MovementAction Move(string mover, string target, bool teleport, Facing endFacing, NPCId npc = null)
        {
            MovementAction move = Kit.Set(new MovementAction(), "_object", mover, "_targetDestination", target, "_anim", "", "_teleportMove", teleport);
            move.EndingFacingDir = endFacing;
            move.TargetNPC = npc;
            return move;
        }
    }
}
