using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace AdventureCore
{
	/// <summary>
	/// Options popup. Game time stays paused while it is enabled. Audio changes take effect at
	/// once. Video changes are only kept after a confirm dialog, which reverts them on its own
	/// after ten seconds.
	/// </summary>
	public class OptionsDialog : MonoBehaviour
	{
		private List<Selectable> _selectables = new List<Selectable> ();

		[SerializeField]
		Hud _hud;

		[SerializeField]
		UnityEngine.UI.Toggle _soundOnToggle;

		[SerializeField]
		Slider _musicVolumeSlider;

		[SerializeField]
		Slider _effectsVolumeSlider;

		[SerializeField]
		Image _closeButton;

		[SerializeField]
		UnityEngine.UI.Toggle _vsyncToggle;

		[SerializeField]
		UnityEngine.UI.Toggle _windowedModeToggle;

		[SerializeField]
		Dropdown _earthResolutionDropdown;

		[SerializeField]
		Dropdown _altResolutionDropdown;

		public Image _videoTabButton;
		public Sprite _videoTabActive;
		public Sprite _videoTabDisabled;

		/// <summary>
		/// Looked up on every access, so a sprite setting of 0 picks the earth dropdown and any
		/// other value picks the alt one.
		/// </summary>
		Dropdown _activeDropdown
		{
			get
			{
				if (GameManager.instance.Hud.CurrentSpriteSetting == 0)
				{
					return _earthResolutionDropdown;
				}
				return _altResolutionDropdown;
			}
		}

		[SerializeField]
		Sprite _audioTabFrame;

		[SerializeField]
		GameObject _audioTabObjs;

		[SerializeField]
		Sprite _videoTabFrame;

		[SerializeField]
		GameObject _videoTabObjs;

		public Image _audioTabButton;
		public Sprite _audioTabActive;
		public Sprite _audioTabDisabled;

		[SerializeField]
		GameObject _confirmChangesDialog;

		private Options _options;
		private bool _valuesChanged;
		private bool _videoValuesChanged;
		private bool _confirmPopupActive;

		private void Awake ()
		{
			// This is a list of navigatable UI elements, in the order in
			// which they should be navigated. For now we aren't supporting
			// setting selectOnLeft/selectOnRight.
			_selectables.Add (_soundOnToggle.GetComponent<Selectable> ());
			// The order of these adds sets the navigation order; index 0, the sound toggle, is
			// what SelectFirstElement selects.
			_selectables.Add (_musicVolumeSlider.GetComponent<Selectable> ());
			_selectables.Add (_effectsVolumeSlider.GetComponent<Selectable> ());
		}

		private void OnEnable ()
		{
			// Scaled time stops here, so timers inside this dialog must use unscaled time.
			Time.timeScale = 0f;

			_valuesChanged = false;
			_options = GameManager.instance._saveManager.Options;
			_soundOnToggle.isOn = _options.SoundOn;

			// With sound off, the volume sliders cannot be changed.
			_musicVolumeSlider.interactable = _options.SoundOn;
			_effectsVolumeSlider.interactable = _options.SoundOn;
			_musicVolumeSlider.value = _options.MusicVolume;
			_effectsVolumeSlider.value = _options.EffectsVolume;

			SwapTab (false); // Audio tab by default.

			SetVideoSettingsFromOptions();

			// Cleared only after the video controls are filled in, because assigning toggle and
			// dropdown values can raise the change handlers that set this flag.
			_videoValuesChanged = false;

			// We might want to look into this more later, but as things are, vanilla UI
			// elements that are siblings of our UI elements, for example the menu bar in
			// the HUD, will not react to mouse hovering at all while we're in the options
			// menu. (I think this was also true in the legacy UI system.) So for now,
			// we init for mouse to force the buttons to work.
			InitForMouse ();
		}

		private void OnDisable ()
		{
			// The event system can be gone during teardown.
			if (EventSystem.current) {
				EventSystem.current.SetSelectedGameObject(null);
			}

			// Audio options are written only if something changed while the dialog was open.
			if (_valuesChanged) {
				GameManager.instance._saveManager.SaveOptions ();
			}
			// Need to do this as a last step since we're sometimes making changes
			// to game data in OnDisable().
			// However we must never set our timescale to 1.0f until after OnDisable()
			// is over or we get warnings about an object about to be destroyed in one
			// frame still having stuff that happens in a later frame.
			Time.timeScale = 1f;
		}

		public void SoundOnToggleChanged ()
		{
			_options.SoundOn = _soundOnToggle.isOn;
			// Sound off mutes every source through the global listener volume, whatever the slider
			// values are.
			AudioListener.volume = _options.SoundOn ? 1 : 0;
			_musicVolumeSlider.interactable = _options.SoundOn;
			_effectsVolumeSlider.interactable = _options.SoundOn;
			_valuesChanged = true;

			GameManager.instance.MusicManager.VolumeChange ();
			GameManager.instance.AudioSourceManager.VolumeChange ();
		}

		public void MusicVolumeSliderChanged ()
		{
			_valuesChanged = true;
			_options.MusicVolume = _musicVolumeSlider.value;
			GameManager.instance.MusicManager.VolumeChange ();
		}

		public void EffectsVolumeSliderChanged ()
		{
			_valuesChanged = true;
			_options.EffectsVolume = _effectsVolumeSlider.value;
			GameManager.instance.AudioSourceManager.VolumeChange ();
		}

		public void OnClose ()
		{
			// Without video changes this saves and closes. With video changes it applies them for
			// real and waits for confirmation, leaving the dialog open.
			if (!_videoValuesChanged) {
				GameManager.instance._saveManager.SaveOptions ();
				_hud.HidePopupDialog (this);
				_hud.ReturnToDefaultState ();
			} else {
				TryVideoSettings ();
				// Must be set before the coroutine starts: its loop runs only while this is true,
				// so it would return at once otherwise.
				_confirmPopupActive = true;
				StartCoroutine (VideoChangesCountdown ());
				_confirmChangesDialog.SetActive (true);
			}
		}

		public void OnCancel ()
		{
			_confirmChangesDialog.SetActive (false);
			// Reloads the controls from the stored options and applies them again, which reverts
			// the display to the saved video settings.
			SetVideoSettingsFromOptions();
			TryVideoSettings ();
			_videoValuesChanged = false;
			_confirmPopupActive = false;
		}

		public void OnChangesConfirm ()
		{
			_confirmChangesDialog.SetActive (false);
			_confirmPopupActive = false;
			SaveVideoSettings ();
			// Both flags are cleared so the OnClose call below takes the save-and-close branch,
			// and OnDisable does not save a second time.
			_videoValuesChanged = false;
			_valuesChanged = false;
			OnClose ();
		}

		public void OnShow ()
		{
			// Does nothing while the dialog is hidden; OnEnable reloads the video controls anyway.
			if (!gameObject.activeInHierarchy)
			{
				return;
			}

			SetVideoSettingsFromOptions();
			_videoValuesChanged = false;
		}

		// this method used to guarantee the selected option was 
		// shown even if the cursor was still over an unselected button
		public void InitForMouse ()
		{
			_closeButton.gameObject.SetActive (true);
            var customNav = new Navigation ();
            // Mode None turns off keyboard and controller navigation between the listed
            // selectables.
            customNav.mode = Navigation.Mode.None;
            for (int i = 0; i < _selectables.Count; ++i) {
				_selectables [i].navigation = customNav;
			}
		}

		public void OnVideoTabClick ()
		{
			// Skips redoing the swap when this tab is already shown.
			if (_videoTabObjs.activeInHierarchy)
			{
				return;
			}

			SwapTab (true);
		}

		public void OnAudioTabClick ()
		{
			if (_audioTabObjs.activeInHierarchy)
			{
				return;
			}

			SwapTab (false);
		}

		public void OnVsyncChanged ()
		{
			_videoValuesChanged = true;
		}

		public void OnResolutionChanged (int dropdownIndex)
		{
			_videoValuesChanged = true;
		}

		public void OnWindowedModeChanged ()
		{
			_videoValuesChanged = true;
		}

		private void SwapTab (bool videoTabActive)
		{
			_videoTabObjs.SetActive (videoTabActive);
			_audioTabObjs.SetActive (!videoTabActive);

			// Needs an Image on this same object; its sprite is the frame of the current tab.
			var frame = GetComponent<Image> ();

			// In source it used to be necessary to manually swap out
			// the Navigation mode when changing the active tab. Now
			// it's not, which is good because I'm sure navigation will
			// get lost even if we return early as we do in some places.

			// Set which tab button sprites are active so players know what tab they're in
			if (videoTabActive) {
				frame.sprite = _videoTabFrame;
				_videoTabButton.sprite = _videoTabActive;
				_audioTabButton.sprite = _audioTabDisabled;
			} else {
				frame.sprite = _audioTabFrame;
				_videoTabButton.sprite = _videoTabDisabled;
				_audioTabButton.sprite = _audioTabActive;
			}
		}

		private void TryVideoSettings ()
		{
			VideoSettingsHelper.TryVideoSettings (_vsyncToggle, _windowedModeToggle, _activeDropdown, this);
		}

		private void SetVideoSettingsFromOptions ()
		{
			VideoSettingsHelper.SetVideoSettingsFromOptions (_options, _vsyncToggle, _windowedModeToggle, _activeDropdown);
		}

		private void SaveVideoSettings ()
		{
			VideoSettingsHelper.SaveVideoSettings (_options, _vsyncToggle, _windowedModeToggle, _activeDropdown);
		}

		IEnumerator VideoChangesCountdown ()
		{
			// Ten seconds of real time; unscaled deltas are used because timeScale is 0 while this
			// dialog is enabled.
			float countdownTimer = 10.0f;
			while (_confirmPopupActive)
			{
				countdownTimer -= Time.unscaledDeltaTime;
				if (countdownTimer <= 0.0f && _confirmPopupActive)
				{
					OnCancel ();
					break;
				}
				yield return null;
			}
		}

		IEnumerator SelectFirstElement ()
		{
			// Waits one frame before selecting.
			yield return null;
			_selectables [0].Select ();
		}
	}
}
