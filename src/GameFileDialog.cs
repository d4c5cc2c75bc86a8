/*
 * Lists save files newest first as toggle entries and tracks which one is selected. With
 * _actOneLoad it shows episode-one saves; otherwise it shows regular saves plus autosaves. Init
 * runs on enable once GameManager exists, or else in Start, and rebuilds the list; OnDisable hides
 * the entries and detaches their listeners, so each enable starts fresh. Selecting an entry stores
 * its file name and info in protected fields and enables the action and delete buttons; OnDelete
 * removes the selected file and rebuilds.
 */
using AdventureCore;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace AdventureCore
{
[RequireComponent(typeof(ToggleGroup))]
public class GameFileDialog : MonoBehaviour
{
	[SerializeField]
	protected bool _actOneLoad;

	[SerializeField]
	protected Button _actionButton;

	[SerializeField]
	private SaveGameDialogEntry _entryPrefab;

	[SerializeField]
	public Button _deleteButton;

	[SerializeField]
	public Transform _entryContainer;

	private ScrollRect _entryListScrollRect;

	protected ToggleGroup _toggleGroup;

	protected string _fileNameBase;

	protected SaveManager.SavedFileData _fileInfo;
	protected int _numSavedGames;

	private bool _initialized;
	private string timeFormat = "HH:mm - MM/dd/yy";

	/// <summary>
	/// Entry objects are reused across rebuilds; new ones are instantiated only when there are more
	/// saves than entries.
	/// </summary>
	protected List<SaveGameDialogEntry> _entries = new List<SaveGameDialogEntry>();

	protected virtual void OnEnable()
	{
		if (GameManager.instance != null)
		{
			Init();
		}
	}

	protected virtual void Start()
	{
		if (!_initialized)
		{
			Init();
		}
	}

	protected virtual void Init()
	{
		_toggleGroup = GetComponent<ToggleGroup>();
		_entryListScrollRect = GetComponentInChildren<ScrollRect>();

		PopulateSaveList();

		_initialized = true;
	}

	protected virtual void OnDisable()
	{
		ClearSaveList();
	}

	private void PopulateSaveList()
	{
		_fileNameBase = null;
		_fileInfo = null;

		_actionButton.interactable = false;
		_deleteButton.interactable = false;

		// files and fileDates are parallel: the i-th date belongs to the i-th file, so autosaves
		// and their timestamps are appended in the same order.
		List<SaveManager.SavedFileData> files = _actOneLoad ? GameManager.instance._saveManager.GetEp1SaveList() : GameManager.instance._saveManager.GetSaveFiles();

		if (!_actOneLoad)
		{
			files.AddRange(GameManager.instance._saveManager.GetAutosaveFiles());
		}

		DateTime[] fileDates = _actOneLoad ? GameManager.instance._saveManager.GetEp1TimeStamps() : GameManager.instance._saveManager.GetTimeStamps();

		if (!_actOneLoad)
		{
			List<DateTime> datesList = new List<DateTime>(fileDates);
			DateTime[] autoSaveDates = GameManager.instance._saveManager.GetAutosaveTimeStamps();
			datesList.AddRange(autoSaveDates);
			fileDates = datesList.ToArray();
		}

		// DescendedDateComparer makes the enumeration run from newest to oldest.
		SortedList<DateTime, SaveManager.SavedFileData> sorted = new SortedList<DateTime, SaveManager.SavedFileData>(new DescendedDateComparer());

		//ensure unique date key by padding by 1 ms until not colliding
		for (int i = 0; i < files.Count; ++i)
		{
			while (sorted.ContainsKey(fileDates[i]))
			{
				// Example: two saves stamped at the same millisecond become keys t and t + 1 ms,
				// so both are kept.
				fileDates[i] = fileDates[i].AddMilliseconds(1);
			}

			sorted.Add(fileDates[i], files[i]);
		}

		_numSavedGames = sorted.Count;

		var dictionaryEnumerator = sorted.GetEnumerator();
		var i2 = 0;
		// Existing entries are filled first; they already belong to the toggle group, so only the
		// listener is added back.
		for (; i2 < _entries.Count && dictionaryEnumerator.MoveNext(); ++i2)
		{
			var entry = _entries[i2];
			entry.gameObject.SetActive(true);
			// Slot numbers follow sorted position, so the newest save is Save Slot 1.
			entry.SaveSlotText = "Save Slot " + (i2 + 1);
			entry.Text = dictionaryEnumerator.Current.Value.SaveFilename;
			entry.TimeStamp = dictionaryEnumerator.Current.Key.ToString(timeFormat);
			entry.EntryInfo = dictionaryEnumerator.Current.Value;

			// parse and set scene preview for this entry
			CrystalGameState TryLoadedGameState = GameManager.instance._saveManager.GetParsedFiles(entry.Text, dictionaryEnumerator.Current.Value.IsAutosave);
			entry.PreviewImg = GetBackgroundFromScene(TryLoadedGameState);

			entry.Toggle.onValueChanged.AddListener(OnSelectionChanged);
		}

		// Only when every existing entry was used can saves remain; if saves ran out first, the
		// leftover entries stay hidden as ClearSaveList left them.
		if (i2 == _entries.Count)
		{
			//add as many new entries as we need
			while (dictionaryEnumerator.MoveNext())
			{
				SaveGameDialogEntry newEntry = GameObject.Instantiate(_entryPrefab);
				_entries.Add(newEntry);
				// Passing false keeps the prefab's local layout values instead of its world
				// position.
				newEntry.transform.SetParent(_entryContainer, false);

				newEntry.SaveSlotText = "Save Slot " + (i2 + 1);
				newEntry.Text = dictionaryEnumerator.Current.Value.SaveFilename;
				newEntry.TimeStamp = dictionaryEnumerator.Current.Key.ToString(timeFormat);
				newEntry.EntryInfo = dictionaryEnumerator.Current.Value;

				// parse and set scene preview for this entry
				CrystalGameState TryLoadedGameState = GameManager.instance._saveManager.GetParsedFiles(newEntry.Text, dictionaryEnumerator.Current.Value.IsAutosave);
				newEntry.PreviewImg = GetBackgroundFromScene(TryLoadedGameState);

				newEntry.Toggle.group = _toggleGroup;
				newEntry.Toggle.onValueChanged.AddListener(OnSelectionChanged);

				++i2;
			}
		}

		StartCoroutine(ForceScrollToTop());
	}

	// Grab the background for the scene the save was made in
	private Sprite GetBackgroundFromScene(CrystalGameState gameState)
	{
		Editor.LevelToBackgrounds _sceneNameToBackgrounds = GameManager.instance._staticDataManager.SceneNameToBackgrounds;
		// Act-one saves and states that could not be parsed get the default sprite.
		if (!_actOneLoad && gameState != null)
		{
			// get the scene name
			string _sceneName = gameState.Parties[gameState.CurrentParty].Leader.Scene;
            // iterate the mapping for the scene name
            for (int i = 0; i < _sceneNameToBackgrounds.levelBackgrounds.Length; i++)
            {
                // The first mapping for the leader's scene whose condition holds in the saved
                // state wins, so mapping order decides between variants.
                if (_sceneNameToBackgrounds.levelBackgrounds[i].LevelName == _sceneName && _sceneNameToBackgrounds.levelBackgrounds[i].backgroundConditional.IsSatisfiedInGameState(gameState))
                {
                    return _sceneNameToBackgrounds.levelBackgrounds[i].LevelBackground;
                }
            }
		}
		return _sceneNameToBackgrounds.defaultSprite;
	}

	private void ClearSaveList()
	{
		// OnDisable can run before Init, so the group may still need to be fetched.
		if (_toggleGroup == null)
		{
			_toggleGroup = GetComponent<ToggleGroup>();
		}

		_toggleGroup.SetAllTogglesOff(true);

		foreach (var entry in _entries)
		{
			entry.Toggle.isOn = false;
			entry.gameObject.SetActive(false);
			// Listeners are removed here because PopulateSaveList adds them again, which would
			// otherwise stack duplicates.
			entry.Toggle.onValueChanged.RemoveListener(OnSelectionChanged);
		}
	}

	public virtual void OnSelectionChanged(bool value)
	{
		if (!value)
		{
			// value was turned off, no action
			return;
		}

		_fileNameBase = null;
		_fileInfo = null;
		// The first entry whose toggle is on becomes the selection; if none is on, both fields
		// stay null and the buttons keep their state.
		foreach (var entry in _entries)
		{
			if (entry.Toggle.isOn)
			{
				_fileNameBase = entry.Text;
				_fileInfo = entry.EntryInfo;

				_actionButton.interactable = true;
				_deleteButton.interactable = true;
				break;
			}
		}
	}

	public void OnDelete()
	{
		if (_fileNameBase == null || _fileNameBase.Length == 0)
		{
			// Nothing selected, bail out
			return;
		}

		GameManager.instance._saveManager.DeleteSaveFile(_fileNameBase, _fileInfo.IsAutosave);
		ClearSaveList();
		// Rebuilding clears the selection and disables both buttons until a new entry is chosen.
		PopulateSaveList();
	}

	private IEnumerator ForceScrollToTop()
	{
		// One frame passes so the scroll view has laid out the new entries; a normalized value of
		// 1 is the top.
		yield return null;

		_entryListScrollRect.verticalScrollbar.value = 1f;
		_entryListScrollRect.verticalNormalizedPosition = 1.0f;
	}

	public class DescendedDateComparer : IComparer<DateTime>
	{
		public int Compare(DateTime x, DateTime y)
		{
			int ret = Comparer<DateTime>.Default.Compare(x, y);
			// Negating the default comparison puts later dates first.
			return 0 - ret;
		}
	}
}
}
