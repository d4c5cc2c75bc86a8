// Static data of the interaction jobs (E1-E8): counters, items, abilities, the phone device, target ids, hints and the outcome canvases their verbs run.
using AdventureCore;
using UnityEngine;

namespace AdventureHost
{
    public static class InteractionData
    {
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
            CounterData lightsOn = GameData.Counter("Lights On", 0, 1, 0, DataScope.World, true);
            CounterData boardPried = GameData.Counter("Board Pried");
            CounterData crowbarBent = GameData.Counter("Crowbar Bent");
            CounterData judeJoined = GameData.Counter("Jude Joined");
            CounterData judeBusy = GameData.Counter("Jude Busy");
            foreach (string hero in new[] { "Joey", "Jude", "Xefros" })
            {
                GameData.Counter(hero + " Leader");
            }
            BookshelfTarget = Kit.Asset<TargetId>("Bookshelf");
            WindowTarget = Kit.Asset<TargetId>("Window");
            DoorTarget = Kit.Asset<TargetId>("Door");
            CoinJarTarget = Kit.Asset<TargetId>("Coin Jar");
            BentCrowbarIcon = Kit.Sprite("Bent Crowbar");
            PhoneCall = ConversationData.Import("Phone Call", "JC: Hello? Is anyone there?\nJC: Only static. I'll try again later.", null);

            ItemData crowbar = GameData.Item("Crowbar");
            ItemData coin = GameData.Item("Coin");
            AbilityData strength = GameData.Ability("Strength");
            AbilityData whistle = GameData.Ability("Whistle");
            AbilityData phone = GameData.Ability("Phone");

            Kit.Set(coin, "_animatorController", AnimatorData.Toggle("Coin", "Dull", "Shiny", "Shiny"),
                "_counterAnimDrivers", new[] { new CounterAnimParam { Counter = lightsOn, ParamName = "Shiny" } },
                "_verbs", new[] { MakeVerb("Look", Say("A coin from the jar.")), MakeVerb("Flip", Say("Heads.")) });

            Kit.Set(crowbar, "_verbs", new[]
            {
                MakeVerb("Look", Say("A sturdy crowbar.")),
                MakeVerb("Use", null, "_defaultVerb", true, "_mustApproach", false,
                    "_interactableTargets", new[]
                    {
                        new InteractableTarget { TargetId = BookshelfTarget, MustApproachOverride = true,
                            Outcome = Run(Message("You pry a loose board off the bookshelf."), Set(boardPried, 1)) },
                        new InteractableTarget { TargetId = DoorTarget, Conditions = new[] { When(lightsOn, 1) },
                            Outcome = Run(Message("You jimmy the door. The crowbar bends."), Set(crowbarBent, 1)) },
                        new InteractableTarget { TargetId = WindowTarget,
                            ImportedInteractMessage = new[] { "The window is painted shut." } },
                        new InteractableTarget { TargetId = CoinJarTarget,
                            ImportedInteractMessage = new[] { "You rattle the jar with the crowbar." }, ImportedAnimOneShot = OneShotAnimation.Id.Flail }
                    },
                    "_itemTargets", new[] { new ItemTarget { Item = coin, ImportedInteractMessage = new[] { "You can't pry a coin." } } },
                    "_abilityTargets", new[] { new AbilityTarget { Ability = strength, Outcome = Say("You squeeze the crowbar. Nothing happens.") } },
                    "_defaultTargetFail", Say("That won't work."))
            });

            Kit.Set(strength, "_verbs", new[]
            {
                MakeVerb("Look", Say("Joey is stronger than she looks.")),
                MakeVerb("Use", null, "_defaultVerb", true, "_mustApproach", false,
                    "_itemTargets", new[] { new ItemTarget { Item = crowbar, Conditions = new[] { When(crowbarBent, 1) }, Outcome = Run(Message("You bend the crowbar straight again."), Set(crowbarBent, 0)) } },
                    "_defaultTargetFail", Say("Nothing to flex on."))
            });
            OutcomeActionChangeHero join = ScriptableObject.CreateInstance<OutcomeActionChangeHero>();
            join.AddHeroToParty = HeroNum.Jude;
            join.AddHeroSpawnLocation = "Spawn From Start Menu";
            Kit.Set(whistle, "_verbs", new[] { MakeVerb("Whistle", Run(join, Set(judeJoined, 1), Message("Jude comes running.")), "_visibilityConditions", new[] { When(judeJoined, 0) }) });

            OutcomeActionConversation call = ScriptableObject.CreateInstance<OutcomeActionConversation>();
            call.ConversationToTrigger = PhoneCall;
            Kit.Set(phone, "_iconPrefab", PhoneIconPrefab(), "_verbs", new[]
            {
                MakeVerb("Call", Run(call), "_visibilityConditions", new[] { When(lightsOn, 1) }),
                MakeVerb("Look", Say("Joey's phone. No new messages."))
            });

            JoeyHints = new[]
            {
                Kit.Asset<Hints>("Joey Earth Hints", "_hintVerbs", new[]
                {
                    MakeVerb("Bookshelf", Say("That bookshelf looks loose. A crowbar might help."), "_visibilityConditions", new[] { When(boardPried, 0) }),
                    MakeVerb("Lights", Say("It's dark in here. Try the light switch.")),
                    MakeVerb("Door", Say("Now that the lights are on, try the crowbar on the door."), "_visibilityConditions", new[] { When(lightsOn, 1) })
                }),
                Kit.Asset<Hints>("Joey Alternia Hints", "_hintVerbs", new[] { MakeVerb("Signal", Say("Phones don't work out here.")) })
            };
            JudeHints = new[] { Kit.Asset<Hints>("Jude Hints", "_hintVerbs", new[] { MakeVerb("Window", Say("Jude thinks the window is worth a closer look.")) }) };
            XefrosHints = new[] { Kit.Asset<Hints>("Xefros Hints", "_hintVerbs", new[] { MakeVerb("Rest", Say("Xefros should rest a while.")) }) };
            SwitchRefusal = new OutcomeSequence { Sequence = Canvas(When(judeBusy, 1), Message("Jude is busy right now.")) };
        }

        public static Verb MakeVerb(string name, OutcomeSequence outcome, params object[] fields)
        {
            Verb verb = Kit.Set(new Verb(name), "_mustApproach", false, "_outcome", outcome);
            return Kit.Set(verb, fields);
        }

        public static OutcomeSequence Say(params string[] lines)
        {
            return Run(Message(lines));
        }

        public static OutcomeSequence Run(params OutcomeActionBase[] actions)
        {
            return new OutcomeSequence { Sequence = Canvas(null, actions) };
        }

        public static OutcomeCanvas Canvas(Condition condition, params OutcomeActionBase[] actions)
        {
            OutcomeCanvas canvas = ScriptableObject.CreateInstance<OutcomeCanvas>();
            OutcomeBase node = ScriptableObject.CreateInstance<OutcomeBase>();
            node.ActivateCondition = condition;
            node.ActionsList.AddRange(actions);
            canvas.nodes.Add(node);
            return canvas;
        }

        public static OutcomeActionMessage Message(params string[] lines)
        {
            OutcomeActionMessage message = ScriptableObject.CreateInstance<OutcomeActionMessage>();
            message.Messages = lines;
            return message;
        }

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

        public static Condition MakeCondition(params object[] fields)
        {
            return Kit.Set(new Condition(), fields);
        }

        public static Condition When(CounterData counter, int value)
        {
            return MakeCondition("_counterTests", new[] { new CounterTest(counter, ComparisonOp.Equals, value) });
        }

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
