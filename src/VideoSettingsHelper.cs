/*
 * Moves video settings between a saved Options object, the options UI controls and Unity's Screen
 * and QualitySettings. UpdateResolutionDropdown fills the resolution dropdown with "WIDTHxHEIGHT"
 * strings in reversed order, and TryVideoSettings and SaveVideoSettings parse the selected entry
 * back into numbers. Resolution changes run through a coroutine on the MonoBehaviour the caller
 * passes in, because these methods are static. A change only starts when the requested size or
 * fullscreen mode differs from the current screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace AdventureCore
{
    public class VideoSettingsHelper
    {

        public static void TryVideoSettings(Toggle _vsyncToggle, Toggle _windowedModeToggle, Dropdown _resolutionDropdown, MonoBehaviour _coroutineStarter)
        {
            if (_vsyncToggle.isOn)
            {
                QualitySettings.vSyncCount = 1;
            }
            else
            {
                QualitySettings.vSyncCount = 0;
            }

            int screenWidth;
            int screenHeight;
            // Example: the entry "1920x1080" splits on 'x' into 1920 and 1080. Fullscreen is the
            // inverse of the windowed toggle.
            string _resString = _resolutionDropdown.options[_resolutionDropdown.value].text;
            string[] words = _resString.Split('x');
            screenWidth = int.Parse(words[0]);
            screenHeight = int.Parse(words[1]);
            if (Screen.width != screenWidth || Screen.height != screenHeight || Screen.fullScreen != !_windowedModeToggle.isOn)
            {
                _coroutineStarter.StartCoroutine(SetScreenResolution(screenWidth, screenHeight, !_windowedModeToggle.isOn));
            }
        }

        public static void SetVideoSettingsFromOptions(Options _options, Toggle _vsyncToggle, Toggle _windowedModeToggle, Dropdown _resolutionDropdown)
        {
            _vsyncToggle.isOn = _options.VsyncOn;
            _windowedModeToggle.isOn = _options.WindowedMode;
            UpdateResolutionDropdown(_options, _resolutionDropdown);
        }


        public static void SaveVideoSettings(Options _options, Toggle _vsyncToggle, Toggle _windowedModeToggle, Dropdown _resolutionDropdown)
        {
            // Windowed mode is saved from the actual screen state rather than the toggle, while
            // vsync and resolution come from the controls.
            _options.WindowedMode = (!Screen.fullScreen);
            _options.VsyncOn = _vsyncToggle.isOn;

            int screenWidth;
            int screenHeight;
            string _resString = _resolutionDropdown.options[_resolutionDropdown.value].text;
            string[] words = _resString.Split('x');
            screenWidth = int.Parse(words[0]);
            screenHeight = int.Parse(words[1]);
            _options.ScreenWidth = screenWidth;
            _options.ScreenHeight = screenHeight;
        }

        public static void ApplyVideoSettings(Options _options, MonoBehaviour _coroutineStarter)
        {
            if (_options.VsyncOn)
            {
                QualitySettings.vSyncCount = 1;
            }
            else
            {
                QualitySettings.vSyncCount = 0;
            }

            int requestedScreenWidth = _options.ScreenWidth, requestedScreenHeight = _options.ScreenHeight;
            // A zero width or height means no resolution is stored, so the highest listed one is
            // used. If none is listed, both values stay zero and no resolution change is made.
            if (requestedScreenHeight == 0 || requestedScreenWidth == 0)
            {
                GetHighestAvailableResolution(out requestedScreenWidth, out requestedScreenHeight);
            }
            if (requestedScreenWidth != 0 && requestedScreenHeight != 0)
            {
                if (Screen.width != requestedScreenWidth || Screen.height != requestedScreenHeight || Screen.fullScreen != !_options.WindowedMode)
                {
                    _coroutineStarter.StartCoroutine(SetScreenResolution(requestedScreenWidth, requestedScreenHeight, !_options.WindowedMode));
                }
            }
        }

        private static IEnumerator SetScreenResolution(int desiredWidth, int desiredHeight, bool fullscreen)
        {
            // The resolution is set a frame after the call, and letterboxing is refreshed a frame
            // after that, since Screen.width and Screen.height may not report a new resolution in
            // the same frame.
            yield return null;
            Screen.SetResolution(desiredWidth, desiredHeight, fullscreen);
            yield return null;
            UpdateLetterboxing();
        }

        public static void UpdateLetterboxing()
        {
            Letterboxing[] letterboxers = Object.FindObjectsOfType<Letterboxing>();
            if (letterboxers != null && letterboxers.Length > 0)
            {
                foreach (Letterboxing lb in letterboxers)
                {
                    lb.UpdateLetterboxing();
                }
            }
        }

        private static void GetHighestAvailableResolution(out int screenWidth, out int screenHeight)
        {
            screenHeight = 0;
            screenWidth = 0;

            foreach (Resolution res in Screen.resolutions)
            {
                // A resolution replaces the running choice when either dimension is larger. For
                // example, 1280x720 followed by 1920x1080 yields 1920x1080. With no resolutions,
                // both outputs stay 0.
                if (res.width > screenWidth || res.height > screenHeight)
                {
                    screenWidth = res.width;
                    screenHeight = res.height;
                }
            }
        }

        private static void UpdateResolutionDropdown(Options _options, Dropdown _resolutionDropdown)
        {
            List<Resolution> filteredResolutions = new List<Resolution>();
            foreach (Resolution res in Screen.resolutions)
            {
                // Entries that differ only in refresh rate collapse into one, and the first one
                // seen is kept.
                TryAddResolution(filteredResolutions, res);
            }

            _resolutionDropdown.ClearOptions();
            List<string> resOptions = new List<string>();
            int matchedResIndex = -1, currentResIndex = -1;
            foreach (Resolution res in filteredResolutions)
            {
                resOptions.Add(res.width + "x" + res.height);
                if (_options.ScreenWidth == res.width && _options.ScreenHeight == res.height)
                {
                    // Positions are stored as the list count after adding, which makes them
                    // one-based, before the list is reversed.
                    matchedResIndex = resOptions.Count;
                }
                if (Screen.width == res.width && Screen.height == res.height)
                {
                    currentResIndex = resOptions.Count;
                }
            }
            resOptions.Reverse();

            // Convert list indeces to dropdown indeces
            if (matchedResIndex == -1)
            {
                if (currentResIndex != -1)
                {
                    // A one-based position p in the unreversed list of n entries lands at dropdown
                    // index n - p after the reverse. For example, with 3 entries the first (p = 1)
                    // becomes index 2. The saved resolution is preferred over the current screen
                    // size.
                    matchedResIndex = resOptions.Count - currentResIndex;
                }
            }
            else
            {
                matchedResIndex = resOptions.Count - matchedResIndex;
            }

            _resolutionDropdown.AddOptions(resOptions);
            // If neither the saved nor the current resolution is found, the dropdown keeps its
            // existing value.
            if (matchedResIndex != -1)
            {
                _resolutionDropdown.value = matchedResIndex;
            }
            _resolutionDropdown.RefreshShownValue();
        }

        private static void TryAddResolution(List<Resolution> resolutionList, Resolution resolutionToAdd)
        {
            foreach (Resolution res in resolutionList)
            {
                if (res.width == resolutionToAdd.width && res.height == resolutionToAdd.height)
                {
                    // This resolution already exists.
                    return;
                }
            }
            resolutionList.Add(resolutionToAdd);
        }

    }
}
