/*
 * Keeps the game's save data on disk and in memory: gzip-compressed JSON saves in a Saves folder
 * and an Autosaves subfolder, a JSON options file, an in-memory checkpoint snapshot, and import of
 * values from Episode 1 save files. Saving freezes live state into the shared _gameState through
 * the DynamicDataManager and writes it on a worker thread that is joined at once. Loading reads
 * the file into a fresh CrystalGameState, then stops sequences and melts that state back into the
 * game through GameManager. A coroutine started in Start counts down the autosave timer and calls
 * DoAutosave, which keeps a newest-first list of at most five autosaves. While a checkpoint
 * snapshot exists, saves write that snapshot instead of the live state and the usual
 * exploring-only save limits are lifted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

using System.IO;
using System.IO.Compression;
using System.Text;
using System;
using System.Threading;
using System.Linq;
using System.Text.RegularExpressions;

namespace AdventureCore
{public class SaveManager : MonoBehaviour
{
	/// <summary>
	/// Describes one save on disk: its name without folder or ".sav", and whether it lives in the
	/// Autosaves folder, which LoadGame and DeleteSaveFile use to pick the path.
	/// </summary>
	public class SavedFileData
	{
		public string SaveFilename;
		public bool IsAutosave;
	}
	
	/// <summary>
	/// Reused by every SaveGame and CreateCheckpointSave call: FreezeGameState fills it by ref
	/// before it is turned into JSON.
	/// </summary>
	CrystalGameState _gameState = new CrystalGameState();
	[SerializeField]
	Ep1LoadData ep1LoadData = new Ep1LoadData();

	public CrystalGameState GameState {
		get {
			return _gameState;
		}
	}

	/// <summary>
	/// Seconds left until the next autosave; it only counts down while _autosaveTimerRunning is
	/// set, and an autosave fires once it drops below zero.
	/// </summary>
	float _autosaveTimer = -1;
    const string saveExtension = ".sav";
    const string savePattern = "*.sav";
	const string cAutosavePrefix = "AUTOSAVE - ";
	const string cQuicksavePrefix = "QUICKSAVE - ";
	string _optionsFilename;
	string _savePath;
	string _autosavePath;
	string _ep1SaveLocation;

	Episode1SaveLoader _ep1SaveLoader = new Episode1SaveLoader();
	/// <summary>
	/// Autosave names with the newest at index 0; DoAutosave inserts at the front and removes from
	/// the end.
	/// </summary>
	List<string> _autosaveList = new List<string>();
    bool _autosaveTimerRunning = false;
    /// <summary>
    /// Set after a load so that the next DoAutosave call returns without saving.
    /// </summary>
    bool _skipNextAutosave = false;

	const int cMaxNumAutosaves = 5;
	const float cTimeBetweenAutosaves = 600; //10 mins

	/// <summary>
	/// False only while SaveGame is writing; set true again when it finishes and at the start of
	/// each load.
	/// </summary>
	bool _gameStateSaved = false;
	public bool GameStateSaved {
		get {
			return _gameStateSaved;
		}
		set {
			_gameStateSaved = value;
		}
	}

	Options _options;
	public Options Options {
		get{ return _options; }
	}

    //This isn't a good way to store hard-coded data, but I'm already so close to release
    public TextAsset DefaultAct1SaveData;
    public CounterData LoadedDefaultAct1SaveCounter;

	void Awake () 
	{ 
		// The Episode 1 folder is found as a sibling of this game's persistent data folder, and
		// its saves are scanned once here.
		_ep1SaveLocation = Directory.GetParent(Application.persistentDataPath) + "/Hiveswap Episode 1/Saves/"; 
		_optionsFilename = Application.persistentDataPath + "/Options.json";
		_savePath = Application.persistentDataPath + "/Saves/";
		_autosavePath = _savePath + "/Autosaves/";

		_ep1SaveLoader.LoadEpisode1Saves(_ep1SaveLocation);
	}

	void Start()
	{
		// GenerateAutosaveList calls GetAutosaveFiles, which creates both save folders, so
		// SaveGame's File.Create later finds its folder in place.
		GenerateAutosaveList();
		StartCoroutine(AutosaveCoroutine());
	}

	//this gets a usable file name and such
	public string GetSavePath(string fileName)
	{
		return _savePath + fileName + saveExtension;
	}

	public string GetAutosavePath(string fileName)
	{
		return _autosavePath + fileName + saveExtension;
	}

	//Episode 1 save files
	public List<SavedFileData> GetEp1SaveList()
	{
		// Only names are copied; IsAutosave stays false for Episode 1 entries.
		var cleanList = _ep1SaveLoader.GetEpisode1SaveListClean();
		List<SavedFileData> realFiles = new List<SavedFileData>();
		foreach (var file in cleanList)
		{
			var data = new SavedFileData();
			data.SaveFilename = file;
			realFiles.Add(data);
		}
		return realFiles;
	}

	/// <summary>
	/// A checkpoint exists exactly when its JSON string is non-empty; ClearCheckpointSave sets it
	/// to null.
	/// </summary>
	public bool HasCheckpointSave() {
		return !string.IsNullOrEmpty(_checkpointSaveJson);
	}

	public void ContinueFromLastSave() {
		// Options.LastSave and IsAutosave are written by SaveGame, so this reloads whichever save
		// was written last.
		LoadGame(Options.LastSave, Options.IsAutosave);
	}

    public void ResetAutosaveTimer() {
        // Restarts the full ten-minute countdown, e.g. the timer goes from -0.2 back to 600.
        _autosaveTimer = cTimeBetweenAutosaves;
        _autosaveTimerRunning = true;
    }

    public void StopAutosaveTimer() {
        _autosaveTimerRunning = false;
    }

    public bool IsAutosaveTimerRunning() {
        return _autosaveTimerRunning;
    }

	//Loading Save File
	public void LoadGame(string fileName, bool isAutosave)
	{
		// Static values are reset and GameStateSaved is set before the file check, so they change
		// even when the file is missing.
		GameManager gm = GameManager.instance;

		GameStateSaved = true;
		gm._staticDataManager.InitializeValues();
		CrystalGameState loadedGameState = new CrystalGameState ();
		// Quicksaves also live in the Autosaves folder, so DoQuickload passes true here.
		string fullPath = _savePath + fileName + saveExtension;
		if (isAutosave) {
			fullPath = _autosavePath + fileName + saveExtension;
		}
			
		if (File.Exists(fullPath)) 
		{
			string savedState = "";
			// The thread writes savedState and loadedGameState through the closure; Join below
			// makes the caller wait, so both are complete before they are read.
			Thread loadThread =	new Thread(new ParameterizedThreadStart ((o) => {
				try
				{
					using (FileStream fs = File.OpenRead(fullPath))
					{
						using (MemoryStream ms = new MemoryStream())
						{
							using (GZipStream gz = new GZipStream(fs, CompressionMode.Decompress))
							{
								CopyTo(gz, ms);
								savedState = Encoding.UTF8.GetString(ms.ToArray());
							}
						}

					}

					//rebuild the object
					JsonUtility.FromJsonOverwrite(savedState, loadedGameState);
				}
				catch(Exception e)
				{
					savedState = null;
					Debug.LogError("Failed to read Save Game from " + fileName + ": " + e);
				}
			}
			));
			loadThread.Start();
			loadThread.Join();

			// A read or parse failure sets savedState to null, and an empty file leaves it empty;
			// either way nothing in the running game is changed.
			if (string.IsNullOrEmpty(savedState))
			{
				return;
			}

            //NOTE: This needs to happen before we melt the game state because when we melt custom scenes loaded may set a checkpoint
            ClearCheckpointSave();
            
			// The timer restarts at 600 seconds and the skip flag makes the next autosave call
			// return without saving.
			ResetAutosaveTimer();
			_skipNextAutosave = true;
			GameManager.instance.StopAllActiveSequences();

            //There's a timing issue where we need to call this before melting, but not after
            if (SceneManager.instance != null)
                SceneManager.instance.ExitSceneCleanup();

            // The new state goes into the game only after sequences are stopped and any checkpoint
            // is cleared; the HUD calls that follow refresh the UI from it.
            GameManager.instance.MeltGameState(ref loadedGameState);
			
			//dirty fix for when audio volume starts off at...idk
			GameManager.instance.MusicManager.VolumeChange();
			
			//close court record
			GameManager.instance.Hud.CloseCourtRecord();
			
			//dirty fix for chittr offset
			GameManager.instance.Hud.SetConvoZoomOffset(Vector3.zero);
			
			//dirty fix for Chittr Open
			GameManager.instance.Hud.DeactivateChittr();
			
			//dirty fix for loading UI
			GameManager.instance.Hud.UpdateInventory();
			GameManager.instance.Hud.UpdateAbilities();
			GameManager.instance.Hud.UpdateDevices();
			GameManager.instance.Hud.LoadChittrHistory();

			
		}
		else
		{
			Debug.LogError("File \"" + fullPath + "\" doesn't exist.");
		}
	}   

	//Loading and Saving Options
	public void LoadOptions()
	{
		//load in a file
		_options = new Options ();
			
		// A missing file keeps the defaults from new Options(); sound volume is only applied when
		// a file was parsed.
		if(File.Exists(_optionsFilename))
		{
			try
			{
				//parse the file
				JsonUtility.FromJsonOverwrite(File.ReadAllText(_optionsFilename),_options);
				//set options and audio
				AudioListener.volume = _options.SoundOn ? 1 : 0;
			}
			catch(Exception e)
			{
				Debug.LogError("Failed to read Options: " + e);
			}
		}
	}

	public void SaveOptions()
	{
		string options = JsonUtility.ToJson (_options);
		//write to file
		try
		{
			// The whole file is overwritten each time; a failed write is logged and the in-memory
			// options stay as they are.
			File.WriteAllText (_optionsFilename, options);
		}
		catch(Exception e)
		{
			Debug.LogError("Failed to write Options: " + e);
		}
	}

	//Saving

	public void DoAutosave(DynamicDataManager dynamicData)
	{
		// The skip flag is spent by one call, after which autosaves proceed normally.
		if (_skipNextAutosave) {
			_skipNextAutosave = false;
			return;
		}

		string autosaveString = cAutosavePrefix + DateTime.Now.ToString("yyyy-MM-dd HH.mm.ss");
        // With a checkpoint, only the first autosave since CreateCheckpointSave writes a file;
        // later calls only restart the timer.
        bool shouldDoSave = true;

        //Do not do an autosave if we've autosaved once at this checkpoint already
        if (HasCheckpointSave() && _checkpointSaveAutosaved) {
            shouldDoSave = false;
        }
        
        if (shouldDoSave) {
			// At five entries the oldest, the last one, is deleted from disk and list before the
			// new one goes in front, so the count stays at five: 5, then 4, then 5.
			if (_autosaveList.Count >= cMaxNumAutosaves) {
				//overrite last save. delete from file.
				string fileToOverwrite = _autosaveList[_autosaveList.Count-1];
				DeleteSaveFile(fileToOverwrite, true);
				_autosaveList.Remove(fileToOverwrite);
			}
            if(HasCheckpointSave()) {
                _checkpointSaveAutosaved = true;
            }
            // Names carry the time to the second, so two autosaves in the same second write the
            // same file.
            SaveGame(autosaveString, dynamicData, true);
            //add to autosave file.
            _autosaveList.Insert(0, autosaveString);
            
        }
		ResetAutosaveTimer();
	}

	//quicksave logic
	string _quicksaveName;
	string _checkpointSaveJson;
    bool _checkpointSaveAutosaved = false;
    
	public void DoQuicksave()
	{
		SceneManager sceneManager = SceneManager.instance;
		// Quicksaves need a scene and no saving block; without a checkpoint they also need explore
		// mode and a hero who can move.
		if (sceneManager == null) return;

		if (sceneManager.BlockSaving) return;

        //Special cases for checkpoint saving
        if (!HasCheckpointSave()) {
            //Can't save during convos
            if (GameManager.instance.Hud.State != HudState.Explore) return;

            //Can't save when there's a blocking cutscene
            if (sceneManager.CurrentHero != null && !sceneManager.CurrentHero.CanMove) return;
        }

        string quicksaveString = cQuicksavePrefix + DateTime.Now.ToString("yyyy-MM-dd HH.mm.ss");

		bool deletePreviousQuicksaveAfterwards = false;
		// A new name means the earlier quicksave file is deleted after the new one is written;
		// with the same name, from a quicksave in the same second, the file is just overwritten.
		if (quicksaveString != _quicksaveName) {
			deletePreviousQuicksaveAfterwards = true;
		}

		// Quicksaves go to the Autosaves folder, where GenerateAutosaveList finds them again by
		// their prefix.
		SaveGame (quicksaveString, GameManager.instance._dynamicDataManager, true);

		if (deletePreviousQuicksaveAfterwards) {
			//remove old quicksave
			DeleteSaveFile(_quicksaveName,true);
		}

		_quicksaveName = quicksaveString;
	}

	public void DoQuickload() {
        if (SceneWrangler.instance.IsSceneChangeInProgress()) return;

        if(SceneWrangler.instance.IsFadeInProgress()) return;

		// Only the most recent quicksave is tracked, either from this session or found at startup.
		if (!string.IsNullOrEmpty (_quicksaveName)) {
			LoadGame (_quicksaveName, true);
		}
    }


	//serialize an object and save to file
	public void SaveGame(string fileName, DynamicDataManager _dynamicData, bool isAutosave)
	{
		// The freeze runs even when the checkpoint JSON is written instead.
		_dynamicData.FreezeGameState(ref _gameState);

		string stateJson;
        // While a checkpoint exists, the state frozen at CreateCheckpointSave is what reaches
        // disk, not the current state.
        if(!HasCheckpointSave()) { 
		    stateJson = JsonUtility.ToJson (_gameState);
        } else {
            stateJson = _checkpointSaveJson;
        }
		
		GameStateSaved = false;
		// The thread is joined right after it starts, so SaveGame blocks the caller until the file
		// is written.
		Thread newThread = new Thread (new ParameterizedThreadStart((o)=>{

			//compress and save
			using 
				(MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(stateJson)))
			{
				string path = GetSavePath(fileName);
				if (isAutosave) {
					path = GetAutosavePath(fileName);
				}

				using(FileStream fs = File.Create(path))
				{
					using (GZipStream gz = new GZipStream(fs, CompressionMode.Compress))
					{
						CopyTo(ms, gz);
						// These options are saved to disk by SaveOptions after the Join, so the
						// next ContinueFromLastSave loads this file.
						Options.LastSave = fileName;
						Options.IsAutosave = isAutosave;
					}
				}
			}
		}
		));

		newThread.Start ();
		newThread.Join ();

 		SaveOptions();
		
		Debug.Log("Finished saving");

		GameStateSaved = true;
	}

	/// <summary>
	/// Takes a snapshot of the current state that later saves write in place of live state, and
	/// re-allows one autosave for it.
	/// </summary>
	public void CreateCheckpointSave(DynamicDataManager _dynamicData) {
        _dynamicData.FreezeGameState(ref _gameState);
		_checkpointSaveJson = JsonUtility.ToJson(_gameState);
        _checkpointSaveAutosaved = false;
	}

	public void ClearCheckpointSave() {
        _checkpointSaveAutosaved = false;
		_checkpointSaveJson = null;
	}

	public void LoadCheckpointSave() {
		GameStateSaved = true;
		GameManager.instance._staticDataManager.InitializeValues();
		CrystalGameState loadedGameState = new CrystalGameState ();
			
		// Unlike LoadGame, no file is read and the checkpoint is kept, so it can be loaded again.
		JsonUtility.FromJsonOverwrite(_checkpointSaveJson, loadedGameState);
			
		ResetAutosaveTimer();
		_skipNextAutosave = true;
		GameManager.instance.StopAllActiveSequences();
        GameManager.instance.MeltGameState(ref loadedGameState);

		//dirty fix for loading UI
		GameManager.instance.Hud.UpdateInventory();
		GameManager.instance.Hud.UpdateAbilities();
		GameManager.instance.Hud.UpdateDevices();
		GameManager.instance.Hud.LoadChittrHistory();
	}

	/// <summary>
	/// Copies in 4096-byte chunks until Read returns 0; it does not flush or close either stream,
	/// which the callers' using blocks do.
	/// </summary>
	public static void CopyTo(Stream src, Stream dest) {
		byte[] bytes = new byte[4096];

		int cnt;

		while ((cnt = src.Read(bytes, 0, bytes.Length)) != 0) {
			dest.Write(bytes, 0, cnt);
		}
	}

	//Saved file logic
	void CheckCreateDirectory()
	{
		// Both folders are made on demand; CreateDirectory builds any missing parents.
		if (!Directory.Exists (_savePath)) {
			Directory.CreateDirectory (_savePath);
		}

		if (!Directory.Exists (_autosavePath)) {
			Directory.CreateDirectory (_autosavePath);
		}
	}
	
	//Save Game logic

	public List<SavedFileData> GetSaveFiles()
	{
		CheckCreateDirectory();

		List<SavedFileData> realFiles = new List<SavedFileData>();
        // Only files directly in Saves are listed, so the Autosaves subfolder's files are not
        // included.
        var files = Directory.GetFiles(_savePath, savePattern, SearchOption.TopDirectoryOnly);
		for(int i=0;i<files.Length;i++)
        {
			var data = new SavedFileData();
			data.SaveFilename = Path.GetFileNameWithoutExtension(files[i]);
			realFiles.Add(data);

		}
		return realFiles;
	}

	public List<SavedFileData> GetAutosaveFiles() {
		CheckCreateDirectory();
		List<SavedFileData> realFiles = new List<SavedFileData>();
		var files = Directory.GetFiles(_autosavePath, savePattern);
		for (int i = 0; i < files.Length; i++)
		{
			var data = new SavedFileData();
			data.SaveFilename = Path.GetFileNameWithoutExtension(files[i]);
			data.IsAutosave = true;
			realFiles.Add(data);

		}
		return realFiles;
	}

	/// <summary>
	/// Uses the same GetFiles call as GetSaveFiles, so the times line up by index with that list as
	/// long as the folder is unchanged between calls.
	/// </summary>
	public DateTime[] GetTimeStamps()
	{
		CheckCreateDirectory();
        var files = Directory.GetFiles(_savePath, savePattern, SearchOption.TopDirectoryOnly);

        DateTime[] times = new DateTime[files.Length];
        for (int i=0;i<files.Length;i++)
		{
			times[i] = Directory.GetLastWriteTime(files[i]);
		}
		return times;
	}

	public DateTime[] GetAutosaveTimeStamps()
	{
		CheckCreateDirectory();
        var files = Directory.GetFiles(_autosavePath, savePattern);

        DateTime[] times = new DateTime[files.Length];
		for (int i = 0; i < files.Length; i++)
		{
			times[i] = Directory.GetLastWriteTime(files[i]);
		}
		return times;
	}

	/// <summary>
	/// Times line up by index with the list returned by GetEpisode1SaveList.
	/// </summary>
	public DateTime[] GetEp1TimeStamps() {
		var eps = _ep1SaveLoader.GetEpisode1SaveList();
		DateTime[] times = new DateTime[eps.Length];
		for (int i = 0; i < eps.Length; i++) {
			times[i] = Directory.GetLastWriteTime(eps[i]);
		}
		return times;
	}

	/// <summary>
	/// Returns a new state parsed from the file, or null when the file is missing or cannot be
	/// read; the running game is not changed.
	/// </summary>
	public CrystalGameState GetParsedFiles(string _fileName, bool isAutosave)
	{
		//does the file exist?
		string path = _savePath + _fileName + saveExtension;
		if (isAutosave) {
			path = _autosavePath + _fileName + saveExtension;
		}
		if(File.Exists(path))
		{
			try 
			{
				using (FileStream fs = File.OpenRead(path))
				{
					using (MemoryStream ms = new MemoryStream())
					{
						using (GZipStream gz = new GZipStream(fs, CompressionMode.Decompress))
						{
							CopyTo(gz, ms);
							return JsonUtility.FromJson<CrystalGameState>(Encoding.UTF8.GetString(ms.ToArray()));
						}
					}
				}
			}
			catch(Exception e)
			{
				Debug.LogError("Failed to read Save Game from " + _fileName + ": " + e);
			}

		}

		return null;

	}

	public void DeleteSaveFile(string file, bool isAutosave)
	{
		string path = _savePath + file + saveExtension;
		if (isAutosave) {
			path = _autosavePath + file + saveExtension;
		}
		// Deleting a file that is not there does nothing.
		if (!File.Exists (path))  return;
		
		File.Delete (path);
	}

	public bool HasEp1SavesAvailable()
	{
		return _ep1SaveLoader.AreAnyEp1SavesFinished();
	}

	public void GetEp1DefaultValues()
	{
        // The bundled default data is imported with isDefault true, so no achievement is set.
        LoadEp1ValuesFromSaveData(DefaultAct1SaveData.text, true);
        LoadedDefaultAct1SaveCounter.Increment();
    }

	public void GetEp1Values(string _fileName)
	{
		string saveData = _ep1SaveLoader.GetEpisode1SaveData(_fileName);
        LoadEp1ValuesFromSaveData(saveData, false);
	}

    void LoadEp1ValuesFromSaveData(string saveData, bool isDefault)
    {
        //load boolean counters
        for (int i = 0; i < ep1LoadData.countersToLoad.Length; i++)
        {
            // Each listed counter is set from the digit found in the save text, or to 0 when its
            // id is absent.
            ep1LoadData.countersToLoad[i].counterToChange.Set(GetCounterValueFromFile(saveData, ep1LoadData.countersToLoad[i].counterGUI));
        }

        //Items
        for (int i = 0; i < ep1LoadData.itemsToLoad.Length; i++)
        {
            if (saveData.Contains(ep1LoadData.itemsToLoad[i].counterGUI))
            {
                string temp;
                // temp runs from the item's id to the end of the save text.
                temp = (saveData.Substring(saveData.IndexOf(ep1LoadData.itemsToLoad[i].counterGUI)));

                // Counts how often "Inventory" appears in temp and takes its distance from 2: two
                // later occurrences give 0, none give 2, one or three give 1.
                int heroPosition = Mathf.Abs((temp.Select((c, k) => temp.Substring(k)).Where(sub => sub.StartsWith("Inventory")).Count()) - 2); //0 being equius, 1 nepeta, 2 terezi
                GameManager.instance._dynamicDataManager.AddItems(new ItemData[] { ep1LoadData.itemsToLoad[i].inventory }, (HeroNum)heroPosition);
            }
        }

        //load named things
        for (int i = 0; i < ep1LoadData.namedThingsToLoad.Length; i++)
        {
            // The id is used as a regex pattern and every match in the save text is checked.
            var namedThings = Regex.Matches(saveData, ep1LoadData.namedThingsToLoad[i].NameThingGUI);
            string _setNamedThingAs = "";
            bool dogSetTrigger = false;
            bool catSetTrigger = false;
            foreach (Match nameThing in namedThings)
            {

                if (nameThing == null || nameThing == Match.Empty) continue;

                // Each pass starts from its own match, so the value read is the first
                // "ReplaceWith" after that match.
                var chrs = saveData.Substring(nameThing.Index);

                // Reading starts 14 characters past the start of the "ReplaceWith" marker and the
                // value ends at the next double quote.
                chrs = chrs.Substring(chrs.IndexOf("ReplaceWith") + 14);

                chrs = chrs.Remove(chrs.IndexOf('"'));

                // These four values only set a flag; any other value is taken as the name, and the
                // last such match wins.
                if (chrs == "toothy" || chrs == "CORNIBUSTER")
                { //nepeta
                    dogSetTrigger = true;
                }
                else if (chrs == "ZOOSMELL" || chrs == "slugmeister")
                { //terezi
                    catSetTrigger = true;
                }
                else
                {
                    _setNamedThingAs = chrs;
                }
            }
            // Fallback names apply only when no other value was found; with no matches at all the
            // name is set to an empty string.
            if (string.IsNullOrEmpty(_setNamedThingAs))
            {
                if (dogSetTrigger)
                {
                    _setNamedThingAs = "deercat";
                }
                else if (catSetTrigger)
                {
                    _setNamedThingAs = "slothdad";
                }
            }
            ep1LoadData.namedThingsToLoad[i].namedThing.Set(_setNamedThingAs);
        }
        // The raw imported text is kept in the game state, so it is written with the next save.
        GameState.Ep1Save = saveData;


        // The achievement is set only for a real import and only when the Steam API is
        // initialized.
        if (!isDefault && SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("IMPORT_ACT_1_SAVE");
            SteamUserStats.StoreStats();
        }
    }

	/// <summary>
	/// Reads the single character 42 positions past the first occurrence of the id and parses it,
	/// so only values 0 to 9 can be read; for an id at index 100, the character at 142 is parsed,
	/// and a non-digit makes Int32.Parse throw.
	/// </summary>
	public static int GetCounterValueFromFile(string _file, CounterData counter)
	{
		if (_file.Contains(counter.Guid)) {
			int index = _file.IndexOf (counter.Guid);
			index += 42;														//corresponds to counter value
			return Int32.Parse(new string(_file[index], 1));
		}
		return 0;
	}

	/// <summary>
	/// Same reading as the CounterData overload, taking the id string directly.
	/// </summary>
	public static int GetCounterValueFromFile(string _file, string counter)
	{
		if (_file.Contains(counter))
		{
			int index = _file.IndexOf(counter);
			index += 42;                                                        //corresponds to counter value
			return Int32.Parse((new string(_file[index], 1)));
		}
		return 0;
	}

	/// <summary>
	/// Same reading, but sets the counter directly and leaves it unchanged when the id is missing.
	/// </summary>
	public static void SetCounterValueFromFile(string _file, CounterData counter)
	{
		if (_file.Contains(counter.Guid)) {
			int index = _file.IndexOf (counter.Guid);
			index += 42;													//corresponds to counter value
			counter.Set (Int32.Parse(new string(_file[index], 1)));
		}
	}

    /// <summary>
    /// Rebuilds the autosave list from disk at startup and finds the last quicksave; files and
    /// timestamps are paired by index because both come from the same GetFiles call.
    /// </summary>
    void GenerateAutosaveList() {
        _autosaveList.Clear();
        List<SavedFileData> autosaveFiles = GetAutosaveFiles();
        if (autosaveFiles == null) {
            return;
        }
        var autosaveTimestamps = GameManager.instance._saveManager.GetAutosaveTimeStamps();
        if (autosaveTimestamps == null) {
            return;
        }
        // The order is set by the supplied comparer; DoAutosave relies on index 0 being the
        // newest.
        SortedList<DateTime, string> autosaveSorted = new SortedList<DateTime, string>(new GameFileDialog.DescendedDateComparer());
        for (int i = 0; i < autosaveFiles.Count; i++) {
            string saveName = autosaveFiles[i].SaveFilename;
            if (saveName.Contains(cAutosavePrefix)) {
                // SortedList does not allow duplicate keys, so equal times are bumped by one
                // millisecond until free; two files at 12:00:00.000 become .000 and .001.
                while(autosaveSorted.ContainsKey(autosaveTimestamps[i])) {
                    autosaveTimestamps[i] = autosaveTimestamps[i].AddMilliseconds(1);
               }
               autosaveSorted.Add(autosaveTimestamps[i], saveName);
            }
            // Quicksaves are not added to the autosave list; if several exist, the last one listed
            // is taken.
            if (saveName.Contains(cQuicksavePrefix)) {
                _quicksaveName = saveName;
            }
        }
        for (int i = 0; i < autosaveSorted.Count; i++) {
            _autosaveList.Add(autosaveSorted.Values[i]);
        }
    }
    /// <summary>
    /// Runs once per frame for the object's lifetime; nothing happens until ResetAutosaveTimer
    /// starts the timer.
    /// </summary>
    IEnumerator AutosaveCoroutine() {
        while(true) {
            yield return null;
            if(_autosaveTimerRunning) {
                if (SceneManager.instance == null) continue;
               
                // The timer keeps counting down even while saving is not allowed, so a due
                // autosave happens on the first frame when it is allowed again.
                _autosaveTimer -= Time.deltaTime; 
                
                bool checkSaveConditions = true; //logic to only autosaves are normal save logic
                
                //Special logic when checkpoints in use
                if(!HasCheckpointSave()) {
                    if(GameManager.instance.Hud.State != HudState.Explore) checkSaveConditions = false;
                
                    if (SceneManager.instance.BlockSaving) checkSaveConditions = false;
                
                    if (SceneManager.instance.CurrentHero != null && !SceneManager.instance.CurrentHero.CanMove) checkSaveConditions = false;
                }

                // With a checkpoint, the explore, save-block and hero checks are skipped and only
                // the timer decides.
                if (checkSaveConditions) {
                    if (_autosaveTimer < 0)
                    {
                        DoAutosave(GameManager.instance._dynamicDataManager);
                    }
                }
            }
        }
    }
}
}
