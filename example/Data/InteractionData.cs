// Static data of the interaction jobs (E1-E8): counters, items, abilities, the phone device, target ids, hints and the outcome canvases their verbs run.
using AdventureCore;
using UnityEngine;

namespace AdventureHost
{
    /// <summary>
    /// Builds the room's interaction assets. Counters, targets and icons are created first because
    /// the verb outcomes built later test and set them.
    /// </summary>
    public static class InteractionData
    {
        /// <summary>
        /// These are public so that scene builders can place the same TargetId assets that the
        /// crowbar's targets refer to.
        /// </summary>
        public static TargetId BookshelfTarget;
        public static TargetId WindowTarget;
        public static TargetId DoorTarget;
        public static TargetId CoinJarTarget;
        public static Sprite BentCrowbarIcon;
        public static Conversation PhoneCall;
        public static Hints[] JoeyHints;
        public static Hints[] JudeHints;
        public static Hints[] XefrosHints;
        public static OutcomeSequence SwitchRefusal;

        public static void Build()
        {
            // This is the only counter here built with wraps set. Its 0/1 value decides which
            // hints, door target, phone verb and coin animation apply.
            CounterData lightsOn = GameData.Counter("Lights On", 0, 1, 0, DataScope.World, true);
            CounterData boardPried = GameData.Counter("Board Pried");
            CounterData crowbarBent = GameData.Counter("Crowbar Bent");
            CounterData judeJoined = GameData.Counter("Jude Joined");
            CounterData judeBusy = GameData.Counter("Jude Busy");
            // Registers one "<hero> Leader" counter for each hero. They are not kept in fields;
            // other code reaches them by name through GameData.Counter.
            foreach (string hero in new[] { "Joey", "Jude", "Xefros" })
            {
                GameData.Counter(hero + " Leader");
            }
            BookshelfTarget = Kit.Asset<TargetId>("Bookshelf");
            WindowTarget = Kit.Asset<TargetId>("Window");
            DoorTarget = Kit.Asset<TargetId>("Door");
            CoinJarTarget = Kit.Asset<TargetId>("Coin Jar");
            BentCrowbarIcon = Kit.Sprite("Bent Crowbar");
            // The conversation is built here so that it exists before the phone's Call action
            // refers to it.
            PhoneCall = ConversationData.Import("Phone Call", "JC: Hello? Is anyone there?\nJC: Only static. I'll try again later.", null);

            ItemData crowbar = GameData.Item("Crowbar");
            ItemData coin = GameData.Item("Coin");
            AbilityData strength = GameData.Ability("Strength");
            AbilityData whistle = GameData.Ability("Whistle");
            AbilityData phone = GameData.Ability("Phone");

            // The coin's "Shiny" animator parameter follows the Lights On counter.
            Kit.Set(coin, "_animatorController", AnimatorData.Toggle("Coin", "Dull", "Shiny", "Shiny"),
                "_counterAnimDrivers", new[] { new CounterAnimParam { Counter = lightsOn, ParamName = "Shiny" } },
                "_verbs", new[] { Kit.Verb("Look", Say("A coin from the jar.")), Kit.Verb("Flip", Say("Heads.")) });

            // Use is the default verb, and the player does not walk over, except at the bookshelf,
            // whose target overrides that. Prying the bookshelf sets Board Pried. The door can be
            // used only while the lights are on, and jimmying it sets Crowbar Bent. The window and
            // the coin jar only show a message, and the jar adds a flail animation. Using the
            // crowbar on the coin or on Strength has its own reply. Anything else falls through to
            // "That won't work."
            Kit.Set(crowbar, "_verbs", new[]
            {
                Kit.Verb("Look", Say("A sturdy crowbar.")),
                Kit.Verb("Use", null, "_defaultVerb", true, "_mustApproach", false,
                    "_interactableTargets", new[]
                    {
                        new InteractableTarget { TargetId = BookshelfTarget, MustApproachOverride = true,
                            Outcome = new OutcomeSequence { Sequence = Kit.OutcomeCanvas("Pry Board", false, Kit.OutcomeNode("Pry Board", 0f, null,
                                OutcomeData.Message("You pry a loose board off the bookshelf."), Set(boardPried, 1))) } },
                        new InteractableTarget { TargetId = DoorTarget, Conditions = new[] { Kit.Condition(new CounterTest(lightsOn, ComparisonOp.Equals, 1)) },
                            Outcome = new OutcomeSequence { Sequence = Kit.OutcomeCanvas("Jimmy Door", false, Kit.OutcomeNode("Jimmy Door", 0f, null,
                                OutcomeData.Message("You jimmy the door. The crowbar bends."), Set(crowbarBent, 1))) } },
                        new InteractableTarget { TargetId = WindowTarget,
                            ImportedInteractMessage = new[] { "The window is painted shut." } },
                        new InteractableTarget { TargetId = CoinJarTarget,
                            ImportedInteractMessage = new[] { "You rattle the jar with the crowbar." }, ImportedAnimOneShot = OneShotAnimation.Id.Flail }
                    },
                    "_itemTargets", new[] { new ItemTarget { Item = coin, ImportedInteractMessage = new[] { "You can't pry a coin." } } },
                    "_abilityTargets", new[] { new AbilityTarget { Ability = strength, Outcome = new OutcomeSequence { Sequence = Say("You squeeze the crowbar. Nothing happens.") } } },
                    "_defaultTargetFail", new OutcomeSequence { Sequence = Say("That won't work.") })
            });

            // Strength works only on a bent crowbar and sets Crowbar Bent back to 0. Jimmying the
            // door and straightening the crowbar therefore toggle the same counter between 1 and
            // 0.
            Kit.Set(strength, "_verbs", new[]
            {
                Kit.Verb("Look", Say("Joey is stronger than she looks.")),
                Kit.Verb("Use", null, "_defaultVerb", true, "_mustApproach", false,
                    "_itemTargets", new[] { new ItemTarget { Item = crowbar, Conditions = new[] { Kit.Condition(new CounterTest(crowbarBent, ComparisonOp.Equals, 1)) },
                        Outcome = new OutcomeSequence { Sequence = Kit.OutcomeCanvas("Straighten Crowbar", false, Kit.OutcomeNode("Straighten Crowbar", 0f, null,
                            OutcomeData.Message("You bend the crowbar straight again."), Set(crowbarBent, 0))) } } },
                    "_defaultTargetFail", new OutcomeSequence { Sequence = Say("Nothing to flex on.") })
            });
            // The party-join action is created once and placed in the Whistle node below.
            OutcomeActionChangeHero join = ScriptableObject.CreateInstance<OutcomeActionChangeHero>();
            join.AddHeroToParty = HeroNum.Jude;
            join.AddHeroSpawnLocation = "Spawn From Start Menu";
            // The verb shows only while Jude Joined is 0. Its own outcome sets the counter to 1,
            // so Whistle can be used once. The node runs the join first, then the counter change,
            // then the message.
            Kit.Set(whistle, "_verbs", new[] { Kit.Verb("Whistle", Kit.OutcomeCanvas("Whistle", false, Kit.OutcomeNode("Whistle", 0f, null,
                join, Set(judeJoined, 1), OutcomeData.Message("Jude comes running."))),
                "_visibilityConditions", new[] { Kit.Condition(new CounterTest(judeJoined, ComparisonOp.Equals, 0)) }) });

            // The Call verb shows only while the lights are on. It starts PhoneCall through this
            // conversation action.
            OutcomeActionConversation call = ScriptableObject.CreateInstance<OutcomeActionConversation>();
            call.ConversationToTrigger = PhoneCall;
            Kit.Set(phone, "_iconPrefab", PhoneIconPrefab(), "_verbs", new[]
            {
                Kit.Verb("Call", Kit.OutcomeCanvas("Call", false, Kit.OutcomeNode("Call", 0f, null, call)), "_visibilityConditions", new[] { Kit.Condition(new CounterTest(lightsOn, ComparisonOp.Equals, 1)) }),
                Kit.Verb("Look", Say("Joey's phone. No new messages."))
            });

            // Lights and Door test opposite values of Lights On, so exactly one of the two is
            // visible at a time. Bookshelf stays visible until Board Pried becomes 1.
            JoeyHints = new[]
            {
                Kit.Asset<Hints>("Joey Earth Hints", "_hintVerbs", new[]
                {
                    Kit.Verb("Bookshelf", Say("That bookshelf looks loose. A crowbar might help."), "_visibilityConditions", new[] { Kit.Condition(new CounterTest(boardPried, ComparisonOp.Equals, 0)) }),
                    Kit.Verb("Lights", Say("It's dark in here. Try the light switch."), "_visibilityConditions", new[] { Kit.Condition(new CounterTest(lightsOn, ComparisonOp.Equals, 0)) }),
                    Kit.Verb("Door", Say("Now that the lights are on, try the crowbar on the door."), "_visibilityConditions", new[] { Kit.Condition(new CounterTest(lightsOn, ComparisonOp.Equals, 1)) })
                }),
                Kit.Asset<Hints>("Joey Alternia Hints", "_hintVerbs", new[] { Kit.Verb("Signal", Say("Phones don't work out here.")) })
            };
            JudeHints = new[] { Kit.Asset<Hints>("Jude Hints", "_hintVerbs", new[] { Kit.Verb("Window", Say("Jude thinks the window is worth a closer look.")) }) };
            XefrosHints = new[] { Kit.Asset<Hints>("Xefros Hints", "_hintVerbs", new[] { Kit.Verb("Rest", Say("Xefros should rest a while.")) }) };
            // The refusal node carries a Jude Busy == 1 condition, so its message is tied to that
            // counter being 1.
            SwitchRefusal = new OutcomeSequence { Sequence = Kit.OutcomeCanvas("Switch Refusal", false,
                Kit.OutcomeNode("Switch Refusal", 0f, Kit.Condition(new CounterTest(judeBusy, ComparisonOp.Equals, 1)), OutcomeData.Message("Jude is busy right now."))) };
        }

