/*
 * On a counter change, swaps the Animator's controller to Overrides[newValue], and a null entry
 * restores the controller that was in place at the first call. Values at or beyond the array
 * length change nothing. The integer "Facing" parameter is read before the swap and written back
 * after it, so the character keeps its facing across controllers.
 */
using UnityEngine;

namespace AdventureCore
{
	[RequireComponent(typeof(Animator))]
	public class OverrideControllerSwitcher : AbstractCounterListener
	{
		public AnimatorOverrideController[] Overrides;

		private RuntimeAnimatorController _originalAnimator;
		
		public override void CounterChanged(CounterData counter, int newValue)
		{
			// Set animator
			Animator animator = GetComponent<Animator>();
			// The controller is captured only once, so later swaps always fall back to that first
			// one rather than to the previous override.
			if (_originalAnimator == null)
			{
				_originalAnimator = animator.runtimeAnimatorController;
			}
			if (Overrides.Length > newValue)
			{
				// Save Facing Parameter
				AnimatorControllerParameter[] parameters = animator.parameters;
				// int.MinValue means the controller has no "Facing" parameter, which skips the
				// restore step.
				int facingParameter = int.MinValue;
				foreach (AnimatorControllerParameter parameter in parameters)
				{
					if (parameter.name == "Facing")
					{
						facingParameter = animator.GetInteger("Facing");
					}
				}

				// Assign Animator Overrid/original
				if (Overrides[newValue] != null)
				{
					animator.runtimeAnimatorController = Overrides[newValue];
				}
				else
				{
					animator.runtimeAnimatorController = _originalAnimator;
				}

				// Restore Facing Parameter
				if (facingParameter != int.MinValue)
				{
					animator.SetInteger("Facing", facingParameter);
				}
			}
		}
	}
}
