using UnityEngine;

namespace AdventureCore {
	public class Hero : Character {

		[HideInInspector]
		public HeroNum hero;

		public Transform FollowerPos;

		public bool BlockSortingOrderCheck = false;


		private SpriteRenderer _renderer;
		public SpriteRenderer SpriteRenderer {
			get {
				if (_renderer == null) {
					_renderer = SpriteTransform.GetComponent<SpriteRenderer>();
				}
				return _renderer;
			}
		}

		private bool _followerFacingLocked = false;

		int _debugLastEmotionIndex = -1;

		// because I'm lazy and there's always one party, one leader... :)
		public static HeroNum ActiveHero { get { return SceneManager.instance.CurrentHero.hero; } }


		public override CharacterType GetCharacterType() {
			return CharacterType.Hero;
		}

		// public API:
		// let this be called externally to update the facing and animation state
		private bool _facingIntSet = false;
		public override void Init() {
			_facingIntSet = false;
		}


		public override void Shutdown() {

		}

		public override void UpdateCharacter() {

			// kickstart facing int for anim controller
			if (!_facingIntSet && _faceDirection != Facing.None) {
				// Done once per Init, and only once a facing exists, so the animator starts with a
				// facing even if OnFacingChange has not fired yet.
				Animator.SetInteger("Facing", (int)_faceDirection);
				_facingIntSet = true;
			}

			bool _isMoving = IsMoving();

			// idle follower logic
			// if this hero is a follower in the current party, face the active hero
			bool _otherHeroInParty = false;
			bool _activeHeroMoving = false;
			bool _followerLocked = false;

			if (SceneManager.instance != null && SceneManager.instance.CurrentHero != null && SceneManager.instance.CurrentParty != null) {

				// if this hero is not the active controlled hero BUT is a member of the current playable party (obviously an npc)
				if (SceneManager.instance.CurrentHero != this && SceneManager.instance.CurrentParty.GetHero(hero) != null) {
					// A follower is a hero in the current party that is not the controlled hero.
					_otherHeroInParty = true;
				}
				// if the other party member is set to have a locked position
				if (SceneManager.instance.CurrentParty.IsFollowerDestLocked()) {
					_followerLocked = true;
				}

				if (SceneManager.instance.CurrentHero.IsMoving()) {
					_activeHeroMoving = true;
				}
			}
			//if we are waiting of dialog, stop playing this idle anim
			if (GameManager.instance.Hud.GetActiveConversationUI() != null) {
				// While a conversation UI is open, idle interrupts are blocked and any queued one
				// is cleared so it cannot fire when the dialog ends.
				Animator.SetBool("DisableIdleInterrupt", true);
				Animator.ResetTrigger("IdleInterrupt");
			} else {
				Animator.SetBool("DisableIdleInterrupt", false);
			}
			//if other hero ahead is moving, we should be moving, since we animate diff we gotta move seperate from them


			if (!_isMoving && _otherHeroInParty &&
				!_followerFacingLocked && !_followerLocked) {
				// An idle, unlocked follower copies "Moving" from the active hero so it animates
				// walking even when its own IsMoving is false.
				if (_activeHeroMoving) {
					_isMoving = true;
				}
			}
			Animator.SetBool("Moving", _isMoving);

			if (!_isMoving && !_followerFacingLocked) {
				if (_otherHeroInParty) {
					// Only idle, unlocked followers turn toward the active hero; the controlled
					// hero never does.
					FaceTarget(SceneManager.instance.CurrentHero);
				}
			}
		}

		// I hate this function, but it's here to force a pre-render sorting order on hero and followers in party
		// It's purpose is to make the active hero always in front when they are overlapping but the follower is at a higher sort order than they should be (like when they are in the path background)
		private void LateUpdate() {
			if (BlockSortingOrderCheck) {
				return;
			}
			// scene manager null is used to prevent issues with always calling update sorting in heroitems system (but actually maybe this function needs to be disabled during pause/cutscenes in general now in scene)
			if (SceneManager.instance != null && SceneManager.instance.CurrentHero != null && SceneManager.instance.CurrentParty != null) {
				if (SceneManager.instance.CurrentHero != this && SceneManager.instance.CurrentParty.GetHero(hero) != null && SceneManager.instance.CurrentHero.SpriteRenderer.sortingOrder == SpriteRenderer.sortingOrder) {
					// Runs every LateUpdate so a sort-order tie is undone before rendering. Only a
					// tie drops the follower one step, which puts the active hero in front.
					SpriteRenderer.sortingOrder = SpriteRenderer.sortingOrder - 1;

				}
			}
		}

