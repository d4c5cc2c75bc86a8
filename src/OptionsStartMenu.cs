using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace AdventureCore
{
	public class OptionsStartMenu : MonoBehaviour
	{
		[SerializeField]
		UnityEngine.UI.Toggle _soundOnToggle;

		[SerializeField]
		Slider _musicVolumeSlider;

		[SerializeField]
		Slider _effectsVolumeSlider;

		[SerializeField]
		UnityEngine.UI.Toggle _vsyncToggle;

		[SerializeField]
		UnityEngine.UI.Toggle _windowedModeToggle;

		[SerializeField]
		Dropdown _resolutionDropdown;

		[SerializeField]
		GameObject _closeButton;

		private Options _options;
		private List<Selectable> _selectables = new List<Selectable> ();

		[SerializeField]
		GameObject _optionsGO;

		[SerializeField]
		Sprite _audioTabFrame;

		[SerializeField]
		GameObject _audioTabObjs;

		[SerializeField]
		Sprite _videoTabFrame;
		public Image _videoTabButton;
		public Sprite _videoTabActive;
		public Sprite _videoTabDisabled;
		public Image _audioTabButton;
		public Sprite _audioTabActive;
		public Sprite _audioTabDisabled;

		[SerializeField]
		GameObject _videoTabObjs;

		[SerializeField]
		private Animator _mainMenuAnimator;

		[SerializeField]
		private GameObject _confirmChangesDialog;

		private bool _valuesChanged;
		private bool _videoValuesChanged;
		private bool _confirmPopupActive;
		private float firstChangeTime = -1f;
		private float lastSliderBlipPlayedAt = -1f;

		public float blipThreshold = 0.01f;

		[SerializeField]
		private AudioClip _effectsSliderBlip;

		void Awake ()
		{
			// This is a list of navigatable UI elements, in the order in
			// which they should be navigated. For now we aren't supporting
			// setting selectOnLeft/selectOnRight.
			_selectables.Add (_soundOnToggle.GetComponent<Selectable> ());
			// Only these three controls take part in gamepad navigation. The video controls are
			// not in the cycle.
			_selectables.Add (_musicVolumeSlider.GetComponent<Selectable> ());
			_selectables.Add (_effectsVolumeSlider.GetComponent<Selectable> ());
			// Found by clone name. If the prefab is renamed, OnClose has nothing to destroy.
			_optionsGO = GameObject.Find ("OptionsDialogSwitcher(Clone)");
		}

		void Start ()
		{
			// _options is set before the controls are filled in, because the change handlers write
			// into it.
			_options = GameManager.instance._saveManager.Options;
			_soundOnToggle.isOn = _options.SoundOn;
			_musicVolumeSlider.interactable = _options.SoundOn;
			_effectsVolumeSlider.interactable = _options.SoundOn;
			_musicVolumeSlider.value = _options.MusicVolume;
			_effectsVolumeSlider.value = _options.EffectsVolume;

			SetVideoSettingsFromOptions();

			// In case we're going from an external context to Play,
			// just init the navigation to default.
			InitForMouse ();
		}

		private void OnEnable ()
		{
			// Resets the flags on each showing, so OnDisable saves only changes made while the
			// menu was open this time.
			_valuesChanged = false;
			_videoValuesChanged = false;
		}

		private void OnDisable ()
		{
			// Clears the selection and saves audio changes. Video changes are saved only through
			// OnChangesConfirm.
			if (EventSystem.current != null) {
				EventSystem.current.SetSelectedGameObject (null);
			}

			if (_valuesChanged) {
				SaveOptions ();
			}
		}

		public void SaveOptions ()
		{
			if (GameManager.instance != null) {
				if (GameManager.instance.AudioSourceManager != null) {
					GameManager.instance.AudioSourceManager.VolumeChange ();
				}

				if (GameManager.instance.MusicManager != null) {
					GameManager.instance.MusicManager.VolumeChange ();
				}

				if (GameManager.instance._saveManager != null) {
					GameManager.instance._saveManager.SaveOptions ();
				}
			}
		}

		public void SoundOnToggleChanged () {
			_options.SoundOn = _soundOnToggle.isOn;
			// Mutes or unmutes at once instead of waiting for a save.
			AudioListener.volume = _options.SoundOn ? 1 : 0;
			_musicVolumeSlider.interactable = _options.SoundOn;
			_effectsVolumeSlider.interactable = _options.SoundOn;
			_valuesChanged = true;
		}

		public void MusicVolumeSliderChanged () {
			_valuesChanged = true;
			_options.MusicVolume = _musicVolumeSlider.value;
		}

		public void EffectsVolumeSliderChanged () {
			// Set once for the lifetime of this component and never reset.
			if (firstChangeTime < 0.0f) {
				// Not sure why, but the first slider change event
				// triggered doesn't respect the blipThreshold.
				// I think it might have something to do with how
				// it's initialized or how the values are rounded.
				firstChangeTime = Time.time;
			}
			_valuesChanged = true;
			_options.EffectsVolume = _effectsVolumeSlider.value;
		}

		/// <summary>
		/// When video changes are pending, they are applied on trial and a confirm dialog opens
		/// with a 10-second countdown. Otherwise options are saved and the main menu is shown.
		/// </summary>
		public void OnClose () {
			if (!_videoValuesChanged) {
				SaveOptions ();
				Destroy(_optionsGO);
				_mainMenuAnimator.SetTrigger("Show Main Menu");
			} else {
				TryVideoSettings ();
				_confirmPopupActive = true;
				StartCoroutine (VideoChangesCountdown ());
				_confirmChangesDialog.SetActive (true);
			}
		}

		public void OnCancel () {
			_confirmChangesDialog.SetActive (false);
			// Restores the controls from the saved options, then applies them to undo the trial
			// video settings.
			SetVideoSettingsFromOptions();
			TryVideoSettings ();
			_videoValuesChanged = false;
			_confirmPopupActive = false;
		}

		public void OnChangesConfirm () {
			_confirmChangesDialog.SetActive (false);
			_confirmPopupActive = false;
			SaveVideoSettings ();
			_videoValuesChanged = false;
			_valuesChanged = false;
			// Both flags are cleared first, so OnClose takes the save-and-exit branch instead of
			// reopening the dialog.
			OnClose ();
		}

		public void OnShow ()
		{
			if (!gameObject.activeInHierarchy)
			{
				return;
			}

			SetVideoSettingsFromOptions();
			_videoValuesChanged = false;
		}

		public void PlayEffectsSliderBlip ()
		{
			// No blip plays within 0.01 seconds of the first change.
			if (Time.time < firstChangeTime + 0.01f) {
				// HACK
				// Because of what I mentioned above, we're starting our
				// blip checks at an offset of the first change time.
				return;
			}

			// HACK: Slider value isn't updated until the next frame, so we're checking it and saving it in
			// here. blipThreshold lets us play blips for the first couple and not play them at all after.
			if (lastSliderBlipPlayedAt < 0 || Mathf.Abs(_effectsVolumeSlider.value - lastSliderBlipPlayedAt) > blipThreshold) {
				// The -1 start value makes the first blip always play. After that the value must
				// move more than blipThreshold from the last blip. With 0.01, a blip at 0.50 is
				// followed only by a value above 0.51 or below 0.49.
				lastSliderBlipPlayedAt = _effectsVolumeSlider.value;
				GameManager.instance.PlayWorldSound(_effectsSliderBlip);
			}
		}

		public void OnVideoTabClick ()
		{
			// Clicking the tab that is already shown does nothing.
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

			// The frame Image sits on this same GameObject.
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

		// these next two methods are used for mousing over/up/downing back and forth:
		public void InitForGamePad ()
		{
			_closeButton.SetActive (false);

			var customNav = new Navigation ();
			customNav.mode = Navigation.Mode.Explicit;
			for (int i = 0; i < _selectables.Count; ++i) {
				// Navigation wraps around. With three controls, up from index 0 goes to 2, and
				// down from 2 goes to 0.
				customNav.selectOnUp = _selectables [i == 0 ? _selectables.Count - 1 : i - 1];
				customNav.selectOnDown = _selectables [i == _selectables.Count - 1 ? 0 : i + 1];
				_selectables [i].navigation = customNav;
			}

			EventSystem.current.SetSelectedGameObject (null);
			// Selection is cleared now and the first control is selected on the next frame.
			StartCoroutine (SelectFirstElement ());
		}

		// this method used to guarantee the selected option was 
		// shown even if the cursor was still over an unselected button
		public void InitForMouse ()
		{
			_closeButton.SetActive (true);
			var customNav = new Navigation ();
			// Mode.None turns off keyboard and gamepad navigation between the controls.
			customNav.mode = Navigation.Mode.None;
			for (int i = 0; i < _selectables.Count; ++i) {
				_selectables [i].navigation = customNav;
			}
		}

		private void TryVideoSettings ()
		{
			VideoSettingsHelper.TryVideoSettings (_vsyncToggle, _windowedModeToggle, _resolutionDropdown, this);
		}

		private void SetVideoSettingsFromOptions ()
		{
			VideoSettingsHelper.SetVideoSettingsFromOptions (_options, _vsyncToggle, _windowedModeToggle, _resolutionDropdown);
		}

		private void SaveVideoSettings ()
		{
			VideoSettingsHelper.SaveVideoSettings (_options, _vsyncToggle, _windowedModeToggle, _resolutionDropdown);
		}

		IEnumerator SelectFirstElement ()
		{
			yield return null;
			_selectables [0].Select ();
		}

		IEnumerator VideoChangesCountdown ()
		{
			float countdownTimer = 10.0f;
			// Ends as soon as confirm or cancel clears _confirmPopupActive. If 10 seconds pass
			// first, the changes are reverted through OnCancel.
			while (_confirmPopupActive)
			{
				countdownTimer -= Time.deltaTime;
				if (countdownTimer <= 0.0f && _confirmPopupActive)
				{
					OnCancel ();
					break;
				}
				yield return null;
			}
		}
	}
}
