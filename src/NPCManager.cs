/*
 * Keeps persistent state for each NPC, keyed by NPCId, and keeps scene NPCs in step with it. The
 * state covers scene, start position, position, facing and active goal sequence. On scene load,
 * NPCs whose recorded scene is active are shown and placed, others are hidden and remembered in
 * _disabledNPCs, and on unload live positions and facings are copied back into the state.
 * FreezeNPCState and MeltNPCState convert this state to and from CrystalGameState. InitNPCManager
 * must run to hook the scene events, and an NPC's state must exist before the setters that index
 * the dictionary directly.
 */
using System.Collections.Generic;
using AdventureCore;
using UnityEngine;

public class NPCManager : MonoBehaviour
{
	//State data for all NPCs in game.
	private Dictionary<NPCId, NPCStateData> _currentNPCData = new Dictionary<NPCId, NPCStateData>();

	/// <summary>
	/// Searched after the live scene objects so that NPCs hidden by CheckNPCVisible can still be
	/// found; it is cleared on every scene unload.
	/// </summary>
	private List<NPC> _disabledNPCs = new List<NPC>();
	private string _activeScene;
	/// <summary>
	/// Set by MeltNPCState so the next unload doesn't overwrite freshly loaded positions with those
	/// of the outgoing scene. It is cleared on unload and by SetNPCStartingLocation.
	/// </summary>
	private bool _ignoreSceneUpdates;

	public void InitNPCManager()
	{
		SceneWrangler.instance.OnSceneLoad += OnSceneLoaded;
		SceneWrangler.instance.OnSceneUnload += OnSceneUnloaded;

		//HACKHACK: Initial scene load comes before NPC manager is active, so force NPC scene load if we have a scene already.
		if (!string.IsNullOrEmpty(SceneWrangler.instance.ActiveScene))
		{
			OnSceneLoaded(SceneWrangler.instance.ActiveScene);
		}
	}

	public NPC FindNPCInScene(NPCId npcId)
	{
		// Returns the first match among scene objects and falls back to the hidden list; null if
		// neither has the NPC.
		NPC[] allNPCs = Object.FindObjectsOfType<NPC>();

		if (allNPCs != null)
		{
			foreach (var npc in allNPCs)
			{
				if (npc.Id == npcId)
				{
					return npc;
				}
			}
		}

		foreach (var npc in _disabledNPCs)
		{
			if (npc.Id == npcId)
			{
				return npc;
			}
		}

		return null;
	}

	public void LoadNPCData(NPCStateData stateData)
	{
		// Stores a new NPCStateData built from the argument, replacing any existing entry with the
		// same Id.
		_currentNPCData[stateData.Id] = new NPCStateData(stateData);
	}

	public void SetNPCSceneLocation(NPCId npcId, string sceneName, string startingLocation, bool useScenePosition)
	{
		// The dictionary indexer throws KeyNotFoundException when no state exists for npcId.
		_currentNPCData[npcId].Scene = sceneName;
		_currentNPCData[npcId].StartPosObject = startingLocation;
		_currentNPCData[npcId].UseScenePosition = useScenePosition;

		NPC npc = FindNPCInScene(npcId);
		if (npc)
		{
			// Re-checks visibility, which shows and places the NPC if the new scene is the active
			// one and hides it otherwise.
			CheckNPCVisible(npc, _currentNPCData[npcId]);
		}
	}

	public void SetNPCPositionAndFacing(NPCId npcId, Vector3 position, string positionObject, Facing facing)
	{
		var data = _currentNPCData[npcId];
		data.Position = position;
		data.StartPosObject = positionObject;

		// A named start object takes priority over the scene-position flag.
		if (!string.IsNullOrEmpty(data.StartPosObject))
		{
			data.UseScenePosition = false;
		}

		// Facing.None leaves the stored and live facing unchanged.
		if (facing != Facing.None)
		{
			data.FacingDir = facing;
		}

		// Moves the live NPC only when its recorded scene is loaded; otherwise only the stored
		// state changes, and the NPC is placed on a later load.
		if (data.Scene == _activeScene)
		{
			NPC npc = FindNPCInScene(npcId);

			if (npc)
			{
				npc.PolyNavAgent.position = position;

				if (facing != Facing.None)
				{
					npc.SwitchFacing(facing);
				}
			}
		}
	}

