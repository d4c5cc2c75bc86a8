/*
 * MovementAction is a configured move of the hero, a follower, an NPC or any object found by name
 * toward a named destination object. StartMovementAction resets the completion flags and stores a
 * callback. It then either walks the hero to a fixed Transform, only changes facing when no
 * destination is given, or resolves a target point and moves there through a PolyNavAgent or by
 * placing the object directly. OnAgentDestReached sets the flags, applies the final facing and
 * invokes the callback, so the callback and flags change only when the mover has a PolyNavAgent.
 */
using UnityEngine;
using AdventureCore;
using PolyNav;

namespace AdventureCore
{
	[System.Serializable]
	public class MovementAction
	{
		[Tooltip("The name of the game object we want to move.")]
		[SerializeField]
		string _object;
		
		public NPCId TargetNPC;
		
		[Tooltip("The name of the target destination game object.")]
		[SerializeField]
		string _targetDestination;
		
		[Tooltip("The animation we want to use (use the trigger or bool used to reach this state in the animator)")]
		[SerializeField]
		string _anim;
		
		[Tooltip("Whether the move should happen instantly")]
		[SerializeField]
		bool _teleportMove;

		public Facing EndingFacingDir = Facing.None;

		[Tooltip("Moves current hero to this position")]
		public Transform _heroWalkToPosition;

		public bool ForceInteractWithTarget;

		/// <summary>
		/// Reset at each start and set only by OnAgentDestReached; polled through AgentMoveFinished
		/// and AgentDestReached.
		/// </summary>
		bool _moveFinished = false;
		bool _agentDestReached = false;

		System.Action<MovementAction> _onMoveFinish;

		public string Object { get { return _object; } }
		public string Target { get { return _targetDestination; } }
		public string Anim { get { return _anim; } }
		public bool TeleportMove { get { return _teleportMove; } }

		public bool AgentMoveFinished()
		{
			return _moveFinished;
		}

		public bool AgentDestReached()
		{
			return _agentDestReached;
		}

		public void StartMovementAction(System.Action<MovementAction> onMoveFinish = null)
		{
			_agentDestReached = false;
			_moveFinished = false;
			_onMoveFinish = onMoveFinish;

			// Walking the hero to a fixed position takes priority: the other fields are ignored
			// and the completion flags stay false.
			if(_heroWalkToPosition)
			{
				GameManager.instance.HeroWalkToPosition(_heroWalkToPosition);
				return;
			}

			//try to find the object
			GameObject mover = GetMover();

			//if no target, just do an end facing dir switch
			if(string.IsNullOrEmpty(Target))
			{
				if( EndingFacingDir != Facing.None && mover != null)
				{
					Character character = mover.GetComponent<Character>();
					if(character != null)
					{
						character.SwitchFacing(EndingFacingDir);
					}
				}

				//we're done
				return;
			}

			//try to find the target
			GameObject targetObj = GameObject.Find(Target);
			// A missing mover ends the action silently, while a missing destination is logged.
			if(mover == null)
			{
				return;
			}
			if(targetObj == null)
			{
				Debug.Log("No Destination Found! " + Target);
				return;
			}

			Vector2 target = targetObj.transform.position;

			//snag Interactable
			Interactable interactable = targetObj.GetComponent<Interactable>();
			// With ForceInteractWithTarget set, the target's interaction runs and no movement
			// happens at all.
			if(interactable)
			{
				if(ForceInteractWithTarget)
				{
					interactable.ForceInteract();
					return;
				}
				
				// Target point precedence: the destination object's position, then the
				// interactable's InteractionPosition if it has one, then a MoveActionTarget's
				// position, which overrides both.
				target = interactable.transform.position;
				if(interactable.InteractionPosition)
				{
					target = interactable.InteractionPosition.position;
				}
			}
			
			//snag MoveActionTarget
			MoveActionTarget mat = targetObj.GetComponent<MoveActionTarget>();
			if(mat)
			{
				target = mat.GetMovePosition();
			}

			//move the mover
			PolyNavAgent agent = mover.GetComponent<PolyNavAgent>();
			if(agent != null)
			{
				if(!TeleportMove)
				{
					// The agent later calls back with whether the destination was actually
					// reached.
					agent.SetDestination(target, OnAgentDestReached);
				}
				else
				{
					// A teleport with an agent completes synchronously, reporting the destination
					// as reached.
					agent.position = target;
					OnAgentDestReached(true);
				}
			}
			else
			{
				// Without an agent, the object is placed directly at the target point whether or
				// not teleport was requested.
				mover.transform.position = target;
				
				if(!TeleportMove)
				{
					Debug.LogWarning("Non-teleport move found for object without PolyNav agent!");
				}
			}

			//did we specify an anim?
			Animator animator = mover.GetComponent<Animator>();
			// The Anim bool is set on the mover's own Animator, or else on the first Animator
			// among its children; an empty Anim sets nothing.
			if(animator != null && Anim != "")
			{
				animator.SetBool(Anim, true);
			}
			else
			{
				animator = mover.GetComponentInChildren<Animator>();
				if(animator != null && Anim != "")
				{
					animator.SetBool(Anim, true);
				}
			}
		}

		public GameObject GetMover()
		{
			GameObject mover = null;
			// "Hero" and "Follower" are reserved names; resolving a follower also locks follower
			// movement, and this happens again each time GetMover is called.
			if(Object == "Hero")
			{
				mover = SceneManager.instance.CurrentHero.gameObject;
			}
			else if(Object == "Follower")
			{
				Hero h = SceneManager.instance.CurrentParty.GetAnyFollower();
				if(h != null)
				{
					SceneManager.instance.CurrentParty.LockFollowerMovement(Vector3.zero);
					mover = h.gameObject;
				}
			}
			else if(TargetNPC != null)
			{
				NPC npc = GameManager.instance.NPCManager.FindNPCInScene(TargetNPC);
				if(npc)
				{
					mover = npc.gameObject;
				}
			}
			
			// Falls back to a scene-wide name lookup, including when a reserved-name or NPC lookup
			// found nothing.
			if(mover == null)
			{
				mover = GameObject.Find(Object);
			}

			return mover;
		}

		void OnAgentDestReached(bool destReached)
		{
			_agentDestReached = destReached;
			_moveFinished = true;

			if( EndingFacingDir != Facing.None )
			{
				// The mover is resolved again here rather than cached from the start of the move.
				GameObject mover = GetMover();
				if(mover != null)
				{
					Character character = mover.GetComponent<Character>();
					if(character != null)
					{
						character.SwitchFacing(EndingFacingDir);
					}
				}
			}

			if(_onMoveFinish != null)
			{
				_onMoveFinish(this);
			}
		}
	}
}
