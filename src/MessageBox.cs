using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace AdventureCore
{
	/// <summary>
	/// Runs the actions of a LinkIdMapping when one of the TextMeshPro links in this box's text is
	/// clicked.
	/// </summary>
	public class MessageBox : MonoBehaviour
	{
		[SerializeField]
		TextMeshProUGUI _text;

		// We can also process a message that follows the regular ID with
		// the name of a counter we want to increment, so the next time we
		// open this messagebox it starts from a different spot.
		private const string cIncrementCounterMarker = " INC: ";

		public string Text
		{
			get { return _text.text; }
			set { _text.text = value; }
		}

		[System.Serializable]
		public class LinkIdMapping
		{
			public string LinkID;

			[AdvancedInspector.TextField (AdvancedInspector.TextFieldType.Area)]
			public string[] FollowupMessages;

			public AudioClip FollowupSound;
			public bool TriggerConfirm;
			public bool TriggerCancel;
		}

		public List<LinkIdMapping> LinkMappings = new List<LinkIdMapping> ();

		private void Awake ()
		{
			// Replaces any inspector-assigned _text with the first TextMeshProUGUI found on this
			// object or its children.
			_text = GetComponentInChildren<TextMeshProUGUI> ();
		}

		public void OnMouseClick ()
		{
			int indexClicked = TMP_TextUtilities.FindIntersectingLink (_text, Input.mousePosition, GameManager.instance.UICamera);
			if (indexClicked == -1) {
				// The ideal way for us to handle this would be to behave the same way
				// as TMP_TextEventManager.OnPointerClick(), by only sending the messages
				// when the mouse is clicked in the same place where it was pressed. However because
				// we're calling Hud.QueueMessages() synchronously, it ends up opening up the
				// followup message boxes while we're still processing this one. At this point the the
				// ulinkHandling vars are already clear apparently due to the above, so here we are.
				return;
			}

			TMP_LinkInfo linkInfo = _text.textInfo.linkInfo [indexClicked];
			string linkId = linkInfo.GetLinkID ();
			if (string.IsNullOrEmpty (linkId)) {
				return;
			}

			string counterName = null;
			// A link ID such as "door INC: doorVisits" becomes linkId "door" and counterName
			// "doorVisits". Any text after a second marker is ignored.
			string[] splitIDs = linkId.Split (new string[] { cIncrementCounterMarker }, System.StringSplitOptions.RemoveEmptyEntries);
			if (splitIDs.Length > 1) {
				linkId = splitIDs [0];
				counterName = splitIDs [1];
			}

			// Every mapping with a matching ID runs, not just the first one. An ID with no mapping
			// does nothing, and its counter is not incremented.
			foreach (var mapping in LinkMappings) {
				if (mapping.LinkID == linkId) {
					if (mapping.TriggerConfirm) {
						GameManager.instance.Hud.TriggerMessageBoxConfirm ();
					}
					if (mapping.TriggerCancel) {
						GameManager.instance.Hud.TriggerMessageBoxCancel ();
					}
					if (mapping.FollowupMessages != null) {
						GameManager.instance.Hud.QueueMessages (mapping.FollowupMessages, null);
					}
					if (mapping.FollowupSound != null) {
						GameManager.instance.PlayWorldSound (mapping.FollowupSound);
					}
					if (!string.IsNullOrEmpty (counterName)) {
						var counters = GameManager.instance._dynamicDataManager.CounterManager.GetCounters ();
						// Only the first counter with that name is incremented. An unknown name is
						// ignored.
						foreach (var curCounter in counters) {
							if (curCounter.name == counterName) {
								curCounter.Increment ();
								break;
							}
						}
					}
				}
			}
		}
	}
}