		protected override void OnFacingChange() {
			Animator.SetInteger("Facing", (int)_faceDirection);
		}

		protected override void OnMoveDirChange() {
			Animator.SetInteger("MoveDirection", (int)_moveDir);
		}

		//.. there has got to be a better way of doing this.... 

		//note: -5 is used for stop talking
		public override void PlaySpeakingAnim(int aEmotionIndex) {

			// BlockTalk in the animator overrides every speaking request, including emotion
			// changes.
			if (Animator.GetBool("BlockTalk")) {
				StopSpeakingAnim();
				return;
			}
			// Checked before the negative branch, so -5 never reaches the debug cycling.
			if (aEmotionIndex == -5) {
				StopSpeakingAnim();
				return;
			}
			string trigger = "Talk/";
			string[] names = System.Enum.GetNames(typeof(ConversationHeroEmotions.Emotions));

			if (aEmotionIndex >= 0) {
				//this should be replaced at some point with something that rotates through possible follower talk anims
				if (aEmotionIndex == (int)ConversationHeroEmotions.Emotions.Speaking || aEmotionIndex == (int)ConversationHeroEmotions.Emotions.Speaking2) {
					// The leader always uses Speaking and followers use Speaking2. A facing-locked
					// follower that faces away from the leader uses Speaking instead.
					if (SceneManager.instance.CurrentParty.Leader == this) {
						aEmotionIndex = (int)ConversationHeroEmotions.Emotions.Speaking;
					} else {
						aEmotionIndex = (int)ConversationHeroEmotions.Emotions.Speaking2;
						if(_followerFacingLocked && GetFacing() != SceneManager.instance.CurrentParty.Leader.GetFacing()) {
							aEmotionIndex = (int)ConversationHeroEmotions.Emotions.Speaking;
						}
					}
				}
				// names is indexed by enum value, which holds only while Emotions runs
				// contiguously from 0; an index past the end throws.
				trigger += names[aEmotionIndex];
				_lastEmotionIndex = aEmotionIndex;
			} else if (_debugEmotions) {
				// With debug on, any other negative index steps through every emotion in order and
				// wraps at the end.
				_debugLastEmotionIndex++;
				if (_debugLastEmotionIndex >= names.Length) {
					_debugLastEmotionIndex = 0;
				}

				trigger += names[_debugLastEmotionIndex];
				_lastEmotionIndex = _debugLastEmotionIndex;
			} else {
				trigger += names[(int)ConversationHeroEmotions.Emotions.Neutral];
				_lastEmotionIndex = (int)ConversationHeroEmotions.Emotions.Neutral;
			}

			// Clears a pending TalkDone so an earlier stop cannot end this new talk at once.
			Animator.ResetTrigger("Talk/TalkDone");

			// A one-shot animation that still has a finish action is reported finished before the
			// talk trigger starts.
			if (GetAnimFinishAction() != null) {
				OneShotAnimationFinished();
			}

			Animator.SetTrigger(trigger);
			_isSpeaking = true;
		}

		public override void StopSpeakingAnim() {

			// TalkDone fires once per talk; repeated stops do nothing.
			if (_isSpeaking) {
				_isSpeaking = false;
				Animator.SetTrigger("Talk/TalkDone");
			}

		}


		public override Facing GetFacing() {
			// Returns None when there is no animator or the object is inactive. Otherwise it reads
			// the animator's int, not _faceDirection.
			if (Animator == null) {
				return Facing.None;
			}
			if (!this.gameObject.activeSelf) {
				return Facing.None;
			}

			// can use this to check current facing animation state (should be the same as this original class has been setting animator facing int)
			return (Facing)Animator.GetInteger("Facing");
		}

		public void SetTint(Color color) {
			SpriteTransform.GetComponent<SpriteRenderer>().color = color;
		}

		public void LockFollowerFacing() {
			_followerFacingLocked = true;
		}

		public void UnlockFollowerFacing() {
			_followerFacingLocked = false;
		}
	}

}
