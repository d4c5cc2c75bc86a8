using AdvancedInspector;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PolyNav;


namespace AdventureCore {
	/// <summary>
	/// Runtime state lives in these fields, so an instance holds the progress of a single run.
	/// </summary>
	public class NPCGoalSequence : StaticDataObj {
		[Serializable]
		public class GoalEntry {
			/// <summary>
			/// Compared with the scene names from SceneWrangler.
			/// </summary>
			public string SceneName;

			/// <summary>
			/// StartDelay and SequenceDuration are in seconds.
			/// </summary>
			public float StartDelay;

			public float SequenceDuration;

			public bool IsInteractable;

			/// <summary>
			/// Empty means the NPC keeps its position from the scene.
			/// </summary>
			public string StartingLocation;

			public MovementAction MoveAction;

			public Facing EndFacingDir = Facing.None;
		}

		public NPCId NPCTarget;
		public List<GoalEntry> Entries = new List<GoalEntry>();

		private GoalEntry _activeEntry;
		private SequenceStatus _sequenceStatus;
		private NPC _targetNPC;
		private string _activeScene;

		public class SequenceStatus {
			public float StartDelayTime;
			public float EntryTime;
			public float FastForwardTime;

			public bool EntryStarted;
			public bool MoveStarted;

			/// <summary>
			/// -1 means no entry has started yet.
			/// </summary>
			public int ActiveEntryIndex = -1;
		}

		// Starts the sequence from the beginning.
		public void StartSequence() {
			// An empty sequence is never registered with NPCManager.
			if(Entries.Count == 0) {
				Debug.LogWarning("Empty sequence started!");
				return;
			}

			GetTargetNPC();

			GameManager.instance.StartCoroutine(RunSequence(false));	// false because it's not resuming.
		}

		// start at the sequence state where sequence was interruped.
		public void ResumeSequence(CrystalNPCStateData status) {

			// EntryStarted and MoveStarted start false, so a resumed entry starts its move action
			// again.
			_sequenceStatus = new SequenceStatus();

			_sequenceStatus.ActiveEntryIndex = status.SequenceEntryIndex;
			_sequenceStatus.StartDelayTime = status.SequenceStartDelayTime;
			_sequenceStatus.EntryTime = status.SequenceEntryTime;
			_sequenceStatus.FastForwardTime = status.SequenceFastForwardTime;

			GetTargetNPC();

			GameManager.instance.StartCoroutine(RunSequence(true));	// true because it's resuming.
		}

		public SequenceStatus GetSequenceStatus() {
			return _sequenceStatus;
		}

		// Function relevant when a move action ends.
		public void OnMoveActionEnd(MovementAction _moveAction) {
			if(_activeEntry == null) {
				return;
			}
			if(_activeEntry.MoveAction != _moveAction) {
				return;
			}
			if(_activeEntry.MoveAction.AgentDestReached() == true) {
				// Entry's move action is finished!
				EndEntry();
			}
		}

		private void OnSceneLoad(string sceneName) {
			_activeScene = sceneName;
			GetTargetNPC();
		}

		private void OnSceneUnload(string sceneName) {
			// Unloading the entry's scene clears the started flags, so the move action restarts
			// when the scene loads again. Timing is kept.
			if(_activeEntry != null && _activeEntry.SceneName == sceneName) {
				_sequenceStatus.EntryStarted = false;
				_sequenceStatus.MoveStarted = false;
			}
			if(_activeScene == sceneName) {
				// Stays null from an unload until the next load.
				_activeScene = null;
			}
		}