        // A canvas that shows the message lines.
        public static OutcomeCanvas Say(params string[] lines)
        {
            return Kit.OutcomeCanvas("Say", false, Kit.OutcomeNode("Say", 0f, null, OutcomeData.Message(lines)));
        }

        /// <summary>
        /// Builds a single Equals change carrying the given value. Each call returns a new action
        /// object.
        /// </summary>
        public static OutcomeActionCounters Set(CounterData counter, int value)
        {
            OutcomeActionCounters counters = ScriptableObject.CreateInstance<OutcomeActionCounters>();
            counters.counterChanges = new[] { new CounterChange { counter = counter, ChangeType = CounterChangeType.Equals, Value = value } };
            return counters;
        }

        public static OutcomeActionInventory Give(ItemData[] items, AbilityData[] abilities, AbilityData[] devices)
        {
            return Kit.Asset<OutcomeActionInventory>("Inventory", "ItemsToAdd", items, "AbilitiesToAdd", abilities, "DevicesToAdd", devices);
        }

        /// <summary>
        /// The animator controller with its Idle, Ringing and ConvoAvailable states is built before
        /// the Engine.BeginAssets/EndAssets bracket. The image object, its sprite and its Animator
        /// are created inside that bracket.
        /// </summary>
        private static GameObject PhoneIconPrefab()
        {
            RuntimeAnimatorController controller = AnimatorData.Toggle("Phone Icon", "Idle", "Ringing", "ConvoAvailable");
            Engine.BeginAssets();
            GameObject icon = Kit.Image("Phone Icon", null).gameObject;
            icon.GetComponent<UnityEngine.UI.Image>().sprite = Kit.Sprite("Phone");
            icon.AddComponent<Animator>().runtimeAnimatorController = controller;
            Engine.EndAssets();
            return icon;
        }
    }
}
