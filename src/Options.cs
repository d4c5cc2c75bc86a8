/*
 * Serializable settings: last save, autosave, sound, music and effects volumes (both 0.5 by
 * default), cursor speed, vsync, alternate title, windowed mode and screen size.
 */
using AdventureCore;
using System;
using UnityEngine;

namespace AdventureCore {
	[Serializable]
	public class Options {
		public string LastSave;
		
		public bool IsAutosave;

		public bool SoundOn = true;

		public float MusicVolume = 0.5f;

		public float EffectsVolume = 0.5f;

		public float CursorMoveSpeed = 10f;

		public bool VsyncOn = true;

		public bool altTitle = false;

		public bool WindowedMode = false;

		public int ScreenWidth;

		public int ScreenHeight;
	}
}
