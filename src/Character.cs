/*
 * Base MonoBehaviour for animated characters that walk with a PolyNavAgent. Unity lifecycle
 * callbacks call the abstract Init, Shutdown and UpdateCharacter hooks. Each Update derives the
 * north/south move direction and the left/right facing from the agent's velocity. It then sets
 * scale from floor markers or a perspective map supplied by SetFloorMarkers, and interpolates
 * sprite depth between the markers' z values. A counter subscription switches the Interactable on
 * or off. A pause flag with a countdown timer and a separate freeze flag decide whether walk
 * requests move the agent, are dropped, or report arrival at once.
 */
using System;
using UnityEngine;


namespace AdventureCore {
	public abstract class Character : MonoBehaviour, ICounterListener {

		// audio
		[SerializeField]
		private FootstepSFXData.CharacterModifier modifier = FootstepSFXData.CharacterModifier.None;
		[SerializeField]
		[Tooltip("Only set this if you want the characters footsteps to be local instead of world sounds.")]
		private AudioSource localFootstepSFX;



		public Facing SpriteArtSourceFacing = Facing.Left; // which way the character art was drawn by default
		public Transform SpriteTransform;
		/// <summary>
		/// Applied on top of whatever scale UpdateScale computes, for x and y alike.
		/// </summary>
		public float ScaleMultiplier = 1f;

		/// <summary>
		/// Taken from the front and rear marker transforms' localScale.y; stays 1 until a marker is
		/// supplied.
		/// </summary>
		private float _frontScale = 1.0f;
		private float _rearScale = 1.0f;

		private Facing _lastFacing = Facing.None;

		/// <summary>
		/// Largest distance inside one map cell, so sample weights computed as this minus a
		/// distance stay at or above zero.
		/// </summary>
		private const float SqrtOf2 = 1.4142135f;

		private PolyNavAgent _polyNavAgent;

		private Interactable _interactable;

		public CounterData InteractableCounter;
		private Vector3 _rearFloorMarker;
		private Vector3 _frontFloorMarker;

		private Animator _animator;

		private MoveDir _lastMoveDir = MoveDir.None;

		private bool _canMove = true;

		private Vector3 _sceneLeft;

		//leaving here in case we still need to fall back on this without a perspective mask
		private HeroScaleHandler scaleHandler;

		/// <summary>
		/// Indexed [x, y] and already converted to scale values, not raw pixel values; null until
		/// SetFloorMarkers gets a texture.
		/// </summary>
		private float[,] _perspectiveMap;

		protected int _lastEmotionIndex = -1;
		/// <summary>
		/// Velocity y must pass this to change the move direction, so slow drift keeps the last
		/// direction.
		/// </summary>
		private static float minMoveFacingThreshold = .1f;

		/// <summary>
		/// Seconds left on a PauseAllActions pause; zero means no timed pause is running.
		/// </summary>
		private float _pauseActionTimer = 0;

		private bool _allMovementFrozen = false;
		protected bool _isSpeaking = false;
		protected bool _debugEmotions = false;
		public abstract CharacterType GetCharacterType();

		public PolyNavAgent PolyNavAgent { get { return _polyNavAgent; } }

		public Interactable CharInteractable { get { return _interactable; } }

		public Animator Animator { get { return _animator; } }

		private Action OnFinishAction;

		/// <summary>
		/// Calls OnMoveDirChange only on a real change, so assigning the same direction every frame
		/// costs nothing.
		/// </summary>
		protected MoveDir _moveDir {
			get { return _lastMoveDir; }
			set {
				if (_lastMoveDir != value) {
					// save new character facing direction
					_lastMoveDir = value;
					OnMoveDirChange();
				}
			}
		}

		/// <summary>
		/// The first change away from None is stored silently. For example, Awake setting Left from
		/// None calls nothing, while a later switch to Right calls OnFacingChange.
		/// </summary>
		protected Facing _faceDirection {
			get { return _lastFacing; }
			set {
				if (_lastFacing != value) {
					// save new character facing direction
					bool _runCallback = true;
					if (_lastFacing == Facing.None) {
						_runCallback = false;
					}
					_lastFacing = value;
					if (_runCallback) {
						OnFacingChange();
					}

				}
			}
		}

		public bool CanMove { get { return _canMove; } }

		protected virtual void OnFacingChange() { }
		protected virtual void OnMoveDirChange() { }

		public enum CharacterType {
			Hero,
			NPC
		}

		// public API:
		// let this be called externally to update the facing and animation state
		public abstract void Init();

		public abstract void Shutdown();


		public abstract void UpdateCharacter();

		public bool IsMoving() {

			if (_polyNavAgent == null) {
				return false;
			}

			return _polyNavAgent.currentSpeed > 0f;
		}

