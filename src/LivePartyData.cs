/*
 * Runtime party state made of a leader and follower heroes, built from static party definitions
 * and converted to and from the CrystalPartyData save form. Initialize builds fresh state from one
 * StaticPartyData. Melt rebuilds the party from saved data by looking up each saved hero's static
 * definition, and Freeze writes the current heroes back. Unlocked reads only the leader but writes
 * to every member.
 */
using System;
using AdventureCore;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class LivePartyData
{
	public LiveHeroData	PartyLeader	= new LiveHeroData();
	public LiveHeroData[]	Followers;

	public bool Unlocked
	{
		get{ return PartyLeader.Unlocked; }
		// Needs Followers to be non-null, so Initialize or Melt must have run first.
		set
		{
			PartyLeader.Unlocked = value;
			for(int i = 0; i < Followers.Length; ++i)
			{
				Followers[i].Unlocked = value;
			}
		}
	}
	public void Initialize(StaticPartyData _data, StaticDataCatalog _counterData)
	{		
		PartyLeader.Initialize(_data.Leader);
		// Each hero gets its own counter manager, initialised with Hero scope.
		PartyLeader.CounterManager.Initialize(_counterData, DataScope.Hero);
		
		Followers = new LiveHeroData[_data.PartyMembers.Length];
		for(int i = 0; i < Followers.Length; ++i)
		{
			Followers[i] = new LiveHeroData();
			Followers[i].Initialize(_data.PartyMembers[i]);
			Followers[i].CounterManager.Initialize(_counterData, DataScope.Hero);
		}
	}

	public void Melt(CrystalPartyData _partyData, Dictionary<string, CounterData> _counterCatalog, Dictionary<string, ItemData> _itemCatalog, Dictionary<string, AbilityData> _abilityCatalog, StaticPartyData[] _staticData)
	{
		// Searches the leaders and members of every party definition for the saved leader's hero.
		// Each match re-initialises it, so when a hero appears twice the last match wins; with no
		// match, any earlier static data stays.
		for(int i = 0; i < _staticData.Length; ++i)
		{
			if(_partyData.Leader.HeroId == _staticData[i].Leader.Hero)
			{
				PartyLeader.Initialize(_staticData[i].Leader);
			}

			for(int j = 0; j < _staticData[i].PartyMembers.Length; ++j)
			{
				if(_partyData.Leader.HeroId == _staticData[i].PartyMembers[j].Hero)
				{
					PartyLeader.Initialize(_staticData[i].PartyMembers[j]);
				}
			}
		}
		
		// Runs after the static initialisation, so saved values override the static defaults.
		PartyLeader.MeltHero(_partyData.Leader, _counterCatalog, _itemCatalog, _abilityCatalog);

		// The follower count comes from the save, not from the static data.
		Followers = new LiveHeroData[_partyData.Followers.Length];
		for(int i = 0; i < Followers.Length; ++i)
		{
			Followers[i] = new LiveHeroData();

			for(int j = 0; j < _staticData.Length; ++j)
			{
				if(_partyData.Followers[i].HeroId == _staticData[j].Leader.Hero)
				{
					Followers[i].Initialize(_staticData[j].Leader);
				}

				for(int k = 0; k < _staticData[j].PartyMembers.Length; ++k)
				{
					if(_partyData.Followers[i].HeroId == _staticData[j].PartyMembers[k].Hero)
					{
						Followers[i].Initialize(_staticData[j].PartyMembers[k]);
					}
				}
			}

			Followers[i].MeltHero(_partyData.Followers[i], _counterCatalog, _itemCatalog, _abilityCatalog);
		}
	}
	
	public void Freeze(CrystalPartyData _crystalData)
	{
		PartyLeader.FreezeHero(_crystalData.Leader);

		// Replaces the followers array in the save, while the leader is written into the existing
		// _crystalData.Leader object.
		_crystalData.Followers = new CrystalHeroData[Followers.Length];
    	for(int i = 0; i < Followers.Length; ++i)
    	{
    		_crystalData.Followers[i] = new CrystalHeroData();
    		Followers[i].FreezeHero(_crystalData.Followers[i]);
    	}	
	}
	
	public void ClearData()
	{
		PartyLeader.ClearData();
		
		for(int i = 0; i < Followers.Length; ++i)
		{
			// Null entries are replaced before clearing, but the Followers array itself must
			// already exist.
			if(Followers[i] == null)
			{
				Followers[i] = new LiveHeroData();
			}
			Followers[i].ClearData();
		}
	}
}
