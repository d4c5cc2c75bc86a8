/*
 * Parses and compares dot-separated conversation ids of the form
 * Area.MajorPlot.MinorPlot.Character.Conversation, followed by any number of branch pieces.
 * ParseConversationID upper-cases everything, checks the shape and turns each trailing piece into
 * a BranchId. The comparison methods then use those parts rather than the raw string, with
 * IsInConvoFamily as the shared first step of IsExactSame and IsChildConvo.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using System;

namespace AdventureCore
{
	[Serializable]
	public class ConversationId
	{
		public string IdString;
		public string Area;
		public string MajorPlot;
		public string MinorPlot;
		public string Character;
		public string Conversation;

		public List<BranchId> Branches = new List<BranchId>();

		[Serializable]
		public class BranchId
		{
			public string BranchString = "";
			public int BranchNum = -1;
			public string OptionLetter = "";
			public int OptionNumber = -1;

			/// <summary>
			/// Fields are reset first so a reused BranchId keeps nothing from an earlier id. The
			/// regex takes the first digit run and an optional letter: "2A" gives BranchNum 2,
			/// OptionLetter "A", OptionNumber 1 (the letter minus 'A' plus one), while "12" gives
			/// BranchNum 12 with no option. A piece without digits keeps both numbers at -1 and is
			/// stored whole as OptionLetter.
			/// </summary>
			public void SetId(string aSourceId)
			{
				BranchString = "";
				BranchNum = -1;
				OptionLetter = "";
				OptionNumber = -1;

				Regex r = new Regex(@"(\d+)([a-zA-Z]?)");

				var result = r.Match(aSourceId);

				if (result.Success)
				{
					int.TryParse(result.Groups[1].Value, out BranchNum);
					BranchString = aSourceId;
					if (result.Groups.Count > 2 && !string.IsNullOrEmpty(result.Groups[2].Value))
					{
						OptionLetter = result.Groups[2].Value.ToUpper();
						OptionNumber = (char.ToUpper(OptionLetter[0]) - 65) + 1;
					}
				}
				else
				{
					BranchString = aSourceId;
					OptionLetter = aSourceId.ToUpper();
				}
			}
		}

        public static bool IsConversationID(string aIDToCheck)
        {
			string[] pieces = aIDToCheck.Split('.');

			// Only counts pieces; ParseConversationID additionally needs at least five.
			if (pieces.Length < 4)
			{
				return false;
			}
			return true;
		}

		public static ConversationId ParseConversationID(string aConvoID)
		{
			if ( !IsConversationID(aConvoID) )
			{
				return null;
			}

            string[] pieces = aConvoID.Split('.');

			if (pieces.Length < 5)
			{
				return null;
			}

			ConversationId convoId = new ConversationId();

			convoId.IdString = aConvoID.ToUpper();
			convoId.Area = pieces[0].ToUpper();
			convoId.MajorPlot = pieces[1].ToUpper();
			convoId.MinorPlot = pieces[2].ToUpper();
			convoId.Character = pieces[3].ToUpper();
			convoId.Conversation = pieces[4].ToUpper();

			// The first three parts must be exactly four characters, so "ABCD.EFGH.IJKL.X.Y"
			// parses but a three-letter area returns null.
			if (convoId.Area.Length != 4 || convoId.MajorPlot.Length != 4 || convoId.MinorPlot.Length != 4)
			{
				return null;
			}

			for (int i = 5; i < pieces.Length; i++)
			{
				BranchId branchId = new BranchId();
				branchId.SetId(pieces[i].ToUpper());

				convoId.Branches.Add(branchId);
			}

			return convoId;
		}

		public override string ToString()
		{
			return IdString;
		}

		public bool IsInConvoFamily(ConversationId aId)
		{
			if (aId.Area == this.Area && aId.MajorPlot == this.MajorPlot && aId.MinorPlot == this.MinorPlot && aId.Character == this.Character && aId.Conversation == this.Conversation)
			{
				return true;
			}

			return false;
		}

		public bool IsExactSame(ConversationId aId)
		{
            if(!IsInConvoFamily(aId)){
                return false;
            }

			// Branches must match in count and, pair by pair in order, by their stored strings.
			if (this.Branches.Count == aId.Branches.Count)
			{
				for (int i = 0; i < this.Branches.Count; i++)
				{
					if (this.Branches[i].BranchString != aId.Branches[i].BranchString)
					{					
						return false;
					}
				}
					
				return true;
			}

			return false;
		}

		/// <summary>
		/// True when aChildConvo answers this id's last branch. Both ids must be in the same family
		/// with the same branch count and equal earlier branches. This id's last branch must have
		/// no option letter while the child's has one, and both must share BranchNum. So "...2" is
		/// the parent of "...2A" but not of "...3A" or "...2". With no branches on either side, the
		/// family check alone decides.
		/// </summary>
		public bool IsChildConvo(ConversationId aChildConvo)
		{
			if (!IsInConvoFamily(aChildConvo))
			{
				return false;
			}

			if (this.Branches.Count == aChildConvo.Branches.Count)
			{
				for (int i = 0; i < this.Branches.Count-1; i++)
				{
					if (this.Branches[i].BranchString != aChildConvo.Branches[i].BranchString)
					{					
						return false;
					}
				}

				if (this.Branches.Count > 0)
				{
					int lastIndex = this.Branches.Count - 1;

					if (this.Branches[lastIndex].OptionNumber != -1)
					{
						return false;
					}
					if (aChildConvo.Branches[lastIndex].OptionNumber == -1)
					{
						return false;
					}

					if (this.Branches[lastIndex].BranchNum != aChildConvo.Branches[lastIndex].BranchNum)
					{
						return false;
					}
				}

				return true;
			}
			return false;
		}
	}
}