		public bool IsSpeaking() {
			return _isSpeaking;
		}

		public int GetLastEmotionIndex() {
			return _lastEmotionIndex;
		}

		//there has got to be a better way of doing this.... 
		public abstract void PlaySpeakingAnim(int aEmotionIndex);
		public abstract void StopSpeakingAnim();


		/// <summary>
		/// The animator on the sprite child is preferred, with this object's animator as the
		/// fallback.
		/// </summary>
		private void Awake() {

			_polyNavAgent = GetComponent<PolyNavAgent>();
			_interactable = GetComponent<Interactable>();
			if (SpriteTransform) {
				_animator = SpriteTransform.GetComponent<Animator>();
			}
			if (_animator == null) {
				_animator = GetComponent<Animator>();
			}


			if (SpriteTransform == null) {
				Debug.LogError("Sprite transform missing for Character " + gameObject.name);
			}

			Facing _tempFacing = GetFacing();
			if (_tempFacing != Facing.None) {
				_faceDirection = _tempFacing;
			}
		}

		/// <summary>
		/// Counter listeners and counter-driven animation parameters are set up before Init. Facing
		/// is read again after Init.
		/// </summary>
		void Start() {

			// find interactable relating to this char data
			if (InteractableCounter != null) {
				ListenToInteractableCounter();
			}

			CounterAnimationParamDriver[] _driverComps = GetComponents<CounterAnimationParamDriver>();
			if (_driverComps != null) {
				foreach (var _comp in _driverComps) {
					_comp.ForceUpdateCounters();
				}
			}


			Init();

			Facing _tempFacing = GetFacing();
			if (_tempFacing != Facing.None) {
				_faceDirection = _tempFacing;
			}

		}

		/// <summary>
		/// OnEnable runs before Start on the first enable, so Init can run here and again in Start.
		/// </summary>
		private void OnEnable() {

			if (GameManager.instance != null) {
				Init();
			}

			if (SceneManager.instance && InteractableCounter != null) {
				ListenToInteractableCounter();
			}

		}

		// Listens to the interactable counter once, and follows its value now.
		private void ListenToInteractableCounter() {
			// Unregistering first keeps a single registration when both OnEnable and Start reach
			// this.
			SceneManager.instance.UnregisterCounterListener(InteractableCounter, this);
			SceneManager.instance.RegisterCounterListener(InteractableCounter, this);
			// Pushes the current value so the Interactable's state is right without waiting for a
			// change.
			CounterChanged(InteractableCounter, InteractableCounter.GetValue());
		}

		private void OnDisable() {
			if (SceneManager.instance && InteractableCounter != null) {
				SceneManager.instance.UnregisterCounterListener(InteractableCounter, this);
			}

			Shutdown();
		}

		public void CounterChanged(CounterData counter, int newValue) {
			// update the enabled state of this character based on the new character state
			if (counter == InteractableCounter) {
				// Any positive value enables interaction; zero or a negative value disables it.
				if (newValue > 0) {
					CharInteractable.enabled = true;
				} else {
					CharInteractable.enabled = false;
				}
			}
		}

		/// <summary>
		/// Update counts the timer down and clears the pause when it reaches zero.
		/// </summary>
		public void PauseAllActions(float forSeconds = 2f) {
			_canMove = false;
			_pauseActionTimer = forSeconds;
		}

		/// <summary>
		/// Has no effect while a timed pause is still counting, so a timed pause can't be cut short
		/// here.
		/// </summary>
		public void UnPauseAllActions() {
			if (_pauseActionTimer <= 0) {
				_canMove = true;
			}
		}

		public virtual void StopMovement() {
			_polyNavAgent.Stop();


		}
		/// <summary>
		/// Sets no timer, so movement stays blocked until an UnPause call.
		/// </summary>
		public void PauseMovement() {
			_canMove = false;
		}

		public void UnPauseMovement() {
			if (_pauseActionTimer <= 0) {
				_canMove = true;
			}
		}

		/// <summary>
		/// Separate from the pause flag: frozen walk requests report arrival at once through
		/// FakeDestinationReached.
		/// </summary>
		public void FreezeAllMovement() {
			_allMovementFrozen = true;
		}

		public void UnFreezeAllMovement() {
			_allMovementFrozen = false;
		}

		public void WalkToPointer() {
			// A paused request is dropped without reporting arrival, unlike the frozen case below.
			if (!_canMove) { return; }
			if (_allMovementFrozen) {
				_polyNavAgent.FakeDestinationReached();
				return;
			}

			WalkToPosition(Camera.main.ScreenToWorldPoint(Input.mousePosition));
		}

