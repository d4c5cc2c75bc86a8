/*
 * Holds one speaker's conversation settings on a character's GameObject: identity, text colour,
 * sounds, text speed and space-character handling. It also relays speaking animations to that
 * character. Awake picks the text colour from the blood-colour enum when one is chosen and caches
 * the Character on the same GameObject. TriggerSpeakerAnim, StopSpeakingAnim and
 * GetLastEmotionIndex then work through that cached owner, and the first two also go through every
 * entry in AdditionalOwnerList. FormatLineText prepares line text for display, and the last text
 * speed is stored so callers can read it back.
 */
using System.Collections.Generic;
using AdventureCore;
using UnityEngine;

public class ConversationSpeaker : MonoBehaviour
{
	public enum BloodTypeTextColor
	{
		/// <summary>
		/// Each value except None that has a case in GetBloodColor maps to a fixed RGB; values with
		/// no case there, such as JUDE and YELLOW, come out white.
		/// </summary>
		None, JOEY, JUDE, BURGUNDY, BRONZE, YELLOW, OLIVE, LIME, RUST, GOLD, GREY, JADE, TEAL, BLUE, INDIGO, PURPLE, VIOLET, FUCHSIA
	}

	public enum SpeakerIdTypes
	{
		None, JOEY, XEFROS, CHARUN, ZEBEDE, MARSTI, SKYLLA, DIEMEN, KUPRUM, FOLYKL, CIRAVA, POLYPA, BOLDIR, AZDAJA, KONYYL, DARAYA, LANQUE, LYNERA, BRONYA, WANSHI, MARVUS, TEGIRI, TIRONA, TAGORA, STELSA, TYZIAS, REMELE, ELWURD, MALLEK, ARDATA, ZEBRUH, NIHKEE, AMISIA, GALEKH, FOZZER, CHIXIE, IDARAT, DOCKGAL, LEGLESS, VIKARE, FIAMET, CRIDEA, BARZUM, BAIZLI, CHAHUT, KARAKO, BARZUM_AND_BAIZLI, BYERS, TRIZZA, Hero
	}

	[TooltipAttribute("Select the speaker ID that matches the character attached to this script")]
	public SpeakerIdTypes SpeakerId;
	[TooltipAttribute("Select the color of the speakers text, if NONE is selected then you can choose one on the TEXT COLOR option below")]
	public BloodTypeTextColor SpeakerColor;
	[TooltipAttribute("Select the color of the speakers text, If you need an exact color the check the SPEAKER COLOR option. Otherwise You can change it here as long as NONE is selected above")]
	public Color32 TextColor;
	
	public AudioClip OnShowLineOneshotSound;
	public AudioClip CharacterDisplaySound;
	public CounterData NameLearnedCounter;
	public string NameUnknownNameplateOverride;

	public float BaseTextSpeed = 1.0f;
	public string AlternativeSpaceCharacter = "";

	public List<Character> AdditionalOwnerList = new List<Character>();
	
	private Character _ownerChar;
	/// <summary>
	/// Only written by SetLastTextSpeed, so it reads as the enum's default value until that is
	/// first called.
	/// </summary>
	private ConversationLine.TextSpeed _lastTextSpeed;

	public void TriggerSpeakerAnim(int emotionIndex)
	{
		// Unity's object check is false when the GameObject has no Character component or it has
		// been destroyed.
		if(_ownerChar)
		{
			// The animation restarts only when the emotion changes or the character has stopped
			// speaking, so repeated calls with the same emotion don't restart a playing animation.
			if (_ownerChar.GetLastEmotionIndex() != emotionIndex || !_ownerChar.IsSpeaking())
			{
				_ownerChar.PlaySpeakingAnim(emotionIndex);
			}
		}

		// Additional owners get the same emotion check but are not null-checked, so every list
		// entry must be assigned.
		if (AdditionalOwnerList.Count > 0)
		{
			foreach (var owner in AdditionalOwnerList)
			{
				if (owner.GetLastEmotionIndex() != emotionIndex || !owner.IsSpeaking())
				{
					owner.PlaySpeakingAnim(emotionIndex);
				}
			}
		}
	}

