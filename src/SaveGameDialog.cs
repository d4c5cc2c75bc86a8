/*
 * Lets the player name and write a save while game time is stopped. Choosing a listed save copies
 * its name into the text box. Typing instead turns off all list toggles and validates the name,
 * which gates the action button. OnSave writes a new file or opens the overwrite prompt, and
 * ForceSave writes regardless.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace AdventureCore
{
	[RequireComponent (typeof (ToggleGroup))]
	public class SaveGameDialog : GameFileDialog
	{
		[SerializeField]
		InputField _typeInBox;

		[SerializeField]
		Button _cancelButton;

		[SerializeField]
		Button _saveButton;

		[SerializeField]
		GameObject _overwriteDialog;

		// There are cases where we don't want to deselect our toggles,
		// and so we need a way to disable the events that do so.
		private bool _suppressTextEvents;

		protected override void Init ()
		{
			base.Init ();

			// With _numSavedGames at 3 the box starts as "Save Game 3". Calling the handler
			// directly validates that name and enables the button.
			_typeInBox.text = "Save Game " + _numSavedGames;
			OnTypeInChanged (_typeInBox.text);
		}

		protected override void OnEnable ()
		{
			Time.timeScale = 0f;
			base.OnEnable ();
		}

		protected override void OnDisable ()
		{
			Time.timeScale = 1f;
			base.OnDisable ();
		}

		public override void OnSelectionChanged (bool value)
		{
			// Setting the box text below can reach OnTypeInChanged, which would turn every toggle
			// off and undo the selection just made.
			_suppressTextEvents = true;

			base.OnSelectionChanged (value);
			_typeInBox.text = _fileNameBase;

			_suppressTextEvents = false;
		}

		public void OnTypeInChanged (string text)
		{
			if (_suppressTextEvents)
				return;

			_toggleGroup.SetAllTogglesOff (true);
			
			// don't allow blank entries or invalid characters
			_fileNameBase = text;

			// Any invalid character blanks the whole name instead of stripping it, so "My/Save"
			// disables the button.
			foreach (var character in Path.GetInvalidFileNameChars())
			{
				if (_fileNameBase.IndexOf(character) != -1)
				{
					_fileNameBase = "";
					break;
				}
			}
			_actionButton.interactable = _fileNameBase.Length > 0;
		}

		public void OnSave ()
		{
			_fileNameBase = RemoveSlashesFrom (_fileNameBase);

			if (string.IsNullOrEmpty (_fileNameBase)) {
				return;
			}

			if (File.Exists (GameManager.instance._saveManager.GetSavePath (_fileNameBase))) {
				_overwriteDialog.SetActive (true); // prompt player to confirm the save
			} else {
				GameManager.instance._saveManager.SaveGame (_fileNameBase, GameManager.instance._dynamicDataManager, false);
				GameManager.instance.Hud.HidePopupDialog (this);
				GameManager.instance.Hud.ReturnToDefaultState ();
			}
		}

		public void ForceSave ()
		{
			_fileNameBase = RemoveSlashesFrom (_fileNameBase);

			GameManager.instance._saveManager.SaveGame (_fileNameBase, GameManager.instance._dynamicDataManager, false);
			GameManager.instance.Hud.HidePopupDialog (this);
			GameManager.instance.Hud.ReturnToDefaultState ();
		}

		private string RemoveSlashesFrom (string fileNameBase)
		{
			// remove any slashes the player entered
			return fileNameBase.Replace ("/", "");
		}
	}
}
