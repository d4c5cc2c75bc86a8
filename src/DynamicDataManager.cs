/*
 * Keeps the game's live, changeable state: the hero parties and which one is in play, world-scoped
 * counters, and named text replacements. Initialize builds this state from the static catalogs and
 * selects a starting party. FreezeGameState copies it into a CrystalGameState for saving, and
 * MeltData rebuilds it from one, then fades out and loads the leader's saved scene. The remaining
 * methods route counter, item and ability changes to the world counters or to the current party's
 * leader and followers. They also move heroes between parties and substitute named-thing values
 * into text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AdventureCore
{
    public class DynamicDataManager : MonoBehaviour
    {
        /// <summary>
        /// Volatile data store
        /// Only persists between scenes
        /// </summary>
        [NonSerialized] public List<LiveNamedThing> NamedThings = new List<LiveNamedThing>();
        /// <summary>
        /// One entry per party; Initialize sizes it to the static hero data, and AddFollower and
        /// RemoveFollower shrink or grow it as heroes join or leave parties.
        /// </summary>
        public LivePartyData[] Parties = new LivePartyData[0];
        /// <summary>
        /// The party that counter, item and ability calls act on; it must point at an element of
        /// Parties, because FreezeGameState saves it by its index there.
        /// </summary>
        public LivePartyData CurrentParty { get; set; }
        CounterManager _counterManager = new CounterManager();
        public CounterManager CounterManager { get { return _counterManager; } }


        #region Core Methods
        /// <summary>
        /// Order matters here: the old parties are cleared before the array is replaced, world
        /// counters are set up before the parties, and CurrentParty is picked only after every
        /// party exists.
        /// </summary>
        public void Initialize(StaticDataCatalog _data)
        {
            //Clear Counters
            foreach (LivePartyData Party in Parties)
            {
                Party.ClearData();
            }

            _counterManager.Initialize(_data, DataScope.World);

            //Add Named Things
            NamedThings.Clear();
            // Each live entry starts from the catalog's initial replacement value, so any earlier
            // renames are lost.
            for (int i = 0; i < _data.NamedThings.Count; i++)
            {
                NamedThings.Add(new LiveNamedThing(_data.NamedThings[i], _data.NamedThings[i].ReplaceWithInitial));
            }

            // One party per hero data entry, in the same order, so a hero's index in HeroData is
            // also its starting party's index.
            Parties = new LivePartyData[GameManager.instance._staticDataManager.HeroData.Length];
            for (int i = 0; i < Parties.Length; i++)
            {
                if (Parties[i] == null)
                {
                    Parties[i] = new LivePartyData();
                }

                Parties[i].Initialize(GameManager.instance._staticDataManager.HeroData[i], _data);
            }

            int heroNumber = 0;
            // The debug hero text must parse as an integer; a negative value leaves the game
            // starting on party 0.
            if (SceneManager.instance && SceneManager.instance.debugHero != "")
            {
                int debugHeroParse = int.Parse(SceneManager.instance.debugHero);
                if (debugHeroParse >= 0)
                {
                    heroNumber = debugHeroParse;
                }
            }

            CurrentParty = Parties[heroNumber];

            // NPC starting states are loaded after the parties exist, so the NPC manager can see
            // the live party data.
            foreach (NPCStateData state in GameManager.instance._staticDataManager.NPCStartingStates.StartingStates)
            {
                GameManager.instance.NPCManager.LoadNPCData(state);
            }
        }

        /// <summary>
        /// A new game always begins with the first party unlocked and in play, whatever Initialize
        /// picked.
        /// </summary>
        public void InitializeNewGame()
        {
            Parties[0].Unlocked = true;
            CurrentParty = Parties[0];
        }

        #region Saving
        /// <summary>
        /// Hero positions are captured first so the saved party data holds where everyone stands
        /// now, not where they stood at the last capture.
        /// </summary>
        public void FreezeGameState(ref CrystalGameState _gameState)
        {
            ApplyHeroSceneData();

            _counterManager.FreezeCounters(_gameState.Counters);

            _gameState.Parties.Clear();
            for (int i = 0; i < Parties.Length; i++)
            {
                // A fresh CrystalPartyData is added before Freeze is called, so saved index i
                // always matches Parties[i]; the current party is stored as that index.
                _gameState.Parties.Add(new CrystalPartyData());
                Parties[i].Freeze(_gameState.Parties[i]);
                if (Parties[i] == CurrentParty) { _gameState.CurrentParty = i; }
            }

            //Named Things
            _gameState.NamedThings.Clear();
            for (int i = 0; i < NamedThings.Count; i++)
            {
                _gameState.NamedThings.Add(new CrystalNamedThing(NamedThings[i]));
            }

            GameManager.instance.NPCManager.FreezeNPCState(ref _gameState);
        }

        /// <summary>
        /// Parties are rebuilt from scratch to match the saved count, so parties merged or split by
        /// AddFollower or RemoveFollower come back in their saved shape.
        /// </summary>
        public void MeltData(StaticDataManager _staticDataManager, ref CrystalGameState _gameState)
        {
            //Parties
            Parties = new LivePartyData[_gameState.Parties.Count];
            for (int i = 0; i < Parties.Length; i++)
            {
                Parties[i] = new LivePartyData();
            }

            for (int i = 0; i < _gameState.Parties.Count; i++)
            {
                Parties[i].Melt(_gameState.Parties[i], _staticDataManager._counterCatalog, _staticDataManager._itemCatalog, _staticDataManager._abilityCatalog, GameManager.instance._staticDataManager.HeroData);
            }
            // The saved index refers to the order written by FreezeGameState, so it resolves to
            // the same party that was current at save time.
            CurrentParty = Parties[_gameState.CurrentParty];

            //Counters
            CounterManager.MeltCounters(_gameState.Counters, _staticDataManager._counterCatalog);

            //Named Things
            for (int i = 0; i < _gameState.NamedThings.Count; i++)
            {
                // Only saved named things whose GUID is in the catalog and already in the live
                // list get their value restored; all others keep their current value. Nothing is
                // added here, so an empty NamedThings list restores none.
                if (_gameState.NamedThings[i].GUID != null && _staticDataManager._NamedThingCatalog.ContainsKey(_gameState.NamedThings[i].GUID))
                {
                    for (int j = 0; j < NamedThings.Count; j++)
                    {
                        if (NamedThings[j].GUID == _gameState.NamedThings[i].GUID)
                        {
                            NamedThings[j].ReplaceWith = _gameState.NamedThings[i].ReplaceWith;
                            break;
                        }
                    }
                }
            }

            //Restore NPCs
            GameManager.instance.NPCManager.MeltNPCState(_gameState, _staticDataManager);

            // The scene change runs in the fade callback, so it starts only after the fade-out
            // finishes, using the leader's scene restored just above.
            SceneWrangler.instance.Fade(FadeType.FadeOut,
                () =>
                {
                    //Start at saved scene
                    GameManager.instance.ChangeScene(CurrentParty.PartyLeader.Scene, true);
                });
        }
        #endregion //Saving

        /// <summary>
        /// World-scoped counters go to this manager's shared counters; any other scope goes to the
        /// current party leader's own counters, so switching hero changes which values those
        /// counters read.
        /// </summary>
        public void IncrementCounter(CounterData counter)
        {
            if (counter == null) { Debug.LogError("Counter is null"); }
            if (counter.DataScope == DataScope.World)
            {
                CounterManager.IncrementCounter(counter);
            }
            else
            {
                CurrentParty.PartyLeader.CounterManager.IncrementCounter(counter);
            }
        }

        public void DecrementCounter(CounterData counter)
        {
            if (counter == null) { Debug.LogError("Counter is null"); }
            if (counter.DataScope == DataScope.World)
            {
                CounterManager.DecrementCounter(counter);
            }
            else
            {
                CurrentParty.PartyLeader.CounterManager.DecrementCounter(counter);
            }
        }
        public void SetCounter(CounterData counter, int value)
        {
            if (counter == null) { Debug.LogError("Counter is null"); }
            if (counter.DataScope == DataScope.World)
            {
                CounterManager.SetCounterValue(counter, value);
            }
            else
            {
                CurrentParty.PartyLeader.CounterManager.SetCounterValue(counter, value);
            }
        }

        /// <summary>
        /// Unlike the other counter methods, a null counter here returns quietly without logging.
        /// </summary>
        public void ResetCounter(CounterData counter)
        {
            if (counter == null)
            { return; }
            if (counter.DataScope == DataScope.World)
            {
                CounterManager.ResetCounter(counter);
            }
            else
            {
                CurrentParty.PartyLeader.CounterManager.ResetCounter(counter);
            }
        }

        public void AddAbilities(AbilityData[] abilities)
        {
            CurrentParty.PartyLeader.AddAbilities(abilities);
        }

        /// <summary>
        /// Removal reaches the leader and every other member of the current party, while
        /// AddAbilities gives abilities only to the leader.
        /// </summary>
        public void RemoveAbilities(AbilityData[] abilities)
        {
            CurrentParty.PartyLeader.RemoveAbilities(abilities);

            for (int i = 0; i < CurrentParty.Followers.Length; i++)
            {
                if (CurrentParty.Followers[i] != CurrentParty.PartyLeader)
                {
                    CurrentParty.Followers[i].RemoveAbilities(abilities);
                }
            }
        }

        public void AddDevices(AbilityData[] _devices)
        {
            CurrentParty.PartyLeader.AddDevices(_devices);
        }

        public void RemoveDevices(AbilityData[] _devices)
        {
            CurrentParty.PartyLeader.RemoveDevices(_devices);
        }

        /// <summary>
        /// Searches every party, leaders and followers, for the hero; the loop keeps going after a
        /// match, so the last match found wins. If no hero matches, nothing is added.
        /// </summary>
        public void AddItems(ItemData[] _items, HeroNum _heroNum)
        {
            LiveHeroData heroData = null;
            for (int p = 0; p < Parties.Length; p++)
            {
                if (Parties[p].PartyLeader.Hero == _heroNum)
                {
                    heroData = Parties[p].PartyLeader;
                }
                else
                {
                    for (int i = 0; i < Parties[p].Followers.Length; i++)
                    {
                        if (Parties[p].Followers[i].Hero == _heroNum)
                        {
                            heroData = Parties[p].Followers[i];
                        }
                    }
                }
            }

            if (heroData != null)
            {
                heroData.AddItems(_items);
            }
        }

        public void AddItems(ItemData[] _items)
        {
            CurrentParty.PartyLeader.AddItems(_items);
        }

        /// <summary>
        /// As with abilities, removal covers the whole current party, but the AddItems overload
        /// without a hero adds only to the leader.
        /// </summary>
        public void RemoveItems(ItemData[] _items)
        {
            CurrentParty.PartyLeader.RemoveItems(_items);

            for (int i = 0; i < CurrentParty.Followers.Length; i++)
            {
                if (CurrentParty.Followers[i] != CurrentParty.PartyLeader)
                {
                    CurrentParty.Followers[i].RemoveItems(_items);
                }
            }
        }

        /// <summary>
        /// Passes if the leader, or with checkLeaderOnly false any single follower, has the items
        /// on their own; holdings are not pooled across members.
        /// </summary>
        public bool HasItems(ItemData[] items, bool checkLeaderOnly)
        {
            bool hasItem = CurrentParty.PartyLeader.HasItems(items);
            if (checkLeaderOnly || hasItem)
            {
                return hasItem;
            }

            foreach (LiveHeroData follower in CurrentParty.Followers)
            {
                if (follower.HasItems(items))
                    return true;
            }
            return false;
        }

        public bool HasOneOfItems(ItemData[] items, bool checkLeaderOnly)
        {
            bool hasItem = CurrentParty.PartyLeader.HasOneOfItems(items);
            if (checkLeaderOnly || hasItem)
            {
                return hasItem;
            }

            foreach (LiveHeroData follower in CurrentParty.Followers)
            {
                if (follower.HasOneOfItems(items))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only if the leader lacks the items and, unless checkLeaderOnly is set,
        /// every follower lacks them too. For example, if the leader lacks them but one follower
        /// has them, the loop returns false.
        /// </summary>
        public bool DoesNotHaveItems(ItemData[] items, bool checkLeaderOnly)
        {
            bool doesNotHaveItems = CurrentParty.PartyLeader.DoesNotHaveItems(items);
            if (checkLeaderOnly || !doesNotHaveItems)
            {
                return doesNotHaveItems;
            }

            foreach (LiveHeroData follower in CurrentParty.Followers)
            {
                if (!follower.DoesNotHaveItems(items))
                    return false;
            }

            return true;
        }

        public bool HasAbilities(AbilityData[] abilities, bool checkLeaderOnly)
        {
            bool hasAbility = CurrentParty.PartyLeader.HasAbilities(abilities);
            if (checkLeaderOnly || hasAbility)
            {
                return hasAbility;
            }

            foreach (LiveHeroData follower in CurrentParty.Followers)
            {
                if (follower.HasAbilities(abilities))
                    return true;
            }
            return false;
        }

        public bool DoesNotHaveAbilities(AbilityData[] abilities, bool checkLeaderOnly)
        {
            bool doesNotHaveAbilities = CurrentParty.PartyLeader.DoesNotHaveAbilities(abilities);
            if (checkLeaderOnly || !doesNotHaveAbilities)
            {
                return doesNotHaveAbilities;
            }

            foreach (LiveHeroData follower in CurrentParty.Followers)
            {
                if (!follower.DoesNotHaveAbilities(abilities))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true only when the call changes the hero from locked to unlocked; DisableHero
        /// below does the reverse.
        /// </summary>
        public bool UnlockHero(int index)
        {
            if (GetHero(index).Unlocked == false)
            {
                GetHero(index).Unlocked = true;
                return true;
            }
            return false;
        }

        public bool DisableHero(int index)
        {
            if (GetHero(index).Unlocked == true)
            {
                GetHero(index).Unlocked = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Copies where heroes stand in the scene into the live party data. It returns early if
        /// there is no leader, no SceneManager, or no current hero object. The scene name is kept
        /// unless saving is blocked, but positions are still copied.
        /// </summary>
        public void ApplyHeroSceneData()
        {
            if (CurrentParty.PartyLeader == null)
            {
                return;
            }

            if (SceneManager.instance == null)
            {
                return;
            }

            if(!SceneManager.instance.BlockSaving)
                CurrentParty.PartyLeader.Scene = SceneWrangler.instance.ActiveScene;

            if (SceneManager.instance.CurrentHero == null)
            {
                return;
            }

            CurrentParty.PartyLeader.Position = SceneManager.instance.CurrentHero.transform.position;
            CurrentParty.PartyLeader.faceDirection = SceneManager.instance.CurrentHero.GetFacing();

            // Scene party members are matched to Followers by index, so the scene's member order
            // must match the live Followers order.
            for (int i = 0; i < SceneManager.instance.CurrentParty.PartyMembers.Length; i++)
            {
                CurrentParty.Followers[i].Scene = CurrentParty.PartyLeader.Scene;
                CurrentParty.Followers[i].Position = SceneManager.instance.CurrentParty.PartyMembers[i].transform.position;
                CurrentParty.Followers[i].faceDirection = SceneManager.instance.CurrentParty.PartyMembers[i].GetFacing();
            }

            // Non-current parties are updated only if their leader's hero appears among the
            // scene's other parties; parties not in this scene keep their last saved scene and
            // position.
            for (int p = 0; p < Parties.Length; p++)
            {
                if (Parties[p] != CurrentParty)
                {
                    for (int i = 0; i < SceneManager.instance.OtherParties.Count; i++)
                    {
                        if (Parties[p].PartyLeader.Hero == SceneManager.instance.OtherParties[i].Leader.hero)
                        {
                            Parties[p].PartyLeader.Scene = SceneWrangler.instance.ActiveScene;
                            Parties[p].PartyLeader.Position = SceneManager.instance.OtherParties[i].Leader.transform.position;
                            Parties[p].PartyLeader.faceDirection = SceneManager.instance.OtherParties[i].Leader.GetFacing();

                            for (int j = 0; j < SceneManager.instance.OtherParties[i].PartyMembers.Length; j++)
                            {
                                Parties[p].Followers[j].Scene = Parties[p].PartyLeader.Scene;
                                Parties[p].Followers[j].Position = SceneManager.instance.OtherParties[i].PartyMembers[j].transform.position;
                                Parties[p].Followers[j].faceDirection = SceneManager.instance.OtherParties[i].PartyMembers[j].GetFacing();

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The index is cast straight to HeroNum, so it must be that enum's numeric value. Returns
        /// null if no party holds that hero as leader or follower.
        /// </summary>
        public LiveHeroData GetHero(int index)
        {
            HeroNum hero = (HeroNum)index;
            for (int p = 0; p < Parties.Length; p++)
            {
                if (Parties[p].PartyLeader.Hero == hero)
                {
                    return Parties[p].PartyLeader;
                }
                else
                {
                    for (int i = 0; i < Parties[p].Followers.Length; i++)
                    {
                        if (Parties[p].Followers[i].Hero == hero)
                        {
                            return Parties[p].Followers[i];
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// If the hero is a follower, it swaps places with its party's leader. For example, leader
        /// A with followers [B, C]: switching to C gives leader C with followers [B, A]. An index
        /// matching no hero leaves CurrentParty unchanged.
        /// </summary>
        public void SwitchHero(int index)
        {
            for (int p = 0; p < Parties.Length; p++)
            {
                if ((int)Parties[p].PartyLeader.Hero == index)
                {
                    CurrentParty = Parties[p];
                    return;
                }
                else
                {
                    for (int i = 0; i < Parties[p].Followers.Length; i++)
                    {
                        if ((int)Parties[p].Followers[i].Hero == index)
                        {
                            LiveHeroData temp = Parties[p].Followers[i];
                            Parties[p].Followers[i] = Parties[p].PartyLeader;
                            Parties[p].PartyLeader = temp;
                            CurrentParty = Parties[p];
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The hero to add must lead a party of its own with no followers. That party is removed
        /// from Parties, and its leader is appended to the current party's followers.
        /// </summary>
        public void AddFollower(HeroNum followerToAdd)
        {
            LiveHeroData foundFollower = null;

            //Find party lead by followerToAdd enum
            LiveHeroData followerLeader = null;
            for (int p = 0; p < Parties.Length; p++)
            {
                if (Parties[p].PartyLeader.Hero == followerToAdd)
                {
                    followerLeader = Parties[p].PartyLeader;
                    foundFollower = followerLeader;

                    if (Parties[p].Followers.Length != 0)
                    {
                        Debug.LogError("Can't add follower unless they lead a non-empty party!");
                        return;
                    }

                    // The party is removed from the array before any check that a current party
                    // exists, so from here the hero is reachable only through CurrentParty's
                    // followers.
                    List<LivePartyData> newParties = new List<LivePartyData>(Parties);
                    newParties.Remove(Parties[p]);
                    Parties = newParties.ToArray();
                    break;
                }
            }

            if (foundFollower == null)
            {
                Debug.LogError("Failed to find follower to add!");
                return;
            }

            List<LiveHeroData> followers = new List<LiveHeroData>(CurrentParty.Followers);
            followers.Add(foundFollower);
            foundFollower.Unlocked = true; //Make sure they're unlocked

            CurrentParty.Followers = followers.ToArray();
        }

        /// <summary>
        /// The leader check runs for each party before searching its followers, so the call stops
        /// with an error as soon as the hero is found leading a party. The break leaves only the
        /// follower search, and later parties are still checked.
        /// </summary>
        public void RemoveFollower(HeroNum followerToRemove)
        {
            LiveHeroData foundFollower = null;

            for (int p = 0; p < Parties.Length; p++)
            {
                if (Parties[p].PartyLeader.Hero == followerToRemove)
                {
                    Debug.LogError("Can't remove party leader!");
                    return;
                }

                for (int i = 0; i < Parties[p].Followers.Length; i++)
                {
                    if (Parties[p].Followers[i].Hero == followerToRemove)
                    {
                        foundFollower = Parties[p].Followers[i];
                        List<LiveHeroData> newFollowers = new List<LiveHeroData>(Parties[p].Followers);
                        newFollowers.Remove(foundFollower);
                        Parties[p].Followers = newFollowers.ToArray();
                        break;
                    }
                }
            }

            if (foundFollower == null)
            {
                return;
            }

            //Add back to a new party to be reachable
            List<LivePartyData> newParties = new List<LivePartyData>(Parties);
            LivePartyData party = new LivePartyData();
            newParties.Add(party);
            Parties = newParties.ToArray();
            party.Followers = new LiveHeroData[0];
            party.PartyLeader = foundFollower;
            party.Unlocked = false;
        }
        #endregion //Core Methods

        #region Named Things
        /// <summary>
        /// Matches by GUID and stops at the first match; an unknown GUID changes nothing and logs
        /// the entry's replacement string.
        /// </summary>
        public void ChangeNamedThingValue(NamedThing _item, string _newValue)
        {
            for (int i = 0; i < NamedThings.Count; i++)
            {
                if (NamedThings[i].GUID == _item.Guid)
                {
                    NamedThings[i].ReplaceWith = _newValue;
                    return;
                }
            }
            Debug.LogError("Named Thing " + _item.ReplacementString + " Not Found.");
        }

        /// <summary>
        /// Replacements run in list order on the text already replaced so far. So if an earlier
        /// entry's value contains a later entry's replacement string, that inserted text is
        /// replaced too.
        /// </summary>
        public string ParseText(string _message)
        {
            for (int i = 0; i < NamedThings.Count; i++)
            {
                _message = _message.Replace(NamedThings[i].ReplacementString, NamedThings[i].ReplaceWith);
            }
            return _message;
        }
        #endregion
    }
}
