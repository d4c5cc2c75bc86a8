/*
 * Prompts the player to name something. InputDialogAction holds the inspector settings for one
 * prompt, and NameInputDialog runs it. SetUp stores the target and counter, fills the box and
 * pauses the hero. OnSave writes the typed name into dynamic data, returns the HUD to exploring,
 * increments the counter, unpauses the hero and destroys the dialog. SetUp must run before OnSave,
 * which relies on the stored target.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AdventureCore
{
	[System.Serializable]
	public class InputDialogAction
	{
		[Tooltip ("The NamedThing we look for to replace.")]
		public NamedThing _replacementText;

		[Tooltip ("The title of the dialog box, e.g. \"Name me...\".")]
		public string _title;

		[Tooltip ("Default text for the name dialog to display.")]
		public string _defaultText;

		[Tooltip ("The default name for this thing if the player hassn't chosen one.")]
		public string _defaultName;

		[Tooltip ("The counter used to tell the game that we have named this lusus.")]
		public CounterData _namedCounter;
	}

	public class NameInputDialog : MonoBehaviour
	{
		[SerializeField]
		InputField _typeInBox;

		[SerializeField]
		Text _placeholderText;

		[SerializeField]
		Button _saveButton;

		private string _name;
		private NamedThing _replacementText;
		private CounterData _counter;

		public void SetUp (CounterData counter, NamedThing _namedThing, string title, string defaultText, string defaultName = "")
		{
			_replacementText = _namedThing;
			_placeholderText.text = defaultText;
			_typeInBox.text = "";
			// A non-empty default name is pre-typed; otherwise the box stays empty and the
			// placeholder shows.
			if (defaultName != "") {
				_typeInBox.text = defaultName;
			}
			_typeInBox.characterLimit = 20;
			_counter = counter;

			if (SceneManager.instance.CurrentHero != null) {
				SceneManager.instance.CurrentHero.PauseMovement ();
			}
		}

		public void OnSave ()
		{
			// Empty input leaves the dialog open with the hero still paused.
			if (_typeInBox.text.Length <= 0) {
				return;
			}

			GameManager.instance._dynamicDataManager.ChangeNamedThingValue (_replacementText, _typeInBox.text);
			GameManager.instance.Hud.ChangeState (HudState.Explore);

			if (_counter != null) {
				GameManager.instance._dynamicDataManager.IncrementCounter (_counter);
			}

			if (SceneManager.instance.CurrentHero != null) {
				SceneManager.instance.CurrentHero.UnPauseMovement ();
			}

			GameObject.Destroy (this.gameObject);
		}
	}
}
