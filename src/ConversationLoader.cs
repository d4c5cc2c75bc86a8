/*
 * Holds static state shared by every caller during conversation loading: the choice prefix, lists
 * of created and parsed conversation ids, the last line made and two option flags. The nested
 * OptionBlockData groups an option block's start index, its option lines and its branch endpoints.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;

namespace AdventureCore
{
	public class ConversationLoader
	{
		public static string OptionPrefix = "Choice ";

		public static List<string> CreatedConvoList = new List<string>();

		public static List<ConversationId> ParsedConvoIds = new List<ConversationId>();

		public static ConversationLine LastLineCreated = null;

		public static bool AutoTriggerObjectionVFX = false;
		public static bool DoDeletedConvoCleanup = false;

		private class OptionBlockData
        {
            public int BlockStartIndex;
            public List<ConversationLine> OptionLines = new List<ConversationLine>();
            public List<ConversationLine> BranchEndpoints = new List<ConversationLine>();
        }
	}
}