		public void WalkToPosition(Vector3 position) {
			// Doesn't check the pause flag; with no nav map it reports arrival rather than moving.
			if (_allMovementFrozen || _polyNavAgent.polyNav == null) {
				_polyNavAgent.FakeDestinationReached();
				return;
			}

			_polyNavAgent.SetDestination(position);
		}

		public void FaceTarget(Interactable _target) {

			// An override on the target wins; otherwise the sign of the x difference decides, and
			// equal x leaves facing unchanged.
			if (_target.InteractionFacingOverride == Facing.None) {
				if (transform.position.x - _target.transform.position.x < 0f) {

					_faceDirection = Facing.Right;
				} else if (transform.position.x - _target.transform.position.x > 0f) {
					_faceDirection = Facing.Left;
				}
			} else {
				_faceDirection = _target.InteractionFacingOverride;
			}
		}

		public void FaceTarget(Hero aTarget) {
			if (aTarget == null) { return; }
			if (transform.position.x - aTarget.transform.position.x < 0f) {

				_faceDirection = Facing.Right;
			} else if (transform.position.x - aTarget.transform.position.x > 0f) {
				_faceDirection = Facing.Left;
			}
		}

		/// <summary>
		/// A null rear or front marker moves that marker to the origin but keeps the earlier scale.
		/// </summary>
		public void SetFloorMarkers(Transform leftCam, Transform rear, Transform front, HeroScaleHandler _ScaleHandler, Texture2D perspectiveMap) {
			if (leftCam != null) {
				_sceneLeft = leftCam.position;
			}
			if (rear != null) {
				_rearFloorMarker = rear.position;
				_rearScale = rear.localScale.y;
			} else {
				_rearFloorMarker = Vector3.zero;
			}
			if (front != null) {
				_frontFloorMarker = front.position;
				_frontScale = front.localScale.y;
			} else {
				_frontFloorMarker = Vector3.zero;

			}
			if (_ScaleHandler != null) {
				scaleHandler = _ScaleHandler;
			}

			if (perspectiveMap != null) {
				_perspectiveMap = new float[perspectiveMap.width, perspectiveMap.height];

				var pixels = perspectiveMap.GetPixels();
				for (int x = 0; x < perspectiveMap.width; x++) {
					// GetPixels is row-major starting at the bottom row, hence y * width + x. Red
					// 0 gives the rear scale and red 1 gives the front scale, so rear 0.5, front
					// 1.5 and red 0.5 give 1.0.
					for (int y = 0; y < perspectiveMap.height; y++) {
						// Get a value between 0 and 1 from the image
						float value = pixels[y * perspectiveMap.width + x].r;
						// Apply this to the perspectiveMap array
						_perspectiveMap[x, y] = Mathf.Lerp(_rearScale, _frontScale, value);
					}
				}
			}

			UpdateScale();
		}

		public void TriggerFootstep() {

			// determine what we are walking on
			int _layer = (1 << LayerMask.NameToLayer("Floor"));

			// A circle of radius 0.1 is swept 1 unit along the agent's moving direction. A hit
			// collider carrying a Floor component picks the material; anything else falls back to
			// Generic.
			RaycastHit2D hit = Physics2D.CircleCast(transform.position, 0.1f, _polyNavAgent.movingDirection, 1f, _layer);

			Floor.Material mat;

			if (hit.collider != null && hit.collider.GetComponent<Floor>() != null) {
				mat = hit.collider.GetComponent<Floor>().mat;
			} else {
				mat = Floor.Material.Generic;
			}

			// With no local source the manager plays the sound; otherwise its clip goes through
			// the local AudioSource.
			if (localFootstepSFX == null) {

				GameManager.instance.FootstepSFXManager.TriggerFootstep(mat, modifier, this);
			} else {
				localFootstepSFX.clip = GameManager.instance.FootstepSFXManager.GetSFX(mat, modifier);
				localFootstepSFX.Play();
			}

		}

