// The game's static data assets (catalog, heroes, NPC starting states, Episode 1 import), built in code as the project's asset files would be.
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using AdventureCore;
using AdventureCore.Editor;
using UnityEngine;

namespace AdventureHost
{
    /// <summary>
    /// Holds the shared static data and the find-or-register helpers that the other data builders
    /// call. Every helper reads Catalog, so none of them may run before Build has assigned it.
    /// </summary>
    public static class GameData
    {
        public static StaticDataCatalog Catalog;
        public static StaticPartyData[] Heroes;
        public static NPCStartingStates NPCStartingStates;
        public static LevelToBackgrounds SceneBackgrounds;
        public static Ep1LoadData Ep1Import;
        public static TextAsset DefaultAct1SaveData;

        /// <summary>
        /// The order of steps matters. Catalog is created before any helper call. SceneBackgrounds
        /// is assigned before SaveData.Build, which writes its levelBackgrounds. The counters,
        /// items and Lusus registered at the top are the same objects that Heroes and Ep1Import
        /// later get back by name.
        /// </summary>
        public static void Build()
        {
            Catalog = Kit.Asset<StaticDataCatalog>("Static Data Catalog");
            // These use the defaults: range 0..1, start 0, world scope, no wrap. "Ep1 Chahut
            // Beaten" is the one counter here given a range of 0..3.
            Counter("Stop Music");
            Counter("Mute Music");
            Counter("Loaded Default Act 1 Save");
            Counter("Ep1 Finished");
            Counter("Ep1 Chahut Beaten", 0, 3);
            Item("Flashlight");
            Item("Ep1 Keepsake");
            Ability("Psiioniics");
            Named("Lusus", "{lusus}", "lusus");
            CameraData.Build();
            AnimatorData.Build();
            DataJobsData.Build();
            MinigameData.Build();
            OutcomeData.Build();
            AudioData.Build();
            InteractionData.Build();
            SceneFlowData.Build();
            ConversationData.Build();
            TrialData.Build();

            // Item("Flashlight") here finds the item registered above rather than making a second
            // one. Only Joey starts with any equipment.
            Heroes = new[]
            {
                Party(HeroNum.Joey, HeroRace.Human, Scenes.FirstScene, Item("Flashlight")),
                Party(HeroNum.Jude, HeroRace.Human, "Jude Start"),
                Party(HeroNum.Xefros, HeroRace.Troll, Scenes.XefrosStart)
            };
            NPCStartingStates = Kit.Asset<NPCStartingStates>("NPC Starting States");
            CharacterData.Build();
            NPCStartingStates.StartingStates.Add(OutcomeData.PorterStart);
            SceneBackgrounds = Kit.Asset<LevelToBackgrounds>("Level To Backgrounds", "defaultSprite", Kit.Sprite("Default Save Preview"));
            SaveData.Build();

            // Each entry pairs an Episode 1 GUID with the asset it fills on import. The GUIDs come
            // from Ep1Guid, the same as in the text Ep1Save writes, so the default save below
            // lines up with these entries. Counter("Ep1 Finished") and the other lookups return
            // the assets created at the top of Build.
            Ep1Import = new Ep1LoadData
            {
                countersToLoad = new[]
                {
                    new CounterLoad { counterGUI = Ep1Guid("Finished"), counterToChange = Counter("Ep1 Finished") },
                    new CounterLoad { counterGUI = Ep1Guid("Chahut Beaten"), counterToChange = Counter("Ep1 Chahut Beaten") }
                },
                itemsToLoad = new[] { new ItemLoad { counterGUI = Ep1Guid("Keepsake"), inventory = Item("Ep1 Keepsake") } },
                namedThingsToLoad = new[] { new NamedThingLoad { NameThingGUI = Ep1Guid("Lusus"), namedThing = Named("Lusus") } }
            };
            // Traced through Ep1Save, this gives a save whose Finished counter is 1, whose Chahut
            // Beaten counter is 2, and whose Lusus is named "Bec Noir".
            DefaultAct1SaveData = new TextAsset(Ep1Save(1, 2, "Bec Noir"));
            DefaultAct1SaveData.name = "Default Act 1 Save";
        }

