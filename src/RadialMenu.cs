/*
 * Fills the radial menu's buttons from an interactable's visible verbs and plays the menu sounds.
 * SetVerbs assigns verbs to buttons in order, skipping duplicate names, then shows only the
 * buttons that were filled. Cancel returns the HUD to the Explore state.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AdventureCore
{
	public class RadialMenu : MonoBehaviour 
	{
		[SerializeField]
		private RadialMenuButton[] _buttons;

		[SerializeField]
		private int _width;
		public int Width => _width;

		[SerializeField]
		private int _height;
		public int Height => _height;

		[SerializeField]
		private AudioClip OpenNoise;
		[SerializeField]
		private AudioClip HoverNoise;
		[SerializeField]
		private AudioClip ClickNoise;
		[SerializeField]
		private AudioClip CloseNoise;

		private int[] _verbIndeces;

		/// <summary>
		/// Holds uppercased names for one SetVerbs call to catch duplicates; it is cleared before
		/// SetVerbs returns.
		/// </summary>
		private HashSet<string> _verbNames = new HashSet<string>();

		private AbstractInteractable _interactable;

		void Awake()
		{
			_verbIndeces = new int[_buttons.Length];
		}

		public void SetVerbs(AbstractInteractable interactable)
		{
			// Sizes the array here too, in case SetVerbs runs before Awake.
			if(_verbIndeces == null)
			{
				_verbIndeces = new int[_buttons.Length];
			}
			_interactable = interactable;
			var verbs = interactable.Verbs;

			int buttonIndex = 0;
			for(int i = 0; i < verbs.Length; ++i)
			{
				string upperName = verbs[i].Name.ToUpper();
				// Names are compared uppercased, so "Look" and "LOOK" take only one button.
				if (verbs[i].IsVisible && !_verbNames.Contains(upperName))
				{
					_verbNames.Add(upperName);

					//Initialize the text and parent interactable
					_buttons[buttonIndex++].Init(_interactable, verbs[i]);
				}

				// Stops once every button is filled, and any remaining verbs are dropped.
				if (buttonIndex == _buttons.Length)
				{
					break;
				}
			}
			_verbNames.Clear();
			for (int i = 0; i < _buttons.Length; ++i)
			{
				// With 3 accepted verbs and 5 buttons, buttons 0 to 2 are shown and buttons 3 and
				// 4 are hidden.
				_buttons[i].gameObject.SetActive(i < buttonIndex);
			}

			//Play opening noise
			GameManager.instance.PlayWorldSound(OpenNoise);
		}

		public void Cancel()
		{	
			GameManager.instance.Hud.ChangeState(HudState.Explore);
		}

		public void DoClickNoise()
		{
			GameManager.instance.PlayWorldSound(ClickNoise);
		}

		public void DoHoverNoise()
		{
			GameManager.instance.PlayWorldSound(HoverNoise);
		}

		public void Close()
		{
			GameManager.instance.PlayWorldSound(CloseNoise);
		}
	}
}