	public void StopSpeakingAnim()
	{
		if (_ownerChar)
		{
			_ownerChar.StopSpeakingAnim();
		}

		if (AdditionalOwnerList.Count > 0)
		{
			foreach (var owner in AdditionalOwnerList)
			{
				owner.StopSpeakingAnim();
			}
		}
	}

	public void SetLastTextSpeed(ConversationLine.TextSpeed textSpeed)
	{
		_lastTextSpeed = textSpeed;
	}

	public int GetLastEmotionIndex()
	{
		if (_ownerChar)
		{
			return _ownerChar.GetLastEmotionIndex();
		}
		// Returns -1 whenever there is no owner Character, even if AdditionalOwnerList has
		// characters.
		return -1;
	}

	public ConversationLine.TextSpeed GetLastTextSpeed()
	{
		return _lastTextSpeed;
	}

	public string FormatLineText(string lineText)
	{
		if (!string.IsNullOrEmpty(AlternativeSpaceCharacter))
		{
			// Adds a zero-width space after each alternative space character so text layout can
			// break lines there; for example, "a_b" with "_" becomes "a_" + U+200B + "b".
			lineText = lineText.Replace(AlternativeSpaceCharacter, AlternativeSpaceCharacter + "\u200b");
		}

		// Runs after the zero-width spaces are inserted, so the special-character parser sees
		// them.
		lineText = GameManager.instance.ParseSpecialCharacters(lineText);

		return lineText;
	}

	public Character GetOwnerChar()
	{
		return _ownerChar;
	}

	void Awake()
	{
		// Overwrites the inspector TextColor only when a blood colour is selected; with None, the
		// hand-picked colour is kept.
		if (SpeakerColor != BloodTypeTextColor.None)
		{
			TextColor = GetBloodColor(SpeakerColor);
		}

		_ownerChar = GetComponent<Character>();
	}

	public static Color32 GetBloodColor(BloodTypeTextColor bloodColor)
	{
		// Starts as white, which is what any enum value without a case returns.
		var _textColor = (Color32) Color.white;

		switch (bloodColor)
		{
			case BloodTypeTextColor.None:
				_textColor = new Color32(255, 255, 255, 255);
				break;
			case BloodTypeTextColor.RUST:
				_textColor = new Color32(187, 10, 10, 255);
				break;
			case BloodTypeTextColor.GREY:
				_textColor = new Color32(123, 123, 123, 255);
				break;
			case BloodTypeTextColor.JOEY:
				_textColor = new Color32(122, 218, 255, 255);
				break;
			case BloodTypeTextColor.BURGUNDY:
				_textColor = new Color32(244, 33, 35, 255);
				break;
			case BloodTypeTextColor.BRONZE:
				_textColor = new Color32(205, 127, 50, 255);
				break;
			case BloodTypeTextColor.GOLD:
				_textColor = new Color32(171, 171, 26, 255);
				break;
			case BloodTypeTextColor.LIME:
				_textColor = new Color32(118, 149, 26, 255);
				break;
			case BloodTypeTextColor.OLIVE:
				_textColor = new Color32(113, 160, 32, 255);
				break;
			case BloodTypeTextColor.JADE:
				_textColor = new Color32(44, 170, 107, 255);
				break;
			case BloodTypeTextColor.TEAL:
				_textColor = new Color32(38, 186, 186, 255);
				break;
			case BloodTypeTextColor.BLUE:
				_textColor = new Color32(55, 150, 198, 255);
				break;
			case BloodTypeTextColor.INDIGO:
				_textColor = new Color32(100, 100, 255, 255);
				break;
			case BloodTypeTextColor.PURPLE:
				_textColor = new Color32(169, 84, 255, 255);
				break;
			case BloodTypeTextColor.VIOLET:
				_textColor = new Color32(121, 26, 121, 255);
				break;
			case BloodTypeTextColor.FUCHSIA:
				_textColor = new Color32(163, 26, 95, 255);
				break;
		}

		return _textColor;
	}
}