        // The text of a finished Episode 1 save (its own JSON layout): two counters, the keepsake in the first hero's inventory, the lusus name.
        public static string Ep1Save(int finished, int chahutBeaten, string lususName)
        {
            // The braces are doubled because this is a string.Format template. {0} takes the
            // inventory entries and {1} takes the hero id, while the scene and position stay
            // fixed.
            string hero = "{{\"Leader\":{{\"Counters\":[],\"Inventory\":[{0}],\"Abilities\":[],\"Devices\":[],\"HeroId\":{1},\"Unlocked\":true,\"Scene\":\"218.5 XEF Backyard 2\",\"Position\":{{\"x\":0.0,\"y\":0.0,\"z\":0.0}},\"Facing\":1}},\"Followers\":[]}}";
            string keepsake = "{\"Guid\":\"" + Ep1Guid("Keepsake") + "\",\"Quantity\":1}";
            // Three parties are formatted with ids 0, 1 and 2. Only party 0 gets the keepsake; the
            // other two have an empty inventory. The counter values and the lusus name are spliced
            // into the text exactly as given.
            return "{\"Counters\":[{\"Guid\":\"" + Ep1Guid("Finished") + "\",\"Value\":" + finished + "},{\"Guid\":\"" + Ep1Guid("Chahut Beaten") + "\",\"Value\":" + chahutBeaten + "}],"
                + "\"CurrentParty\":0,\"Parties\":[" + string.Format(hero, keepsake, 0) + "," + string.Format(hero, "", 1) + "," + string.Format(hero, "", 2) + "],"
                + "\"NamedThings\":[{\"GUID\":\"" + Ep1Guid("Lusus") + "\",\"ReplacementString\":\"{lusus}\",\"ReplaceWith\":\"" + lususName + "\"}],\"NPCData\":[]}";
        }

        /// <summary>
        /// The "Episode 1/" prefix keeps these hash inputs apart from the "TypeName/name" inputs
        /// that Register hashes.
        /// </summary>
        public static string Ep1Guid(string name)
        {
            return Guid("Episode 1/" + name);
        }

        /// <summary>
        /// Hashes the UTF-8 bytes with MD5 and writes the 16 bytes as 32 lowercase hex digits. The
        /// same name always gives the same GUID from one build to the next.
        /// </summary>
        public static string Guid(string name)
        {
            return string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(name)).Select(b => b.ToString("x2")));
        }

        /// <summary>
        /// Find-or-create by asset name. When the name is found, every other argument is ignored,
        /// so the first call fixes the range. For example, Counter("Ep1 Chahut Beaten") in
        /// Ep1Import returns the 0..3 counter, not a 0..1 one.
        /// </summary>
        public static CounterData Counter(string name, int min = 0, int max = 1, int start = 0, DataScope scope = DataScope.World, bool wraps = false)
        {
            return Find(Catalog.Counters, name) ?? Register(Catalog.Counters, Kit.Asset<CounterData>(name, "_minValue", min, "_maxValue", max, "_startValue", start, "_dataScope", scope, "_wraps", wraps));
        }

        /// <summary>
        /// A new item uses its name both as its display name and as the name of its sprite.
        /// </summary>
        public static ItemData Item(string name)
        {
            return Find(Catalog.Items, name) ?? Register(Catalog.Items, Kit.Asset<ItemData>(name, "_displayName", name, "_icon", Kit.Sprite(name)));
        }

        public static AbilityData Ability(string name)
        {
            return Find(Catalog.Abilities, name) ?? Register(Catalog.Abilities, Kit.Asset<AbilityData>(name, "_displayName", name, "_icon", Kit.Sprite(name)));
        }

        /// <summary>
        /// The token and initial value apply only on the first call. A later Named("Lusus") returns
        /// the asset that was built with "{lusus}" and "lusus".
        /// </summary>
        public static NamedThing Named(string name, string token = null, string initial = null)
        {
            return Find(Catalog.NamedThings, name) ?? Register(Catalog.NamedThings, Kit.Asset<NamedThing>(name, "ReplacementString", token, "ReplaceWithInitial", initial));
        }

        /// <summary>
        /// Unlike Register, this hashes the bare hero name with no type prefix. The hero asset is
        /// not added to the catalog.
        /// </summary>
        private static StaticPartyData Party(HeroNum hero, HeroRace race, string startScene, params ItemData[] equipment)
        {
            StaticHeroData data = Kit.Asset<StaticHeroData>(hero.ToString(), "Hero", hero, "Race", race, "_startScene", startScene, "_prefab", Scenes.BuildHeroPrefab(hero.ToString()),
                "_startingEquipment", equipment);
            data.Guid = Guid(data.name);
            return new StaticPartyData { Leader = data };
        }

        /// <summary>
        /// Matches names by exact, case-sensitive equality and returns the first match, or null
        /// when there is none.
        /// </summary>
        private static T Find<T>(List<T> list, string name) where T : StaticDataObj
        {
            return list.FirstOrDefault(a => a.name == name);
        }

        /// <summary>
        /// The GUID hashes the runtime type name, a slash and the asset name. An ItemData named
        /// "Coin" hashes "ItemData/Coin", so assets of different types can share a name without
        /// sharing a GUID.
        /// </summary>
        private static T Register<T>(List<T> list, T asset) where T : StaticDataObj
        {
            asset.Guid = Guid(asset.GetType().Name + "/" + asset.name);
            list.Add(asset);
            return asset;
        }
    }
}
