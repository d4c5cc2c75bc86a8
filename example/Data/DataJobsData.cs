// Static data of the game-data jobs (B1-B6): counters, items, abilities, a device, the lusus naming, and the global counter outcomes.
using AdventureCore;
using UnityEngine;

namespace AdventureHost
{
    /// <summary>
    /// GlobalOutcomes and LususDialog stay null until Build runs. The other counters, items and
    /// abilities Build creates are reached only through GameData.
    /// </summary>
    public static class DataJobsData
    {
        public static CounterChangeOutcome[] GlobalOutcomes;
        public static InputDialogAction LususDialog;

        public static void Build()
        {
            CounterData lamp = GameData.Counter("Lamp Power", 0, 3, 1);
            GameData.Counter("Dial", 0, 3, 0, DataScope.World, true);
            GameData.Counter("Courage", 0, 2, 0, DataScope.Hero);
            GameData.Counter("Switch A", 0, 1, 0, DataScope.World, true);
            GameData.Counter("Switch B", 0, 1, 0, DataScope.World, true);
            GameData.Counter("Switch Bits", 0, 3);
            GameData.Counter("Torch Lit", 0, 1, 0, DataScope.World, true);
            GameData.Counter("Telekinesis Charged", 0, 1, 0, DataScope.World, true);
            GameData.Counter("Cat Awake", 0, 1, 0, DataScope.World, true);
            // Six tally counters, three of them the names Tally uses in GlobalOutcomes. They are
            // made here with 0, 99 before Tally looks them up by name alone.
            foreach (string tally in new[] { "Lamp Blazes", "Lamp Hums", "Lamp Brightened By Torch", "Dial Clicks", "Dial Home", "Dial Chimes" })
            {
                GameData.Counter(tally, 0, 99);
            }
            ItemData torch = GameData.Item("Torch");
            GameData.Item("Rope");
            GameData.Ability("Telekinesis");
            // The icon GameObject is made between BeginAssets and EndAssets, the same bracket
            // OutcomeData uses for its radio icon, and is then stored in the Chirpbox ability's
            // _iconPrefab field.
            Engine.BeginAssets();
            GameObject chirpboxIcon = Kit.Image("Chirpbox Icon", null).gameObject;
            Engine.EndAssets();
            Kit.Set(GameData.Ability("Chirpbox"), "_iconPrefab", chirpboxIcon);
            LususDialog = new InputDialogAction
            {
                _replacementText = GameData.Named("Lusus"), _title = "Name your lusus", _defaultText = "Type a name...", _defaultName = "",
                _namedCounter = GameData.Counter("Lusus Named", 0, 9)
            };

            // The torch is the one entry in _requiresOneOfTheseItems, so this condition asks for
            // the torch.
            Condition holdingTorch = Kit.Set(Kit.Condition(), "_requiresOneOfTheseItems", new[] { torch });
            // All three watch Lamp Power. The first fires on EqualsMax, the second on AtValue with
            // 2, and the third on Incremented, guarded by the torch condition instead of an empty
            // one.
            GlobalOutcomes = new[]
            {
                Tally(lamp, CounterChangedType.EqualsMax, 0, Kit.Condition(), "Lamp Blazes"),
                Tally(lamp, CounterChangedType.AtValue, 2, Kit.Condition(), "Lamp Hums"),
                Tally(lamp, CounterChangedType.Incremented, 0, holdingTorch, "Lamp Brightened By Torch")
            };
        }

        // An outcome on a counter change that adds one to a tally counter.
        public static CounterChangeOutcome Tally(CounterData counter, CounterChangedType type, int value, Condition condition, string tally)
        {
            // Each call builds a new CounterChangeOutcome whose outcome is its own one-node canvas
            // from OutcomeData.CounterOutcome, incrementing the named tally.
            return new CounterChangeOutcome
            {
                Counter = counter, ChangeType = type, Value = value, Condition = condition,
                Outcome = OutcomeData.CounterOutcome(GameData.Counter(tally), CounterChangeType.Increment, 0)
            };
        }
    }
}
