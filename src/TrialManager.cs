/*
 * Runs courtroom testimony: each testimony statement is shown as a HUD conversation, and the
 * player can press, present evidence, ask for a hint or step between statements with arrows, while
 * camera zooms follow the speaker. Control comes through HUD events. OnConversationAdvance sets
 * the court buttons and zoom for each line. OnConversationEnd starts AdvanceTestimony, which moves
 * _testimonyIndex to the next statement whose activation condition is satisfied, or plays the loop
 * conversation, or restarts the sequence. Actions that interrupt a statement lower _testimonyIndex
 * or set _ignoreConversationEnd, so that the next advance lands on the intended statement.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AdventureCore {
	public class TrialManager : MonoBehaviour {
		/// <summary>
		/// Reset on a first testimony pass and incremented on each wrong presentation; once it
		/// reaches the sequence's IncorrectEvidenceTries, the game-over outcome runs instead of the
		/// default wrong-evidence outcome.
		/// </summary>
		public CounterData IncorrectEvidencePresentCounter;
		/// <summary>
		/// When false, OnConversationAdvance treats every line as the statement's last, so the
		/// testimony buttons appear on each line rather than only on the final one.
		/// </summary>
		public bool PressOnFinalStatementOnly = false;
		/// <summary>
		/// When true, the loop conversation plays after the last statement on every pass, not only
		/// on an unreset first pass.
		/// </summary>
		public bool ReplayLoopConvo = false;
		/// <summary>
		/// Its present outcome is what OnHintButtonClick runs.
		/// </summary>
		public TrialItemData HintData;
		[Header("Runtime")]
		public TrialZoom ActiveZoom;
		public TrialItemData LastItemPresented;
		/// <summary>
		/// Read by TrialWindowView to mark items with a hint; emptied together with
		/// ShowTyziasTestimonyHint when the testimony changes or ends.
		/// </summary>
		public List<TrialItemData> TyziasHintTrialItems;
		/// <summary>
		/// When set, GetNumAvailableStatements reports the statement that has SuccessEvidence or a
		/// special present outcome as the hint index.
		/// </summary>
		public bool ShowTyziasTestimonyHint = false;

		public bool IsZoomed { get {
				return (ActiveZoom != null);
			}
		}

		public bool IsItemPresentCoroutineActive { get {
				// Non-null from DoTrialItemPresentOutcome until TrialItemPresentCoroutine
				// finishes, where it is set back to null.
				return (_presentTrialItemCoroutine != null);
			}
		}

		/// <summary>
		/// Paired with the unsubscriptions in OnDestroy; these two handlers drive all testimony
		/// advancement.
		/// </summary>
		private void Start() {
			GameManager.instance.Hud.OnConversationAdvance += OnConversationAdvance;
			GameManager.instance.Hud.OnConversationEnd += OnConversationEnd;
		}

		/// <summary>
		/// Ends any zoom first so the hero is unfrozen, then restores the main camera and hides the
		/// closeup camera; the HUD and camera steps are skipped when GameManager.instance is null.
		/// </summary>
		private void OnDestroy() {
			EndTrialZoom();
			if (GameManager.instance != null) {
				GameManager.instance.Hud.OnConversationAdvance -= OnConversationAdvance;
				GameManager.instance.Hud.OnConversationEnd -= OnConversationEnd;
				if (GameManager.instance.MainCamera != null) {
					GameManager.instance.MainCamera.enabled = true;
				}
				if (GameManager.instance.CloseupCamera != null) {
					GameManager.instance.CloseupCamera.gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Restarts a sequence at statement 0. When TestimonyFirstPassCounter is 0, this is a first
		/// pass: only defense buttons are shown and the wrong-evidence count is reset. Later passes
		/// show the testimony, arrow and hint buttons, with the left arrow off because play starts
		/// at the first statement.
		/// </summary>
		public void RunTestimonySequence(TestimonySequence testimonySequence) {
			GameManager.instance.Hud.CourtTrialButtons.HideCourtDefenseButtons();

			testimonySequence.TestimonyActiveCounter.Increment();
			_testimonyStatementActive = false;
			_firstPassWasReset = false;

			Conversation openingStatement;
			if (testimonySequence.TestimonyFirstPassCounter.GetValue() == 0) {
				_isFirstTestimonyPass = true;

				GameManager.instance.Hud.CourtTrialButtons.HideCourtTestimonyButtons();
				GameManager.instance.Hud.CourtTrialButtons.ShowCourtDefenseButtons();
				GameManager.instance.Hud.CourtTrialButtons.HideCourtArrowButtons();
				GameManager.instance.Hud.CourtTrialButtons.HideCourtHintButton();
				IncorrectEvidencePresentCounter.Reset();
			} else {
				_isFirstTestimonyPass = false;

				int numStatements;
				int activeStatementIndex;
				int tyziasHintIndex;
				GetNumAvailableStatements(testimonySequence, out numStatements, out activeStatementIndex, out tyziasHintIndex);

				GameManager.instance.Hud.CourtTrialButtons.ShowCourtTestimonyButtons();
				GameManager.instance.Hud.CourtTrialButtons.HideCourtDefenseButtons();
				GameManager.instance.Hud.CourtTrialButtons.ShowCourtArrowButtons(numStatements);
				GameManager.instance.Hud.CourtTrialButtons.SetActiveTestimonyStatement(activeStatementIndex, tyziasHintIndex);
				GameManager.instance.Hud.CourtTrialButtons.SetLeftArrowActive(false);
				GameManager.instance.Hud.CourtTrialButtons.SetRightArrowActive(true);
				GameManager.instance.Hud.CourtTrialButtons.ShowCourtHintButton();
			}
			// Saved court record state and hints survive a rerun of the same sequence, but are
			// discarded when switching to a different one.
			if (_activeTestimony != testimonySequence) {
				_courtRecordWasOpen = false;
				ClearTyziasHints();
			}
			_activeTestimony = testimonySequence;
			_testimonyIndex = 0;
			_testimonyStatementActive = true;

			openingStatement = null;
			if (!(testimonySequence.Statements[_testimonyIndex].ShouldUseAlternateStatement())) {
				openingStatement = testimonySequence.Statements[_testimonyIndex].Statement;
			} else {
				openingStatement = testimonySequence.Statements[_testimonyIndex].AlternateStatement;
			}
			GameManager.instance.Hud.ShowConversation(openingStatement);
			// The Press button is disabled for any conversation already pressed;
			// _pressedConversations is keyed by Conversation, not by statement index.
			if (_pressedConversations.Contains(openingStatement)) {
				GameManager.instance.Hud.CourtTrialButtons.SetCourtPressButtonActive(false);
			} else {
				GameManager.instance.Hud.CourtTrialButtons.SetCourtPressButtonActive(true);
			}
		}

		/// <summary>
		/// Stops a pending advance so that it cannot restart the sequence after _activeTestimony is
		/// cleared.
		/// </summary>
		public void EndTestimonySequence() {
			if (_advanceTestimonyCoroutine != null) {
				StopCoroutine(_advanceTestimonyCoroutine);
				_advanceTestimonyCoroutine = null;
			}
			_activeTestimony = null;

			ClearTyziasHints();

			GameManager.instance.Hud.CourtTrialButtons.HideCourtTestimonyButtons();
			GameManager.instance.Hud.CourtTrialButtons.HideCourtDefenseButtons();
			GameManager.instance.Hud.CourtTrialButtons.HideCourtArrowButtons();
			GameManager.instance.Hud.CourtTrialButtons.HideCourtHintButton();
			GameManager.instance.Hud.ChangeState(HudState.Explore);
		}

		/// <summary>
		/// Does nothing if the requested target is already active. Otherwise it uses the first
		/// registered zoom with that target; if none is registered, nothing happens.
		/// </summary>
		public void ActivateTrialZoom(TrialZoom.TrialZoomTargets trialTarget) {
			if (ActiveZoom != null && ActiveZoom.Target == trialTarget) {
				return;
			}

			foreach (TrialZoom availableZoom in _availableZooms) {
				if (availableZoom.Target == trialTarget) {
					DoTrialZoom(availableZoom);
					break;
				}
			}
		}

		/// <summary>
		/// Undoes the hero freeze that DoTrialZoom applied; with no active zoom, the call does
		/// nothing.
		/// </summary>
		public void EndTrialZoom() {
			if (ActiveZoom != null) {
				ActiveZoom.EndTrialZoom();
				ActiveZoom = null;
				if (SceneManager.instance != null) {
					SceneManager.instance.UnFreezeHeroComplete();
				}
			}
		}

		public void ClearTyziasHints() {
			ShowTyziasTestimonyHint = false;
			if (TyziasHintTrialItems != null) {
				TyziasHintTrialItems.Clear();
			}
		}

		/// <summary>
		/// Records the current conversation as pressed, then uses the normal or alternate press
		/// outcome and response, depending on which version of the statement is showing.
		/// </summary>
		public void OnWitnessPress() {
			TestimonySequence.TestimonyStatement currentStatement = _activeTestimony.Statements[_testimonyIndex];
			_pressedConversations.Add(GameManager.instance.Hud.GetActiveConversation());
			OutcomeSequence outcome = currentStatement.PressOutcome;
			Conversation responseConvo = currentStatement.PressConversation;
			bool isAlt = false;
			if (currentStatement.ShouldUseAlternateStatement()) {
				outcome = currentStatement.AlternatePressOutcome;
				responseConvo = currentStatement.AlternatePressConversation;
				isAlt = true;
			}

			if (outcome != null) {
				outcome.RunSequence();
			}
			// If running the outcome switched the statement to its alternate, the index is stepped
			// back so that AdvanceTestimony's increment lands on the same statement again, now
			// shown in its alternate form.
			if (!isAlt && currentStatement.ShouldUseAlternateStatement()) {
				_testimonyIndex--;
			}

			// _ignoreConversationEnd makes the next AdvanceTestimony return without moving, and
			// clearing _testimonyStatementActive makes OnConversationAdvance hide all court
			// buttons while the response plays.
			if (responseConvo != null) {
				_ignoreConversationEnd = true;
				_testimonyStatementActive = false;

				GameManager.instance.Hud.CourtTrialButtons.HideCourtTestimonyButtons();
				GameManager.instance.Hud.CourtTrialButtons.ShowCourtDefenseButtons();
				GameManager.instance.Hud.CourtTrialButtons.HideCourtArrowButtons();
				GameManager.instance.Hud.CourtTrialButtons.HideCourtHintButton();
				GameManager.instance.Hud.ChangeState(HudState.Explore);

				GameManager.instance.Hud.ShowConversation(responseConvo);
			}
		}

		/// <summary>
		/// Acts only when the hint outcome will activate. During testimony, the index is stepped
		/// back so the current statement replays after the hint, and the next conversation end is
		/// ignored.
		/// </summary>
		public void OnHintButtonClick() {
			OutcomeSequence hintSeq = HintData.GetPresentOutcome();
			if (hintSeq != null) {
				if (hintSeq.WillActivate()) {
					if (_activeTestimony != null) {
						_testimonyIndex--;
						_ignoreConversationEnd = true;
						_testimonyStatementActive = false;

						GameManager.instance.Hud.CourtTrialButtons.HideCourtTestimonyButtons();
						GameManager.instance.Hud.CourtTrialButtons.ShowCourtDefenseButtons();
						GameManager.instance.Hud.CourtTrialButtons.HideCourtArrowButtons();
						GameManager.instance.Hud.CourtTrialButtons.HideCourtHintButton();
						GameManager.instance.Hud.ChangeState(HudState.Explore);
					}
					hintSeq.RunSequence();
				}
			}
		}

		/// <summary>
		/// Snapshot of the court record window's view, flags and a copy of its presented items;
		/// AdvanceTestimony hands it back through RestoreCourtRecord after the next advance.
		/// </summary>
		public void SetCourtRecordWasOpen(TrialWindow.TrialWindowViews viewToOpen, bool forcePresent, bool allowPresent, bool multiplePresent) {
			_courtRecordWasOpen = true;
			_courtRecordLastViewOpen = viewToOpen;
			_courtRecordForcePresent = forcePresent;
			_courtRecordAllowPresent = allowPresent;
			_courtRecordMultiplePresent = multiplePresent;
			_courtRecordPresentedItems = new List<TrialItemView>(GameManager.instance.Hud.GetCourtRecord().PresentedItems);
		}

		public void ClearCourtRecordWasOpen() {
			_courtRecordWasOpen = false;
			_courtRecordPresentedItems.Clear();
		}

		public void RestoreCourtRecord() {
			GameManager.instance.Hud.RestoreCourtRecord(_courtRecordLastViewOpen, _courtRecordForcePresent, _courtRecordAllowPresent, _courtRecordMultiplePresent, _courtRecordPresentedItems);
			_courtRecordPresentedItems.Clear();
			_courtRecordWasOpen = false;
		}

		/// <summary>
		/// Ignored while a presentation is already in progress, so one present outcome runs at a
		/// time.
		/// </summary>
		public void DoTrialItemPresentOutcome(TrialItemData presentItem, bool playTakeThatVFX = true) {
			if (_presentTrialItemCoroutine == null) {
				_presentTrialItemCoroutine = StartCoroutine(TrialItemPresentCoroutine(presentItem, playTakeThatVFX));
			}
		}

		public void RegisterTrialZoom(TrialZoom zoomToAdd) {
			if (!_availableZooms.Contains(zoomToAdd)) {
				_availableZooms.Add(zoomToAdd);
			}
		}

		public void UnregisterTrialZoom(TrialZoom zoomToRemove) {
			if (_availableZooms.Contains(zoomToRemove)) {
				_availableZooms.Remove(zoomToRemove);
			}
		}

		/// <summary>
		/// Takes effect only until the next RunTestimonySequence, which recomputes both flags.
		/// Meanwhile, testimony buttons stay hidden, and reaching the end restarts the sequence
		/// instead of playing the loop conversation.
		/// </summary>
		public void ResetTestimonyFirstPass() {
			_isFirstTestimonyPass = true;
			_firstPassWasReset = true;
		}

		/// <summary>
		/// False when there is no testimony, or when the index is -1 because no statement is
		/// current.
		/// </summary>
		public bool HasSpecialPresentOutcome() {
			if (_activeTestimony == null || _testimonyIndex == -1) { return false; }
			if (_activeTestimony.Statements[_testimonyIndex].HasSpecialPresentButtonOutcome && _activeTestimony.Statements[_testimonyIndex].SpecialPresentButtonOutcome.WillActivate()) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Clearing _activeTestimony stops OnConversationEnd from advancing. The sequence is kept
		/// in _activeSpecialPresentSeq so that conversation ends are ignored while it runs.
		/// </summary>
		public void RunSpecialPresentOutcome() {
			_activeSpecialPresentSeq = _activeTestimony.Statements[_testimonyIndex].SpecialPresentButtonOutcome;
			_activeTestimony = null;

			GameManager.instance.Hud.CourtTrialButtons.HideCourtTestimonyButtons();
			GameManager.instance.Hud.CourtTrialButtons.ShowCourtDefenseButtons();
			GameManager.instance.Hud.CourtTrialButtons.HideCourtArrowButtons();
			GameManager.instance.Hud.CourtTrialButtons.HideCourtHintButton();
			GameManager.instance.Hud.ChangeState(HudState.Explore);

			_activeSpecialPresentSeq.RunSequence();
		}

		/// <summary>
		/// Sets the index one below the nearest earlier satisfied statement; ending the
		/// conversation then lets AdvanceTestimony increment onto it. For example, at index 3 with
		/// statement 2 unsatisfied and statement 1 satisfied, the index becomes 0 and the advance
		/// shows 1. With no earlier match, the index is unchanged and the advance moves forward.
		/// </summary>
		public void LeftArrowClick() {
			if (_activeTestimony == null) { return; }
			if (GameManager.instance.Hud.GetActiveConversationUI() == null) { return; }

			for (int ctr = _testimonyIndex - 1; ctr >= 0; ctr--) {
				if (_activeTestimony.Statements[ctr].ActivationCondition.IsSatisfied) {
					_testimonyIndex = ctr - 1;
					break;
				}
			}

			GameManager.instance.Hud.GetActiveConversationUI().EndConversation();
		}

		/// <summary>
		/// Ending the conversation triggers AdvanceTestimony, which moves to the next satisfied
		/// statement.
		/// </summary>
		public void RightArrowClick() {
			if (_activeTestimony == null) { return; }
			if (GameManager.instance.Hud.GetActiveConversationUI() == null) { return; }

			GameManager.instance.Hud.GetActiveConversationUI().EndConversation();
		}

		public void UpdateTestimonyIndicators() {
			int numStatements;
			int activeStatementIndex;
			int tyziasHintIndex;
			GetNumAvailableStatements(_activeTestimony, out numStatements, out activeStatementIndex, out tyziasHintIndex);

			GameManager.instance.Hud.CourtTrialButtons.SetActiveTestimonyStatement(activeStatementIndex, tyziasHintIndex);
		}

		public void SetTestimonyIndex(int newTestimonyIndex) {
			_testimonyIndex = newTestimonyIndex;
		}

		/// <summary>
		/// Zooms to each registered zoom that lists the speaker, so the last match ends up active.
		/// _cameraLocked then stops OnConversationAdvance from rezooming per speaker until
		/// UnlockCamera.
		/// </summary>
		public void LockCameraOnNPC(ConversationSpeaker.SpeakerIdTypes speakerId) {
			_cameraLocked = true;
			foreach (TrialZoom availableZoom in _availableZooms) {
				foreach (ConversationSpeaker.SpeakerIdTypes availableSpeakerId in availableZoom.AssignedSpeakers) {
					if (speakerId == availableSpeakerId) {
						if (ActiveZoom != availableZoom) {
							DoTrialZoom(availableZoom);
						}
					}
				}
			}
		}

		public void UnlockCamera() {
			_cameraLocked = false;
		}

		private void DoTrialZoom(TrialZoom newZoom) {
			ActiveZoom = newZoom;
			ActiveZoom.DoTrialZoom();
			SceneManager.instance.FreezeHeroComplete();
		}

		/// <summary>
		/// Handles two jobs for each new line: court button visibility for the current statement,
		/// then a camera zoom toward the line's speaker.
		/// </summary>
		private void OnConversationAdvance(ConversationLine nextLine) {
			if (_activeTestimony != null) {
				if (_testimonyIndex != -1 && _activeTestimony.Statements[_testimonyIndex] != null) {
					bool isLastStatement = false;
					// In this method, setting isLastStatement before the check below means all
					// court buttons are hidden. That happens while a special present sequence
					// runs; once it has finished, the reference is dropped.
					if (_activeSpecialPresentSeq != null) {
						if (_activeSpecialPresentSeq.IsSequenceRunning()) {
							isLastStatement = true;
						} else {
							_activeSpecialPresentSeq = null;
						}
					}
					if (!_testimonyStatementActive) {
						isLastStatement = true;
					}
					
					if (!isLastStatement) {
						if (!(_activeTestimony.Statements[_testimonyIndex].ShouldUseAlternateStatement())) {
							// The incoming line is compared with the final line of whichever
							// version of the statement is showing.
							int lastIndex = _activeTestimony.Statements[_testimonyIndex].Statement.Lines.Count - 1;
							if (_activeTestimony.Statements[_testimonyIndex].Statement.Lines[lastIndex] == nextLine) {
								isLastStatement = true;
							}
						} else {
							int lastIndex = _activeTestimony.Statements[_testimonyIndex].AlternateStatement.Lines.Count - 1;
							if (_activeTestimony.Statements[_testimonyIndex].AlternateStatement.Lines[lastIndex] == nextLine) {
								isLastStatement = true;
							}
						}
						if (!PressOnFinalStatementOnly) {
							isLastStatement = true;
						}
						// On a first pass, only the defense buttons show, even at a statement's
						// last line.
						if (isLastStatement && !_isFirstTestimonyPass) {
							GameManager.instance.Hud.CourtTrialButtons.ShowCourtTestimonyButtons();
							GameManager.instance.Hud.CourtTrialButtons.HideCourtDefenseButtons();
							GameManager.instance.Hud.CourtTrialButtons.ShowCourtHintButton();
						} else {
							GameManager.instance.Hud.CourtTrialButtons.HideCourtTestimonyButtons();
							GameManager.instance.Hud.CourtTrialButtons.HideCourtHintButton();
							GameManager.instance.Hud.CourtTrialButtons.ShowCourtDefenseButtons();
						}
						
						// Arrows and hints are not shown on first pass
						if (!_isFirstTestimonyPass) {
							int numStatements;
							int activeStatementIndex;
							int tyziasHintIndex;
							GetNumAvailableStatements(_activeTestimony, out numStatements, out activeStatementIndex, out tyziasHintIndex);

							GameManager.instance.Hud.CourtTrialButtons.ShowCourtArrowButtons(numStatements);
							GameManager.instance.Hud.CourtTrialButtons.SetActiveTestimonyStatement(activeStatementIndex, tyziasHintIndex);
							bool isAnotherEarlierStatement = false;
							// The left arrow is enabled only if some earlier statement is
							// satisfied, and the right arrow only if some later one is.
							for (int ctr = _testimonyIndex - 1; ctr >= 0; ctr--) {
								if (_activeTestimony.Statements[ctr].ActivationCondition.IsSatisfied) {
									isAnotherEarlierStatement = true;
									break;
								}
							}
							GameManager.instance.Hud.CourtTrialButtons.SetLeftArrowActive(isAnotherEarlierStatement);
							bool isAnotherLaterStatement = false;
							for (int ctr = _testimonyIndex + 1; ctr < _activeTestimony.Statements.Count; ctr++) {
								if (_activeTestimony.Statements[ctr].ActivationCondition.IsSatisfied) {
									isAnotherLaterStatement = true;
									break;
								}
							}
							GameManager.instance.Hud.CourtTrialButtons.SetRightArrowActive(isAnotherLaterStatement);
						}
					} else {
						GameManager.instance.Hud.CourtTrialButtons.HideCourtTestimonyButtons();
						GameManager.instance.Hud.CourtTrialButtons.HideCourtArrowButtons();
						GameManager.instance.Hud.CourtTrialButtons.HideCourtDefenseButtons();
						GameManager.instance.Hud.CourtTrialButtons.HideCourtHintButton();
					}
				}
			}

			// Zoom follows speakers only while zoomed or during testimony. The first zoom whose
			// AssignedSpeakers includes the line's speaker is used, and the method returns after
			// it.
			if (ActiveZoom != null || _activeTestimony != null) {
				if (_cameraLocked) {
					return;
				}

				foreach (TrialZoom availableZoom in _availableZooms) {
					foreach (ConversationSpeaker.SpeakerIdTypes speakerId in availableZoom.AssignedSpeakers) {
						if (nextLine.SpeakerId == speakerId) {
							if (ActiveZoom != availableZoom) {
								DoTrialZoom(availableZoom);
							}
							return;
						}
					}
				}
				// A named speaker with no zoom is logged. A line with no speaker that is not a
				// player option ends the zoom.
				if (nextLine.SpeakerId != ConversationSpeaker.SpeakerIdTypes.None) {
					Debug.LogError("Speaker " + nextLine.SpeakerId.ToString() + " not found in trial zooms!");
				} else if (!nextLine.IsPlayerOption) {
					EndTrialZoom();
				}
			}
		}

		/// <summary>
		/// Conversation ends are ignored while a special present sequence is still running;
		/// otherwise an active testimony schedules AdvanceTestimony.
		/// </summary>
		private void OnConversationEnd() {
			if (_activeSpecialPresentSeq != null) { 
				if (_activeSpecialPresentSeq.IsSequenceRunning()) {
					return;
				}
			}
			if (_activeTestimony != null) {
				_advanceTestimonyCoroutine = StartCoroutine(AdvanceTestimony());
			}
		}

		/// <summary>
		/// Counts the satisfied statements and maps _testimonyIndex and the hint statement into
		/// that compact numbering. For example, with five statements where 1 and 3 are unsatisfied
		/// and _testimonyIndex is 4, the counts are numStatements 3 and activeStatementIndex 2. If
		/// several statements qualify for the hint, the last one wins. Values stay -1 when nothing
		/// matches.
		/// </summary>
		private void GetNumAvailableStatements(TestimonySequence sequence, out int numStatements, out int activeStatementIndex, out int tyziasHintIndex) {
			numStatements = 0;
			activeStatementIndex = -1;
			tyziasHintIndex = -1;
			for (int ctr = 0; ctr < sequence.Statements.Count; ctr++) {
				if (sequence.Statements[ctr].ActivationCondition.IsSatisfied) {
					if (_testimonyIndex == ctr) {
						activeStatementIndex = numStatements;
					}
					if (ShowTyziasTestimonyHint) {
						if (sequence.Statements[ctr].SuccessEvidence != null || sequence.Statements[ctr].HasSpecialPresentButtonOutcome) {
							tyziasHintIndex = numStatements;
						}
					}
					numStatements++;
				}
			}
		}

		/// <summary>
		/// Waits 0.75 seconds after the VFX, or one frame without it, before resolving the
		/// presentation.
		/// </summary>
		private IEnumerator TrialItemPresentCoroutine(TrialItemData presentItem, bool playTakeThatVFX) {
			if (playTakeThatVFX) {
				GameManager.instance.Hud.ScreenVFX.TriggerTakeThatVFX();
				yield return new WaitForSeconds(0.75f);
			} else {
				yield return null;
			}

			// The court buttons are changed only when the active scene has this exact name.
			if (SceneWrangler.instance.ActiveScene == "007 Trial Minigame") {
				GameManager.instance.Hud.CourtTrialButtons.HideCourtTestimonyButtons();
				GameManager.instance.Hud.CourtTrialButtons.ShowCourtDefenseButtons();
				GameManager.instance.Hud.CourtTrialButtons.HideCourtArrowButtons();
				GameManager.instance.Hud.CourtTrialButtons.HideCourtHintButton();
			}

			LastItemPresented = presentItem;

			// Outside testimony, the item's own present outcome runs, if it has one.
			if (_activeTestimony == null) {
				OutcomeSequence noTrialItemPresentOutcome = presentItem.GetPresentOutcome();
				if (noTrialItemPresentOutcome != null) {
					noTrialItemPresentOutcome.RunSequence();
				}
				_presentTrialItemCoroutine = null;
				yield break;
			}

			TestimonySequence.TestimonyStatement currentStatement = _activeTestimony.Statements[_testimonyIndex];
			bool alternateSucceed = false;
			// Success requires the item to be the statement's SuccessEvidence and, when
			// SuccessRequiresAlternateStatement is set, an AlternateStatementCounter above zero.
			if (currentStatement.SuccessEvidence == presentItem) {
				if (!currentStatement.SuccessRequiresAlternateStatement) {
					alternateSucceed = true;
				} else {
					if (currentStatement.AlternateStatementCounter.GetValue() > 0) {
						alternateSucceed = true;
					}
				}
			}
			OutcomeSequence presentOutcome = null;
			if (alternateSucceed) {
				presentOutcome = currentStatement.SuccessOutcome;
			} else {
				IncorrectEvidencePresentCounter.Increment();
				// For example, with IncorrectEvidenceTries at 3, the first two wrong presentations
				// run the default outcome and the third runs the game-over outcome.
				if (IncorrectEvidencePresentCounter.GetValue() >= _activeTestimony.IncorrectEvidenceTries) {
					presentOutcome = _activeTestimony.GameOverOutcome;
				} else {
					presentOutcome = _activeTestimony.IncorrectEvidenceDefaultOutcome;
				}
			}
			// A wrong present whose outcome has no exit keeps the testimony, and the statement
			// replays after the next conversation end is skipped. Success, or an outcome with an
			// exit, drops the testimony.
			if (!presentOutcome.HasExitOutcome() && !alternateSucceed) {
				_ignoreConversationEnd = true;
				_testimonyStatementActive = false;
			} else {
				_activeTestimony = null;
			}

			GameManager.instance.Hud.CourtTrialButtons.HideCourtTestimonyButtons();
			GameManager.instance.Hud.CourtTrialButtons.ShowCourtDefenseButtons();
			GameManager.instance.Hud.CourtTrialButtons.HideCourtArrowButtons();
			GameManager.instance.Hud.CourtTrialButtons.HideCourtHintButton();
			GameManager.instance.Hud.ChangeState(HudState.Explore);

			// Decremented in both cases, so a kept testimony resumes on the same statement.
			_testimonyIndex--;
			presentOutcome.RunSequence();
			_presentTrialItemCoroutine = null;
		}

		/// <summary>
		/// Consumes _ignoreConversationEnd without moving; otherwise it resumes on the next frame.
		/// </summary>
		private IEnumerator AdvanceTestimony() {
			if (_ignoreConversationEnd) {
				_ignoreConversationEnd = false;
				_advanceTestimonyCoroutine = null;
				yield break;
			}

			yield return null;

			// An index of -1 follows the loop conversation or a step back from statement 0, and
			// restarts the sequence. The first time, it also marks the first pass as done and
			// writes a checkpoint save, so later runs are non-first passes.
			if (_testimonyIndex == -1) {
				if (_activeTestimony.TestimonyFirstPassCounter.GetValue() == 0) {
					_activeTestimony.TestimonyFirstPassCounter.Increment();
					GameManager.instance._saveManager.CreateCheckpointSave(GameManager.instance._dynamicDataManager);
				}
				RunTestimonySequence(_activeTestimony);
			} else {
				// Skips unsatisfied statements and picks the alternate version where the statement
				// calls for it.
				_testimonyIndex++;
				Conversation loopConvo = null;
				while (_testimonyIndex < _activeTestimony.Statements.Count) {
					if (_activeTestimony.Statements[_testimonyIndex].ActivationCondition.IsSatisfied) {
						loopConvo = _activeTestimony.Statements[_testimonyIndex].Statement;
						if (!_activeTestimony.Statements[_testimonyIndex].ShouldUseAlternateStatement()) {
							break;
						}
						loopConvo = _activeTestimony.Statements[_testimonyIndex].AlternateStatement;
						break;
					}
					_testimonyIndex++;
				}
				if (loopConvo != null) {
					_testimonyStatementActive = true;
					GameManager.instance.Hud.ShowConversation(loopConvo);
					if (_pressedConversations.Contains(loopConvo)) {
						GameManager.instance.Hud.CourtTrialButtons.SetCourtPressButtonActive(false);
					} else {
						GameManager.instance.Hud.CourtTrialButtons.SetCourtPressButtonActive(true);
					}
				} else if (ReplayLoopConvo || (_isFirstTestimonyPass && !_firstPassWasReset)) {
					_firstPassWasReset = false;
					GameManager.instance.Hud.CourtTrialButtons.HideCourtTestimonyButtons();
					GameManager.instance.Hud.CourtTrialButtons.ShowCourtDefenseButtons();
					GameManager.instance.Hud.CourtTrialButtons.HideCourtHintButton();
					// The defense button is shown during the loop only if the sequence asks for
					// it.
					if (!_activeTestimony.ShowMenuButtonDuringLoop) {
						GameManager.instance.Hud.CourtTrialButtons.HideCourtDefenseButtons();
					}
					_testimonyIndex = -1;
					GameManager.instance.Hud.ShowConversation(_activeTestimony.LoopConversation);
				} else {
					_testimonyIndex = -1;
					RunTestimonySequence(_activeTestimony);
				}
			}

			// The court record is reopened in the state saved by SetCourtRecordWasOpen once the
			// advance is done.
			if (_courtRecordWasOpen) {
				RestoreCourtRecord();
			}
			_courtRecordWasOpen = false;
			_advanceTestimonyCoroutine = null;
		}
		
		private List<TrialZoom> _availableZooms = new List<TrialZoom>();
		/// <summary>
		/// -1 means no statement is current, for example before a run starts or while the loop
		/// conversation plays.
		/// </summary>
		private int _testimonyIndex = -1;
		private List<Conversation> _pressedConversations = new List<Conversation>();

		private TestimonySequence _activeTestimony;
		/// <summary>
		/// When set, the next AdvanceTestimony clears it and returns without advancing.
		/// </summary>
		private bool _ignoreConversationEnd = false;
		private bool _isFirstTestimonyPass = false;
		private bool _firstPassWasReset = false;
		/// <summary>
		/// False while a press, hint or wrong-evidence response plays in place of the statement, so
		/// court buttons stay hidden.
		/// </summary>
		private bool _testimonyStatementActive = false;
		/// <summary>
		/// Set by RunSpecialPresentOutcome; it blocks conversation-end advancing until the sequence
		/// stops running.
		/// </summary>
		private OutcomeSequence _activeSpecialPresentSeq;

		private bool _cameraLocked = false;

		private bool _courtRecordWasOpen = false;
		private bool _courtRecordForcePresent = false;
		private bool _courtRecordAllowPresent = false;
		private bool _courtRecordMultiplePresent = false;
		private TrialWindow.TrialWindowViews _courtRecordLastViewOpen;
		private List<TrialItemView> _courtRecordPresentedItems = new List<TrialItemView>();

		private Coroutine _advanceTestimonyCoroutine;
		private Coroutine _presentTrialItemCoroutine;
	}
}
