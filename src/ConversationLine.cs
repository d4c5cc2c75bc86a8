/*
 * Defines one line of a conversation plus static helpers that turn raw script text into lines.
 * ParseRegularLine takes "Speaker: text", resolves the speaker through ParseSpeakerId, marks
 * pause-like lines and strips some double-bracket tags. It then hands the rest to
 * ParseFootnoteLinks, which wraps caret-marked footnote digits in link and superscript tags.
 * ParseOptionLine builds a player option from the text after its prefix.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Text.RegularExpressions;

namespace AdventureCore
{
	[Serializable]
	public class ConversationLine
	{
		public ConversationSpeaker.SpeakerIdTypes SpeakerId;
		public int EmotionIndex;

		public enum LineVFXTypes
		{
			None,
			Flash,
			HoldIt,
			TakeThat,
			Objection,
            Flash_Minor,
            Long_Flash
		}

		public enum TextSpeed
		{
			Normal,
			Slowest,
			Slow,
			Fast,
			Fastest,
			Immediate,		// instantly displayed with no delay
			None			// don't change from previous line's speed
		}

		public bool IsPlayerOption;
		public ConversationSpeaker.BloodTypeTextColor TextColorOverride;
		public ConversationId OptionConvoId;
		public bool EndsConversation;
		public string LineText;

		public Condition Condition;
		public TextSpeed DisplaySpeed;

		public OutcomeSequence Outcome;

		public bool HideLineUntilOutcomeFinishes;

		public int NextLineIndex = -1;
		public List<ConversationLinkMapping> LinkMappings = new List<ConversationLinkMapping>();

		public LineVFXTypes LineVFX;

		/// <summary>
		/// True only for the two player speaker ids.
		/// </summary>
		public bool IsPlayerSpeaking
		{
			get
			{
				if (SpeakerId == ConversationSpeaker.SpeakerIdTypes.JOEY || SpeakerId == ConversationSpeaker.SpeakerIdTypes.XEFROS)
				{
					return true;
				}
				return false;
			}
		}

		public bool HideConversationWindowForLine = false;

		private static AnimationMappings _animMappings;

		public static ConversationLine ParseRegularLine(string lineText, ConversationId convoId)
		{
			string[] pieces = lineText.Split(':');

			// A speaker token over ten characters, or one with an inner space other than the two
			// combined speaker forms, is rejected with null before any speaker lookup.
			if (pieces[0].Length > 10)
			{
				return null;
			}

			if (pieces[0].Trim().Contains(" ") && pieces[0].ToUpper() != "BM AND BI" && pieces[0].ToUpper() != "BI AND BM")
			{
				return null;
			}

			ConversationSpeaker.SpeakerIdTypes speakerId = ConversationLine.ParseSpeakerId(pieces[0]);

			if (speakerId == ConversationSpeaker.SpeakerIdTypes.None)
			{
				return null;
			}

			ConversationLine line = new ConversationLine();
			line.SpeakerId = speakerId;
			

			// Only the first "speaker:" is removed, so colons later in the text survive.
			int index = lineText.IndexOf(pieces[0] + ":");
			string text = lineText.Remove(index, pieces[0].Length + 1).Trim();

			line.EmotionIndex = -1;
			line.DisplaySpeed = ConversationLine.TextSpeed.None;

			bool found = false;
			// found ends true only when the text is non-empty and made solely of dots and spaces,
			// such as ". . ."; empty text leaves it false.
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] == '.' || text[i] == ' ')
				{
					found = true;
				}
			    else
				{
					found = false;
					break;
				}
			}

			bool triggerDelay = false;
			if(text == "…" || found == true)
			{
				line.EmotionIndex = -5;
				triggerDelay = true;
			}
			text = text.Replace("…", "...");

			// Tags holding SLOTHNAME or FLASH stay in the text. BLANK tags are removed and mark
			// the line like a pause, MUSIC tags are simply removed, and any other tag stays.
			MatchCollection mc = Regex.Matches (text, @"\[\[(.*?)\]\]");
			foreach (Match m in mc)
			{
				if (m != null && m != Match.Empty && !m.Value.Contains("SLOTHNAME") && !m.Value.Contains("FLASH"))
				{
					if (m.Value.Contains ("BLANK"))
					{
						text = text.Replace (m.Value, "").Trim ();
						
						triggerDelay = true;
					}
					else if (m.Value.Contains ("MUSIC"))
					{
						text = text.Replace (m.Value, "").Trim ();

					}
				}
			}

			// Pause lines get EmotionIndex -5 and, because DisplaySpeed is still None at this
			// point, Normal speed.
			if (triggerDelay == true)
			{
				line.EmotionIndex = -5;
				if (line.DisplaySpeed == ConversationLine.TextSpeed.None)
				{
					line.DisplaySpeed = ConversationLine.TextSpeed.Normal;
				}
			}



			text = ConversationLine.ParseFootnoteLinks(text);

			line.LineText = text;

			return line;
		}

		public static ConversationLine ParseOptionLine(string lineText)
		{
			string[] pieces = lineText.Split(':');

			if (pieces.Length <= 1)
			{
				return null;
			}

			ConversationLine line = new ConversationLine();
			// Replace removes every occurrence of the prefix followed by a colon, not just the
			// first.
			line.LineText = lineText.Replace(pieces[0] + ":", "").Trim();
			line.IsPlayerOption = true;

			return line;
		}

		public static string ParseFootnoteLinks(string lineText)
		{
			// Only a single digit between carets matches, so "^7^" is linked but "^12^" is left as
			// is.
			MatchCollection mc = Regex.Matches(lineText, @"(\^[\d]\^)");
			if (mc != null && mc.Count > 0)
			{
				for (int i = 0; i < mc.Count; i++)
				{
					//Note we're extracting the number of the superscript footnote. Then we replace the superscript with itself
					//and wrap <link=> tags around it. We also manually insert </link> tags before and second space before/after
					//the number.
					int footnotNum=-1;
					bool result =  int.TryParse(mc[i].Value.Replace("^", ""), out footnotNum);
						
					if (!result){
                        Debug.LogError("Failed to parse footnote link in text  " + lineText);
						continue;
					}

					string linkStart = "<link=\"" + footnotNum+ "\">";
					string sup_footnote = "<sup><color=#FFFFFF>" + footnotNum + "</color></sup>";
					string linkEnd = "</link>";
					// Worked example: in "word ^1^ more" the superscript starts at index 5. The
					// closing tag goes after the space that follows it, and the opening tag goes
					// before the space at index 4, giving "word<link="1"> <sup>...</sup>
					// </link>more".
					lineText = lineText.Replace(mc[i].Value,sup_footnote);
					//This sets the start of the link to any beginning spaces before the footnote superscript.
					int footNoteIndex = lineText.IndexOf(sup_footnote);
					int linkEndIndex = footNoteIndex - 1;

					//This handles the end of the link by including any spaces or ^ characters after the footnote superscript.
					int linkStartIndex = footNoteIndex + sup_footnote.Length + 1;
					// The position is clamped to the string end when the superscript ends the
					// text. When the character right after the superscript is a caret, the closing
					// tag goes before that caret.
					if (linkStartIndex > lineText.Length)
					{
						linkStartIndex = lineText.Length;
					}
					else if (linkStartIndex < lineText.Length)
					{
						if (lineText[linkStartIndex - 1] == '^')
						{
							linkStartIndex--;
						}
					}

					lineText = lineText.Insert (linkStartIndex, linkEnd);

					// At the start of the text the opening tag goes at index 0. After a '>', such
					// as an earlier closing tag, it moves one place right so it lands after that
					// tag.
					if (linkEndIndex < 0)
					{
						linkEndIndex = 0;
					}
					else if (lineText [linkEndIndex] == '>')
					{
						linkEndIndex++;
					}

					lineText = lineText.Insert (linkEndIndex, linkStart);
				}
			}

			return lineText.Trim();
		}

		public static ConversationSpeaker.SpeakerIdTypes ParseSpeakerId(string speakerName)
		{
			try
			{
				// Tries the full enum name first, then an abbreviation whose numeric value is cast
				// to SpeakerIdTypes, so both enums must keep matching numbers. Enum.Parse throws
				// on no match, which falls through to the next attempt.
				return (ConversationSpeaker.SpeakerIdTypes)System.Enum.Parse(typeof(ConversationSpeaker.SpeakerIdTypes), speakerName.ToUpper());
			} catch{}

			try
			{
				return (ConversationSpeaker.SpeakerIdTypes)System.Enum.Parse(typeof(ConversationAliases.SpeakerAbbreviations), speakerName.ToUpper());
			} catch{}

            if (speakerName.ToUpper() == "BM AND BI" || speakerName.ToUpper() == "BI AND BM")
			{
				return ConversationSpeaker.SpeakerIdTypes.BARZUM_AND_BAIZLI;
			}
			

			Debug.LogWarning("Failed to find speaker name of " + speakerName);

			return ConversationSpeaker.SpeakerIdTypes.None;
		}

		/// <summary>
		/// EndsConversation takes priority over IsPlayerOption, which takes priority over a missing
		/// speaker.
		/// </summary>
		public override string ToString ()
		{
			if (EndsConversation)
			{
				return "Ends Conversation";
			}
			if (IsPlayerOption)
			{
				return "Player Option: " + LineText;
			}

			if (SpeakerId == ConversationSpeaker.SpeakerIdTypes.None)
			{
				return "None.";
			}

			return SpeakerId.ToString () + ": " + LineText;
		}

		public int LoopLineIndex = -1;
	}
}