	public void SetNPCIsInteractable(NPCId npcId, bool isInteractable)
	{
		if (_currentNPCData[npcId].Scene == _activeScene)
		{
			NPC npc = FindNPCInScene(npcId);
			if (npc)
			{
				npc.SetIsInteractable(isInteractable);
			}
		}
	}

	public void SetNPCGoalSequence(NPCGoalSequence sequence)
	{
		// Stored so CheckNPCVisible can reapply the sequence on later loads and FreezeNPCState can
		// save it.
		_currentNPCData[sequence.NPCTarget].ActiveSequence = sequence;

		NPC npc = FindNPCInScene(sequence.NPCTarget);

		if (npc)
		{
			npc.SetNPCGoalSequence(sequence);
		}
	}

	public void RemoveNPCGoalSequence(NPCGoalSequence sequence)
	{
		_currentNPCData[sequence.NPCTarget].ActiveSequence = null;

		NPC npc = FindNPCInScene(sequence.NPCTarget);

		if (npc)
		{
			npc.SetNPCGoalSequence(null);
		}
	}

	public void FreezeNPCState(ref CrystalGameState crystalState)
	{
		crystalState.NPCData.Clear();

		// Pulls live positions from the active scene first, so the save reflects where NPCs
		// currently stand.
		UpdateNPCStates(SceneWrangler.instance.ActiveScene);

		foreach (var kvPair in _currentNPCData)
		{
			CrystalNPCStateData crystalData = new CrystalNPCStateData();
			crystalData.IdGuid = kvPair.Value.Id.Guid;
			crystalData.Scene = kvPair.Value.Scene;
			crystalData.StartPosObject = kvPair.Value.StartPosObject;
			crystalData.UseScenePosition = kvPair.Value.UseScenePosition;
			crystalData.Position = kvPair.Value.Position;
			crystalData.FacingDir = kvPair.Value.FacingDir;

			if (kvPair.Value.ActiveSequence)
			{
				crystalData.ActiveSequenceGuid = kvPair.Value.ActiveSequence.Guid;
				
				NPCGoalSequence.SequenceStatus status = kvPair.Value.ActiveSequence.GetSequenceStatus();
				crystalData.SequenceEntryIndex = status.ActiveEntryIndex;
				crystalData.SequenceEntryTime = status.EntryTime;
				crystalData.SequenceStartDelayTime = status.StartDelayTime;
				crystalData.SequenceFastForwardTime = status.FastForwardTime;
			}

			crystalState.NPCData.Add(crystalData);
		}
	}

	public void MeltNPCState(CrystalGameState crystalState, StaticDataManager staticDataManager)
	{
		_currentNPCData.Clear();

		foreach (var crystalNPCState in crystalState.NPCData)
		{
			NPCStateData stateData = new NPCStateData();
			// Throws if a saved Guid is missing from the catalog.
			stateData.Id = staticDataManager._NPCIdsCatalog[crystalNPCState.IdGuid];
			stateData.Scene = crystalNPCState.Scene;
			stateData.StartPosObject = crystalNPCState.StartPosObject;
			stateData.UseScenePosition = crystalNPCState.UseScenePosition;
			stateData.Position = crystalNPCState.Position;
			stateData.FacingDir = crystalNPCState.FacingDir;
			_currentNPCData.Add(stateData.Id, stateData);

			if (!string.IsNullOrEmpty(crystalNPCState.ActiveSequenceGuid))
			{
				// An unknown Guid throws here too; the check below only catches a null or
				// destroyed catalog entry.
				NPCGoalSequence npcGoalSequence = staticDataManager._NPCGoalSequenceCatalog[crystalNPCState.ActiveSequenceGuid];

				if (npcGoalSequence)
				{
					npcGoalSequence.ResumeSequence(crystalNPCState);
				}
			}
		}

		//Set true so we don't update NPC positions after upcoming scene change.
		_ignoreSceneUpdates = true;
	}

