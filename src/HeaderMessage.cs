using UnityEngine;
using System;

namespace AdventureCore
{
	/// <summary>
	/// Serializable so each message can be authored inline in the inspector. The field initializers
	/// give the defaults for new entries.
	/// </summary>
	[System.Serializable]
	public class HeaderMessage
	{
		public bool clearAll = false;

		//Amount of time the HUD shows it once controls are released
		public float time;

		public float delay;

		//Default fontsize 60
		public int fontSize			= 60;

		//By default, don't overwrite, but allow manual editing of the position
		public bool overwritePosition = false;
		/// <summary>
		/// Read together with overwritePosition, which defaults to false.
		/// </summary>
		public Vector2 overwritePositionValue;

		public string DisplayText;
		public string DisplayTextLine2;
		public string DisplayTextLine3;

		//Default anim type to play when leaving the HUD
		public HeaderAnimType exitAnim	= HeaderAnimType.Large_ExitRight;

		//Amount of time for each letter to change in stroke effect
		public float strokeCycleTime	= 0.1f;

		//Display the message in capital letters
		public bool forceAllCaps		= true;

		public Color fontColor;
		public Color fontColor2;

		public Color strokeColor1;
		public Color strokeColor2;

		//Optional data assets holding these same parameters
		public UIHeaderPositionData positionData;
		/// <summary>
		/// Referenced assets, shared by every message that points at the same one.
		/// </summary>
		public UIHeaderColorData colorData;

		public AudioClip sfxToPlay;
	}
}