		private IEnumerator RunSequence(bool isResume) {
			SceneWrangler.instance.OnSceneLoad += OnSceneLoad;
			SceneWrangler.instance.OnSceneUnload += OnSceneUnload;
			_activeScene = SceneWrangler.instance.ActiveScene;

			// Start the sequence at entry zero, if this is not a resume.
			int startIndex = 0;
			if(isResume == false) {
				_sequenceStatus = new SequenceStatus();
			}
			else { // if it is a resume, we're starting at the status.activeEntryIndex
				startIndex = _sequenceStatus.ActiveEntryIndex;
			}

			GameManager.instance.NPCManager.SetNPCGoalSequence(this);
			_sequenceStatus.ActiveEntryIndex = startIndex;

			while(_sequenceStatus.ActiveEntryIndex < Entries.Count) {
				_activeEntry = Entries[_sequenceStatus.ActiveEntryIndex];

				// A fresh entry resets all timing and places the NPC. On resume, only the first
				// entry keeps its saved timing and position.
				if(isResume == false) {	// Skip this if it's a resume.

					// We need to set the NPC's position immediately...
					// otherwise the player may see them appear and then pop to a location.

					// Now, doing it this way, the player may see an NPC walk onto the scene from the door,
					// where ideally it would appear it's been there all along.

					_sequenceStatus.MoveStarted = false;
					_sequenceStatus.EntryStarted = false;
					_sequenceStatus.EntryTime = 0f;
					_sequenceStatus.StartDelayTime = 0f;
					_sequenceStatus.FastForwardTime = 0f;

					bool useScenePosition = false;
					if(string.IsNullOrEmpty(_activeEntry.StartingLocation)) {
						useScenePosition = true;	// Empty means "Don't use the state file, use the scene's position."
					}

					GameManager.instance.NPCManager.SetNPCSceneLocation(NPCTarget, _activeEntry.SceneName, _activeEntry.StartingLocation, useScenePosition);
				}
				else {
					isResume = false;	// Only the first entry resumes.
				}

				GameManager.instance.NPCManager.SetNPCIsInteractable(NPCTarget, _activeEntry.IsInteractable);

				bool sequenceEnded = false;

				while(sequenceEnded == false) {
					// Count until we've reached the start delay.
					if(_sequenceStatus.StartDelayTime > _activeEntry.StartDelay) {

						// Start the sequence if we haven't.
						if(_sequenceStatus.EntryStarted == false) {
							// Retried each frame until the scene is loaded, the NPC is found and
							// the agent has a path.
							_sequenceStatus.EntryStarted = StartEntry(_sequenceStatus.FastForwardTime);
						}

						if(_sequenceStatus.EntryStarted == false) {
							// FastForward if we can't actually start.
							_sequenceStatus.FastForwardTime += Time.deltaTime;
						}
						else {
							// The backlog is consumed once, so later frames must not replay it.
							_sequenceStatus.FastForwardTime = 0f;
						}

						_sequenceStatus.EntryTime += Time.deltaTime;
						yield return null;
					}
					else {
						// The check above is strict, so even a zero delay waits one frame.
						_sequenceStatus.StartDelayTime += Time.deltaTime; 
						yield return null;
					}

					// this will be true if an outside entity terminated our sequence.
					if(_activeEntry == null) {
						// Set to null when OnMoveActionEnd ended the entry, so EndEntry must not
						// run again below.
						break;
					}

					if(_sequenceStatus.EntryTime >= _activeEntry.SequenceDuration) {
						// If we're still going on movement, but time is out,
						sequenceEnded = true;
					}

					// A move action in the active scene keeps the entry open past its duration,
					// until the move callback ends it.
					if(_activeEntry.MoveAction != null && _activeEntry.SceneName == SceneWrangler.instance.ActiveScene) {
						// this bit of code should alllow move actions to finish even if time runs out
						// because there might be other cool stuff that happens after you've arrived...
						sequenceEnded = false;
					}
				}

				if(_activeEntry != null) {
					EndEntry();
				}

				// Advances whether the entry ended on time or through the move callback.
				_sequenceStatus.ActiveEntryIndex ++;
			}

			// We're all done.
			// Remove the goal sequence from the manager,
			// and tell the NPC he can use the goal he had before now.
			GameManager.instance.NPCManager.RemoveNPCGoalSequence(this);

			// Any time the sequence ends, the NPC is interactable again.
			GameManager.instance.NPCManager.SetNPCIsInteractable(NPCTarget, true);

			SceneWrangler.instance.OnSceneLoad -= OnSceneLoad;
			SceneWrangler.instance.OnSceneUnload -= OnSceneUnload;
		}

		// Cleans up the entry after it is determined that it's done.
		private void EndEntry() {
			// A named target is kept when the entry's scene is not loaded. Otherwise the agent's
			// real position is used, which needs the NPC found by GetTargetNPC.
			string positionTarget = _activeEntry.MoveAction != null ? _activeEntry.MoveAction.Target : _activeEntry.StartingLocation;
			Vector3 position = Vector3.zero;

			if(_activeEntry.SceneName == _activeScene) {
				// If we're ending in the current scene,
				// use the agent's position, instead of a named position,
				// because named positions might change?

				positionTarget = null;
				position = _targetNPC.PolyNavAgent.position;
			}

			GameManager.instance.NPCManager.SetNPCPositionAndFacing(NPCTarget, position, positionTarget, _activeEntry.EndFacingDir);
			_activeEntry = null;
		}

		// Starts this entry, whether or not it can.
		// Returns true if it started. Returns false if it can't start yet.
		private bool StartEntry(float fastForwardTime) {
			if(_activeEntry.SceneName != _activeScene) {
				return false;
			}

			// Can't do anything yet.
			if(!_targetNPC) {
				return false;
			}

			// Start the move action if we haven't yet.
			if(_sequenceStatus.MoveStarted == false && _activeEntry.MoveAction != null) {
				// MoveStarted ensures the move action is started once per entry, even while later
				// checks keep returning false.
				_activeEntry.MoveAction.StartMovementAction(OnMoveActionEnd);
				_sequenceStatus.MoveStarted = true;
			}

			// The move action might not have generated the path yet
			if(_targetNPC.PolyNavAgent.hasPath == false) {
				return false;
			}

			// If it does have a path, we can start timing stuff.
			if(fastForwardTime > 0f) {
				// Fast forward the accrued time from when we didn't have a path yet.
				float deltaTime = 1/30f;
				float timeSimulated = 0;

				while(timeSimulated < fastForwardTime) {
					_targetNPC.PolyNavAgent.UpdateAgent(deltaTime);
					if(_targetNPC.PolyNavAgent.hasPath == false && _targetNPC.PolyNavAgent.pathPending == false) {
						break;
					}

					timeSimulated += deltaTime;
				}
			}

			return true;
		}

		private void GetTargetNPC() {
			_targetNPC = null;
			// May find nothing when the NPC is not in a loaded scene. StartEntry then keeps
			// waiting.
			_targetNPC = GameManager.instance.NPCManager.FindNPCInScene(NPCTarget);
		}
	}
}
