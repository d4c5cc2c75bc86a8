/*
 * Loads a saved game picked from the entry list kept by the base dialog. RecordHighlightedEntry
 * copies the selected entry's name and info into the shared _fileNameBase and _fileInfo fields,
 * which OnLoad and OnInGameLoad read, so a selection must be recorded first. InitNavigation links
 * entries for up/down movement and selects one a frame later; ScrollToTarget shifts the content
 * panel toward an entry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace AdventureCore
{
	public class LoadGameDialog : GameFileDialog
	{
		[SerializeField]
		GameObject _buttonBar;

		[SerializeField]
		RectTransform _contentPanel;

		[SerializeField]
		RectTransform _viewport;

		[SerializeField]
		ButtonMenu _mainMenu;

		protected override void OnEnable ()
		{
			base.OnEnable ();
		}

		protected override void Start ()
		{
			base.Start ();
			_buttonBar.gameObject.SetActive (true);
		}

		public void OnLoad ()
		{
			// A null or empty name means nothing is chosen yet, so the call does nothing.
			if (_fileNameBase == null || _fileNameBase.Length == 0) {
				return;
			}

			// The act-one flag from the base dialog sends the load to the episode-one loader
			// instead of the save manager.
			if (!_actOneLoad) {
				GameManager.instance._saveManager.LoadGame (_fileNameBase, _fileInfo.IsAutosave);
			} else {
				GameManager.instance.LoadEp1Save (_fileNameBase);
			}
		}

		public void OnInGameLoad ()
		{
			if (_fileNameBase == null || _fileNameBase.Length == 0) {
				return;
			}

			GameManager.instance.Hud.HidePopupDialog (this);
			GameManager.instance.Hud.ReturnToDefaultState ();
			GameManager.instance._saveManager.LoadGame (_fileNameBase, _fileInfo.IsAutosave);
		}

		void InitNavigation ()
		{
			EventSystem.current.SetSelectedGameObject (null);
			int lastActiveEntry = 0;
			if (_entries.Count > 0) {
				var uiSelectables = new Selectable[_entries.Count];
				for (int i = 0; i < _entries.Count; ++i) {
					uiSelectables [i] = _entries [i].GetComponent<Selectable> ();
				}

				var customNav = new Navigation ();
				customNav.mode = Navigation.Mode.Explicit;

				// Only active entries get links. Neighbours that are inactive or not interactable
				// are skipped, and a null end stops movement there. lastActiveEntry ends as the
				// highest active index, which gets selected.
				for (int i = 0; i < uiSelectables.Length; ++i) {
					if (uiSelectables [i].gameObject.activeSelf) {
						customNav.selectOnUp = FindPrevEntry (uiSelectables, i);
						customNav.selectOnDown = FindNextEntry (uiSelectables, i);
						uiSelectables [i].navigation = customNav;
						lastActiveEntry = i;
					}
				}
				StartCoroutine (SelectEntry (uiSelectables [lastActiveEntry]));
			}
		}

		private void RecordHighlightedEntry ()
		{
			var currentSelectedEntry = EventSystem.current.currentSelectedGameObject.GetComponent<SaveGameDialogEntry> ();
			_fileNameBase = currentSelectedEntry.Text;
			_fileInfo = currentSelectedEntry.EntryInfo;
			GameManager.instance._saveManager.GetParsedFiles (currentSelectedEntry.Text, currentSelectedEntry.EntryInfo.IsAutosave);
		}

		private void ReturnToMainMenu ()
		{
			var animator = GetComponentInParent<Animator> ();
			animator.SetTrigger ("Show Main Menu");
			_mainMenu.Prep ();
		}

		IEnumerator SelectEntry (Selectable entry)
		{
			// The selection is made a frame after InitNavigation cleared it.
			yield return null;
			entry.Select ();
			Debug.Log ("Current selection: " + EventSystem.current.currentSelectedGameObject);
		}

		private Selectable FindPrevEntry (Selectable[] selectables, int index)
		{
			var prevIndex = index;
			do {
				prevIndex -= 1;
				// Reaching -1 here, or Length in FindNextEntry, means there is no usable
				// neighbour. With entry 1 inactive, entry 2's previous is entry 0.
				if (prevIndex == -1) {
					return null;
				}
			} while (!selectables [prevIndex].gameObject.activeSelf || !selectables [prevIndex].interactable);
			return selectables [prevIndex];
		}

		private Selectable FindNextEntry (Selectable[] selectables, int index)
		{
			var nextIndex = index;
			do {
				nextIndex += 1;
				if (nextIndex == selectables.Length) {
					return null;
				}
			} while (!selectables [nextIndex].gameObject.activeSelf || !selectables [nextIndex].interactable);
			return selectables [nextIndex];
		}

		/// <summary>
		/// Canvases update first so positions are current. The y offset is capped at content height
		/// minus viewport height. With content 1000 and viewport 400, a wanted 750 becomes 600, so
		/// scrolling never passes the end.
		/// </summary>
		private void ScrollToTarget (SaveGameDialogEntry entry)
		{
			// force update ui canvases
			Canvas.ForceUpdateCanvases ();

			// Get our difference
			Vector2 diff = _viewport.InverseTransformPoint (_contentPanel.position) - _viewport.InverseTransformPoint (entry.transform.position);
			diff.x = _contentPanel.anchoredPosition.x; // ignore difference in x

			// Allow for scrolling at the end. No more than the difference in height
			diff.y = Mathf.Min (_contentPanel.rect.height - _viewport.rect.height, diff.y); // how much we need
			// set our position
			_contentPanel.anchoredPosition = diff;
		}
	}
}
