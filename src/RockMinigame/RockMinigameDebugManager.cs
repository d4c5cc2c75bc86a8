/*
 * Edits the live minigame settings through UI fields and keeps them as one JSON line in a text
 * file. When ToggleDebugPanel opens the panel, it freezes time with timeScale 0 and fills the
 * fields from the current settings. On closing, it saves first and then resumes time at scale 1.
 * RockGameData is a class, so SaveStageData writes into the controller's own settings object,
 * while LoadPsychicData replaces that object with one read from the file.
 */
using UnityEngine;
using UnityEngine.UI;
using AdventureCore;

namespace RockMinigame
{
public class RockMinigameDebugManager : MonoBehaviour
{
    [Header("Debug Panel")]
    public GameObject DebugPanel;

	//Assign Toggles to each of these variables

	[Header("Lift Stage")]
	public Toggle ClickToHoldLift;
	public InputField LiftClicks;
	public InputField LiftClickHoldTime;
	public InputField LiftRockFallTime;

	[Header("Hover Stage")]
	public Toggle ClickToHoldHover;
	public InputField HoverClicks;
	public InputField HoverClickHoldTime;
	public InputField HoverRockFallTime;
	public InputField HoverArrowChangeTime;

	/// <summary>
	/// Combined with _overrideDataPath, this name gives the file that both saving and loading use.
	/// </summary>
	private string _rockDataFileName = "RockMinigameData.txt";

    // Start is called before the first frame update
    void Start()
    {
      
    }

    // Update is called once per frame
    void Update()
    {
    }

    void ToggleDebugPanel()
    {
        // Saving comes before resuming, so edits made while paused are applied when time resumes.
        if(DebugPanel.activeInHierarchy)
        {
            SaveStageData();
            DebugPanel.SetActive(false);
            Time.timeScale = 1;
        }
        else
        {
            DebugPanel.SetActive(true);
            // timeScale 0 stops scaled time, so the hold timers and arrow reshuffles in the
            // controller pause too.
            Time.timeScale = 0;

            RefreshDebugPanel();
        }
    }

    void RefreshDebugPanel()
    {
		//set input fields to the current values of the minigame
		RockMinigameController.RockGameData gameData = RockMinigameController.instance.GameSettings;

		ClickToHoldLift.isOn = (gameData.LiftClickAndHold);
		LiftClicks.text = gameData.LiftNumClicks.ToString();
		LiftClickHoldTime.text = gameData.LiftClickTimeToHold.ToString();
		LiftRockFallTime.text = gameData.LiftRockFallTime.ToString();

		ClickToHoldHover.isOn = (gameData.HoverClickAndHold);
		HoverClicks.text = gameData.HoverNumClicks.ToString();
		HoverClickHoldTime.text = gameData.HoverClickTimeToHold.ToString();
		HoverRockFallTime.text = gameData.HoverRockFallTime.ToString();
		HoverArrowChangeTime.text = gameData.HoverArrowChangeTime.ToString();
    }

    void SaveStageData() {
		// This is a reference to the controller's settings object, so each assignment below
		// applies immediately.
		RockMinigameController.RockGameData gameData = RockMinigameController.instance.GameSettings;

		gameData.LiftClickAndHold = ClickToHoldLift.isOn;
		// A field that does not parse keeps its previous value, so a blank or non-numeric entry
		// changes nothing.
		gameData.LiftNumClicks = int.TryParse(LiftClicks.text, out int liftClicks) ? liftClicks : gameData.LiftNumClicks;
		gameData.LiftClickTimeToHold = float.TryParse(LiftClickHoldTime.text, out float liftClickHoldTime) ? liftClickHoldTime : gameData.LiftClickTimeToHold;
		gameData.LiftRockFallTime = float.TryParse(LiftRockFallTime.text, out float liftRockFallTime) ? liftRockFallTime : gameData.LiftRockFallTime;

		gameData.HoverClickAndHold = ClickToHoldHover.isOn;
		gameData.HoverNumClicks = int.TryParse(HoverClicks.text, out int hoverClicks) ? hoverClicks : gameData.HoverNumClicks;
		gameData.HoverClickTimeToHold = float.TryParse(HoverClickHoldTime.text, out float hoverClickHoldTime) ? hoverClickHoldTime : gameData.HoverClickTimeToHold;
		gameData.HoverRockFallTime = float.TryParse(HoverRockFallTime.text, out float hoverRockFallTime) ? hoverRockFallTime : gameData.HoverRockFallTime;
		gameData.HoverArrowChangeTime = float.TryParse(HoverArrowChangeTime.text, out float hoverArrowChangeTime) ? hoverArrowChangeTime : gameData.HoverArrowChangeTime;

		// Put current debug information onto file
		using(System.IO.StreamWriter file = new System.IO.StreamWriter(System.IO.Path.Combine(_overrideDataPath, _rockDataFileName), false))
		{
			string json = JsonUtility.ToJson(gameData);
			file.WriteLine(json);
		}
    }

    void LoadPsychicData() {
		RockMinigameController.RockGameData gameData = RockMinigameController.instance.GameSettings;

		// Load current debug information from file
		string path = System.IO.Path.Combine(_overrideDataPath, _rockDataFileName);
		if (System.IO.File.Exists(path))
		{
			// Read the entire file and save its contents.
			using(System.IO.StreamReader file = new System.IO.StreamReader(path))
			{
				// Only the first line is read, matching the single line SaveStageData writes.
				string json = file.ReadLine();
				// JsonUtility builds a fresh object, and settings absent from the JSON take the
				// defaults of a new RockGameData.
				gameData = JsonUtility.FromJson<RockMinigameController.RockGameData>(json);
				RockMinigameController.instance.GameSettings = gameData;
			}
		}
    }

	
	private string _overrideDataPath
	{
		get
		{	// Check to see if we are using overrideData
			// In a player build, the path is built from Application.dataPath; on platforms other
			// than macOS and Windows it is returned unchanged.
			if (!Application.isEditor)
			{	// In the build
				string path = Application.dataPath;

				// Check OS
				if (Application.platform == RuntimePlatform.OSXPlayer)
				{
					// On macOS, dataPath points inside the app bundle's Contents folder, so going
					// up two levels reaches the folder holding the app.
					path += "/../../";
				}
				else if (Application.platform == RuntimePlatform.WindowsPlayer)
				{
					// On Windows, dataPath is the game's data folder, so going up one level
					// reaches the folder holding the executable.
					path += "/../";
				}

				return path;
			}

			// In the editor the files are kept outside the project folder
			return @"C:/dev/temp/PsychicOverride/";
		}
	}
}
}
