/*
 * Serializable static data that maps conversation emotions to animation script names for two
 * heroes, each with its own list. It also maps NPC speakers' numbered talk slots to script names,
 * and each NPC entry can carry a scene override.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AdventureCore
{
	public class AnimationMappings : StaticDataObj
	{
		public List<HeroAnimationMapping> JoeyMapping;
		public List<HeroAnimationMapping> XefrosMapping;

        [Serializable]
		public class HeroAnimationMapping 
		{
			public ConversationHeroEmotions.Emotions Emotion;
			public string ScriptName;
		}

        public List<NPCAnimationMapping> NPCMappings = new List<NPCAnimationMapping>();
	}

	[System.Serializable]
	public class NPCAnimationMapping {

        public ConversationSpeaker.SpeakerIdTypes SpeakerId;

        [AdvancedInspector.DisplayAsParent]
		public List<NPCAnimData> AnimMappings = new List<NPCAnimData>();

		[System.Serializable]
		public class NPCAnimData {
			public TalkMappings TalkMapping;
			public string ScriptName;
            public string SceneOverride;
		}

		public enum TalkMappings {
			/// <summary>
			/// Talk_One through Talk_Nine take the values 0 to 8, so each value is its number minus
			/// one, and Talk_Idle sits apart at -5.
			/// </summary>
			Talk_Idle = -5, Talk_One = 0, Talk_Two = 1, Talk_Three = 2, Talk_Four = 3, Talk_Five = 4, Talk_Six = 5, Talk_Seven = 6, Talk_Eight = 7, Talk_Nine = 8
		}

	}
}
