/*
 * Holds one conversation's data as a StaticDataObj: its parsed id, ordered lines, an optional
 * played-state counter, the outcome run at the end, and per-conversation camera and UI overrides.
 * Two helpers look up speakers, one among live scene objects and one among this conversation's
 * lines.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.Video;
using UnityEngine.UI;

namespace AdventureCore
{
	public class Conversation : StaticDataObj
	{
		public ConversationId ConvoId;

		public bool DestroyConversationAfterSceneChange = false;

		[Tooltip ("A counter that lets us know if this conversation has been played yet.")]
		public CounterData HasBeenPlayedCounter;

		[Tooltip ("If greater than zero, will automatically play all lines up to this value at the start of the conversation.")]
		public int AutoPlayLines;

		[Tooltip ("A collection of conversation lines. See the ConversationLine class.")]
		public List<ConversationLine> Lines = new List<ConversationLine> ();

		[Tooltip ("The outcome that is activated at the end of this conversation.")]
		public OutcomeSequence FinalOutcome;

		[Tooltip ("True if this is between Joey/Xefros.")]
		public bool IsPlayerOnly;

		[Tooltip ("True if this is a refresher (short) convo that should skip the convo zoom.")]
		public bool IsRefresher;

		public ConversationUi ConversationUIOverride;
		public float ConvoCameraSizeOverride;

		public Vector3 ConvoZoomOffsetOverride = Vector3.zero;

		public List<ConversationLine> OrphanedLines = new List<ConversationLine> ();

		[NonSerialized] public TextAsset ConversationSource;


		/// <summary>
		/// Scans every ConversationSpeaker that FindObjectsOfType returns and gives back the first
		/// whose SpeakerId matches, in that array's order, or null when none does.
		/// </summary>
		public static ConversationSpeaker FindSpeakerInScene (ConversationSpeaker.SpeakerIdTypes speakerId)
		{
			ConversationSpeaker[] speakers = FindObjectsOfType<ConversationSpeaker> ();
			
			if (speakers != null)
			{
				foreach (ConversationSpeaker speaker in speakers)
				{
					if (speaker.SpeakerId == speakerId)
					{
						return speaker;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Only Lines is searched, so a speaker that appears only in OrphanedLines gives false.
		/// </summary>
		public bool IsSpeakerInConvo (ConversationSpeaker.SpeakerIdTypes speakerId)
		{
			ConversationLine line;

			for (int i = 0; i < Lines.Count; i++)
			{
				line = Lines [i];

				if (line.SpeakerId == speakerId)
				{
					return true;
				}
			}

			return false;
		}
	}
}
