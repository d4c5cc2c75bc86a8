/*
 * Chooses music per scene from an ordered list of entries, each pairing a condition with a loop
 * clip and an intro clip. GetMusic and GetIntro both return from the first entry whose condition
 * is satisfied, so earlier entries take priority; if none is satisfied, both return null.
 */
using AdvancedInspector;
using AdventureCore;
using System;
using UnityEngine;

namespace AdventureCore {
	[Serializable]
	public class SceneMusic {
		public string SceneName;
		public bool startEarly = true;
		public bool UsesScheduledMusic;
		public Music[] Music;

		public override string ToString() {
			return SceneName;
		}

		public AudioClip GetMusic() {
			for(int i=0; i<Music.Length; i++) {
				if(Music[i].Conditions.IsSatisfied == true) {
					return Music[i].Clip;
				}
			}
			return null;
		}

		public AudioClip GetIntro() {
			for(int i=0; i<Music.Length; i++) {
				if(Music[i].Conditions.IsSatisfied == true) {
					return Music[i].IntroClip;
				}
			}
			return null;
		}
	}

	[Serializable]
	public class Music {
		public Condition Conditions;
		public AudioClip Clip;
		public AudioClip IntroClip;
	}
}
