/*
 * Serializable tables, grouped by Ep1LoadData, that pair a string key with a counter, item or
 * named-thing asset to load. Each array starts empty rather than null, so loops over it are safe
 * before anything is assigned.
 */
using System;
using AdventureCore;
using UnityEngine;

[Serializable]
public class Ep1LoadData
{
	[SerializeField]
	public CounterLoad[]			countersToLoad		= new CounterLoad[0];
	[SerializeField]
	public ItemLoad[]				itemsToLoad			= new ItemLoad[0];
	[SerializeField]
	public NamedThingLoad[]		namedThingsToLoad	= new NamedThingLoad[0];
}

[Serializable]
public class CounterLoad
{
	public string	counterGUI;
	public CounterData	counterToChange;
}

[Serializable]
public class ItemLoad
{
	public string	counterGUI;
	public ItemData	inventory;
}

[Serializable]
public class NamedThingLoad
{
	public string   NameThingGUI;
	public NamedThing namedThing;
}
