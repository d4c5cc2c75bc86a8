/*
 * Wires a fixed, hand-ordered set of buttons for gamepad navigation and switches their
 * interactability on or off. Prep must run first because it fills the Selectable array that the
 * gamepad routines read. Enabling the gamepad links each usable button to its usable neighbours
 * along one axis, wrapping at the ends, and then selects the first usable button. Disabling it
 * removes navigation from every button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace AdventureCore {

	public class ButtonMenu : MonoBehaviour {

		[SerializeField] protected bool _horizontal;
		[SerializeField] protected Button[] _buttons;	//Buttons we control.  Manually ordered!

		/// <summary>
		/// Matches _buttons index for index, and stays null until Prep runs.
		/// </summary>
		private Selectable[] _selectables;

		protected virtual void Awake() {
		}

		/// <summary>
		/// Run this again after changing _buttons, or the indices used by the gamepad routines will
		/// no longer line up.
		/// </summary>
		public virtual void Prep() {

			_selectables = new Selectable[_buttons.Length];
			for (int i = 0; i < _buttons.Length; i++) {
				_selectables[i] = _buttons[i].GetComponent<Selectable>();
			}
		}

		public void DisableButtons() {
			for (int i = 0; i < _buttons.Length; i++) {
				_buttons[i].interactable = false;
			}
		}

		public void EnableButtons() {
			for (int i = 0; i < _buttons.Length; i++) {
				_buttons[i].interactable = true;
			}
		}

		private void InitGamepadInterface(bool connected) {
			if (connected) {
				EnableGamePad();
			}
			else {
				DisableGamePad();
			}
		}



		private void EnableGamePad() {
			Navigation nav = new Navigation();
			nav.mode = Navigation.Mode.Explicit;

			// Only the axis chosen by _horizontal gets links, and the other axis keeps null
			// targets. A button counts as usable only if its GameObject is active and it is
			// interactable.
			if (_horizontal) {

				for (int i = 0; i < _selectables.Length; i++) {
					if (_selectables[i].gameObject.activeSelf && _selectables[i].interactable) {
						nav.selectOnLeft = FindPrevButton(i);
						nav.selectOnRight = FindNextButton(i);
						_selectables[i].navigation = nav;
					}
				}
			} else {
				

				for (int i = 0; i < _buttons.Length; i++) {
					if (_selectables[i].gameObject.activeSelf && _selectables[i].interactable) {
						nav.selectOnUp = FindPrevButton(i);
						nav.selectOnDown = FindNextButton(i);
						_selectables[i].navigation = nav;
					}
				}
				
			}

			gameObject.SetActive(true);
			// Selection goes to the lowest-index usable button. If none is usable, nothing stays
			// selected.
			EventSystem.current.SetSelectedGameObject(null);
			for (int i = 0; i < _selectables.Length; i++) {
				if (_selectables[i].gameObject.activeSelf && _selectables[i].interactable) {
					_selectables[i].Select();
					break;
				}
			}
		}

		public void SelectButton(Selectable _button) {
			if (_button.interactable) {
				_button.Select();
			}
		}

		public void Deselect() {
			EventSystem.current.SetSelectedGameObject(null);
		}

		/// <summary>
		/// Sets the mode to None on every button, so directional input no longer moves the
		/// selection. Each button's interactable flag is left unchanged.
		/// </summary>
		private void DisableGamePad() {
			Navigation nav = new Navigation();
			nav.mode = Navigation.Mode.None;

			for (int i = 0; i < _buttons.Length; i++) {
				_selectables[i].navigation = nav;
			}
		}

		/// <summary>
		/// Walks backwards from index 0 to the last entry, wrapping around and skipping entries
		/// that are inactive or not interactable. For example, with buttons 0 to 2 and button 2
		/// disabled, index 0 yields button 1.
		/// </summary>
		private Selectable FindPrevButton(int index) {
			int i;
			i = index;
			do  {
				i--;
				if (i == -1) {
					i = _selectables.Length - 1;
				}
			} while (!_selectables[i].gameObject.activeSelf || !_selectables[i].interactable);
			return _selectables[i];
		}

		/// <summary>
		/// Works like FindPrevButton but moves forward. If the calling button is the only usable
		/// one, the search wraps back to it, so the button links to itself.
		/// </summary>
		private Selectable FindNextButton(int index) {
			int i;
			i = index;
			do {
				i++;
				if (i == _selectables.Length) {
					i = 0;
				}
			} while (!_selectables[i].gameObject.activeSelf || !_selectables[i].interactable);
			return _selectables[i];
		}

	}

}
