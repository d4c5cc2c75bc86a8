/*
 * Stores a list of message strings for each hero in a serialized array of sixteen wrappers,
 * indexed by the HeroNum value cast to int. Every public method calls ValidateList first, so the
 * array is created on first use. A HeroNum value outside 0 to 15 throws IndexOutOfRangeException.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AdventureCore
{
	[Serializable]
	public class InteractionMessageData : ScriptableObject
	{

		[SerializeField, HideInInspector] InteractionListWrapper[] textList;

		const int		MAX_ARRAY_SIZE	= 16;

		public InteractionListWrapper GetMessages(HeroNum hero)
		{
			ValidateList();
			return textList[(int)hero];
		}


		public void Add(HeroNum hero, string text)
		{
			ValidateList();
			textList[(int)hero].messages.Add(text);
		}

		public void PrepareList(HeroNum hero)
		{
			ValidateList();
			textList[(int)hero].messages.Clear();
		}

		public string[] GetText(HeroNum hero)
		{
			ValidateList();
			return textList[(int)hero].messages.ToArray();		
		}

		private void ValidateList()
		{
			// Rebuilds only when the array is missing or empty, so an existing array of another
			// length is kept.
			if (textList == null || textList.Length == 0)
			{
				textList = new InteractionListWrapper[MAX_ARRAY_SIZE];
				for (int i = 0; i < textList.Length; i++)
				{
					textList[i] = new InteractionListWrapper();
				}			
			}
		}
			
	}


	[Serializable]
	public class InteractionListWrapper
	{
		public List<string> messages;

		
		public InteractionListWrapper()
		{
			messages = new List<string>();
		}


	}
}
