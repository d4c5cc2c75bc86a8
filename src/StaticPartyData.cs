/*
 * A serializable party definition with one leader and the other members, which LivePartyData reads
 * when building or restoring a party.
 */
using System;
using AdventureCore;
using UnityEngine;

[Serializable]
public class StaticPartyData
{
	public StaticHeroData		Leader;
	public StaticHeroData[]	PartyMembers;
}
