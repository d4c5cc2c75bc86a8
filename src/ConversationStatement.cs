/*
 * Serializable data for one conversation line: the spoken text, an optional cue the player picks,
 * display conditions, flow controls (skip target, terminator, skip option) and an outcome sequence
 * tied to the statement's completion.
 */
using System;
using UnityEngine;

namespace AdventureCore {
	[Serializable]
	public class ConversationStatement {
	
		[Tooltip("The statement. What is written on screen when the character speaks.")]
		[SerializeField]
		private string _statement;

		[Tooltip("The cue is what the player has the option to choose from. If selected, will display the statement. Can be blank.")]
		[SerializeField]
		private string _cue;

		[Tooltip("Conditions required for this statement to be displayed as an option.")]
		[SerializeField]
		private Condition _conditions;

		[Tooltip("Skips to this line number after this statement ends.")]
		[SerializeField]
		private int _skipToStep = -1;

		[Tooltip("If enabled, ends the conversation.")]
		[SerializeField]
		private bool _terminator;

		[Tooltip("If true, and option's conditions are met, skip to step is immediately activated, no options are shown.")]
		[SerializeField]
		private bool _isSkipOption;

		[Tooltip("This outcome is completed when this statement completes.")]
		public OutcomeSequence Outcome;
		


		// Accessors

		public string Statement { 
			get {
				return _statement;
			}
		}

		public string Cue { get { return _cue; } }
		public Condition Condition { get { return _conditions; } }
		public bool Terminator { get { return _terminator; } }
		public bool IsSkipOption { get { return _isSkipOption; } }
		public int SkipToStep { get { return _skipToStep; } }

		/// <summary>
		/// Builds a short label: the cue when it is set, otherwise the statement, otherwise
		/// "[UNSET]". A statement longer than 40 characters is cut to its first 40 characters plus
		/// "...", so a 50-character statement with no cue shows 40 characters and then the dots.
		/// </summary>
		public override string ToString() {
			if(string.IsNullOrEmpty(_cue) == false) {
				return _cue;
			}

			else if(string.IsNullOrEmpty(_statement) == false) {
				if(_statement.Length > 40) {
					return _statement.Substring(0, Math.Min(40,_statement.Length))+"...";
				}
				return _statement;
			}
			return "[UNSET]";
		}
		
	}
}
