/*
 * Serializable record pairing a counter and integer value with display text.
 */
using UnityEngine;

namespace AdventureCore
{
	[System.Serializable]
	public class CounterTextParam
	{
		public CounterData Counter;
		public int value;
		public string DisplayText;
	}
}