	private void OnSceneLoaded(string sceneName)
	{
		_activeScene = sceneName;

		// With no SceneManager, or with checks turned off, only the active scene name is recorded.
		if (!SceneManager.instance || !SceneManager.instance.EnforceNPCSceneChecks)
		{
			return;
		}

		NPC[] allNPCs = Object.FindObjectsOfType<NPC>();

		if (allNPCs == null)
		{
			return;
		}

		foreach (var npc in allNPCs)
		{
			// NPCs that opt out of registration are left untouched.
			if(!npc.RegisterWithNPCManager)
			{
				continue;
			}

			if (_currentNPCData.ContainsKey(npc.Id))
			{
				NPCStateData npcData = _currentNPCData[npc.Id];
				CheckNPCVisible(npc, npcData);
			}
			else
			{
				Debug.LogWarning("NPC " + npc.Id + " not found in NPC scene location!  Did you add their starting scene to the NPC component on the GameManager object?");
			}
		}
	}

	private void OnSceneUnloaded(string sceneName)
	{
		// Cleared first, so setters called during the transition change stored state only.
		_activeScene = null;

		// Skipped once after a melt; the flag is then reset for later unloads.
		if (!_ignoreSceneUpdates)
		{
			UpdateNPCStates(sceneName);
		}

		_ignoreSceneUpdates = false;
		// The hidden NPCs belonged to the scene being unloaded.
		_disabledNPCs.Clear();
	}

	private void UpdateNPCStates(string sceneName)
	{
		// Unlike OnSceneLoaded, this still proceeds when there is no SceneManager instance.
		if(SceneManager.instance != null && !SceneManager.instance.EnforceNPCSceneChecks)
		{
			return;
		}

		foreach (var npcData in _currentNPCData)
		{
			if (npcData.Value.Scene == sceneName)
			{
				NPC npc = FindNPCInScene(npcData.Key);
				if (npc)
				{
					npcData.Value.Position = npc.PolyNavAgent.position;
					npcData.Value.FacingDir = npc.GetFacing();
				}
			}
		}
	}

	private void SetNPCStartingLocation(NPC npc, NPCStateData stateData)
	{
		if (stateData.FacingDir != Facing.None)
		{
			npc.SwitchFacing(stateData.FacingDir);
		}

		// Takes the NPC's placed position in the scene once; clearing the flag makes later loads
		// use the stored Position.
		if (stateData.UseScenePosition)
		{
			stateData.Position = npc.PolyNavAgent.position;
			stateData.UseScenePosition = false;
			return;
		}
		else if (!string.IsNullOrEmpty(stateData.StartPosObject))
		{
			// Finds the object by name and prefers an Interactable's interact position over the
			// object's transform. StartPosObject is cleared after one attempt, even if the object
			// was not found.
			GameObject startPosObject = GameObject.Find(stateData.StartPosObject);
            if (startPosObject)
			{
                Interactable interactable = startPosObject.GetComponent<Interactable>();
                if (interactable)
				{
					npc.PolyNavAgent.position = interactable.GetInteractPos();
					stateData.Position = interactable.GetInteractPos();
				}
				else
				{
					npc.PolyNavAgent.position = startPosObject.transform.position;
					stateData.Position = startPosObject.transform.position;
				}
			}
			else
			{
				Debug.LogWarning("Starting object " + stateData.StartPosObject + " not found for NPC " + npc.Id);
			}

			stateData.StartPosObject = null;
		}
		else
		{
			npc.PolyNavAgent.position = stateData.Position;
		}

		// Reached on every path except UseScenePosition, which returns early.
		_ignoreSceneUpdates = false;
	}

	//Helper function to set NPC visible based on the active scene.
	private void CheckNPCVisible(NPC targetNPC, NPCStateData npcData)
	{
		// Compares against SceneWrangler's active scene rather than _activeScene.
		if (SceneWrangler.instance.ActiveScene == npcData.Scene)
		{
			targetNPC.SetNPCGoalSequence(npcData.ActiveSequence);
			SetNPCStartingLocation(targetNPC, npcData);
			targetNPC.SetNPCVisible(true);

			if (_disabledNPCs.Contains(targetNPC))
			{
				_disabledNPCs.Remove(targetNPC);
			}
		}
		else
		{
			targetNPC.SetNPCVisible(false);

			// The Contains check keeps the hidden list free of duplicates.
			if (!_disabledNPCs.Contains(targetNPC))
			{
				_disabledNPCs.Add(targetNPC);
			}
		}
	}
}