		public void Update() {
			// The timer runs only while paused. If movement is re-enabled some other way, a
			// leftover timer is cleared.
			if (!_canMove && _pauseActionTimer > 0) {
				_pauseActionTimer -= Time.deltaTime;
				if (_pauseActionTimer <= 0) {
					_pauseActionTimer = 0;
					UnPauseAllActions();
				}
			} else if (_canMove && _pauseActionTimer > 0) {
				_pauseActionTimer = 0;

			}


			// make sure we're moving fast enough to really raise facing/movedir check flags
			if (_polyNavAgent != null) {
				// With speed 2 and a normalized direction of (0.999, 0.04), y is 0.08, below the
				// threshold, so the move direction is left alone.
				Vector3 _movingDir = _polyNavAgent.movingDirection.normalized * _polyNavAgent.currentSpeed;

				// set the last move dir based on y direction moved most recently
				if (_movingDir.y > minMoveFacingThreshold) {
					_moveDir = MoveDir.North;
				} else if (_movingDir.y < -minMoveFacingThreshold) {
					_moveDir = MoveDir.South;
				}



				// set the last facing direction based on x direction moved most recently
				if (IsMoving()) {
					// Unlike the move direction, facing needs only a nonzero x while moving.
					if (_movingDir.x > 0) {
						_faceDirection = Facing.Right;
					} else if (_movingDir.x < 0) {
						_faceDirection = Facing.Left;
					}
				}

			}

			// find out how to size the sprite
			UpdateScale();

			UpdateCharacter();

			Vector3 _pos = transform.position;

			// InverseLerp clamps to 0..1, so positions past either marker use that marker's depth.
			float _percentFromRearToFrontFloor = Mathf.InverseLerp(_rearFloorMarker.y, _frontFloorMarker.y, _pos.y);

			// update sprite depth between the rear and front floor markers
			if (SpriteTransform != null) {
				Vector3 _spritePos = SpriteTransform.localPosition;
				_spritePos.z = Mathf.Lerp(_rearFloorMarker.z, _frontFloorMarker.z, _percentFromRearToFrontFloor);
				SpriteTransform.localPosition = _spritePos;
			}
		}

		// convert character facing into normal sprite facing unit
		public virtual Facing GetFacing() {
			// A flipped sprite shows the opposite of the direction the art was drawn facing.
			if (SpriteTransform.GetComponent<SpriteRenderer>().flipX) {
				if (SpriteArtSourceFacing == Facing.Left) {
					return Facing.Right;
				} else {
					return Facing.Left;
				}

			} else {
				if (SpriteArtSourceFacing == Facing.Left) {
					return Facing.Left;
				} else {
					return Facing.Right;
				}
			}
		}

		// force facing to this direction
		public void SwitchFacing(Facing _facing) {
			_faceDirection = _facing;
		}

		public void SetAnimFinish(Action _onFinishAction) {
			OnFinishAction = _onFinishAction;
		}

		/// <summary>
		/// Cleared after the call, so a callback registered from inside the action is discarded
		/// too.
		/// </summary>
		public void OneShotAnimationFinished() {
			if (OnFinishAction != null) {
				OnFinishAction();
				OnFinishAction = null;
			}

		}
		public Action GetAnimFinishAction() {
			return OnFinishAction;
		}

		/// <summary>
		/// Uses the perspective map first, then the scale handler, then a linear blend between the
		/// marker scales.
		/// </summary>
		private void UpdateScale() {

			Vector3 _pos = transform.position;
			float _percentFromRearToFrontFloor = Mathf.InverseLerp(_rearFloorMarker.y, _frontFloorMarker.y, _pos.y);
			float scale = 1;
			//if we have perspective map, use it.

			if (_perspectiveMap != null) {

				// Two map samples per world unit, measured from the scene's left edge for x and
				// from the front marker for y, clamped into the map.
				float x = Mathf.Clamp((_pos.x - _sceneLeft.x) * 2f, 0f, _perspectiveMap.GetLength(0) - 1);
				float y = Mathf.Clamp((-_frontFloorMarker.y + _pos.y) * 2f, 0f, _perspectiveMap.GetLength(1) - 1);
				int floorX = Mathf.Max(Mathf.FloorToInt(x), 0);
				// Samples from floor to ceil inclusive. For x = 3.4 that is columns 3 and 4, and
				// for x = 3.0 it is only column 3.
				int cielX = Mathf.Min(Mathf.CeilToInt(x) + 1, _perspectiveMap.GetLength(0));
				int floorY = Mathf.Max(Mathf.FloorToInt(y), 0);
				int cielY = Mathf.Min(Mathf.CeilToInt(y) + 1, _perspectiveMap.GetLength(1));
				float weightedTotal = 0;
				float total = 0;

				for (int j = floorX; j < cielX; j++) {
					for (int k = floorY; k < cielY; k++) {
						var point = _perspectiveMap[j, k];
						// Nearer samples weigh more. For x = 3.4 on one row, column 3 gets weight
						// 1.014 and column 4 gets 0.814.
						var distance = SqrtOf2 - new Vector2(x - j, y - k).magnitude;
						total += distance;
						weightedTotal += point * distance;

					}
				}
				scale = weightedTotal / total;
			} else {

				if (scaleHandler != null) {
					scale = scaleHandler.DetermineScale(_pos);
				} else {

					scale = Mathf.Lerp(_rearScale, _frontScale, _percentFromRearToFrontFloor);
				}
			}

			// Z scale is held at 1 while x and y share the same value.
			transform.localScale = new Vector3(scale * ScaleMultiplier, scale * ScaleMultiplier, 1f);
		}
	}
}
