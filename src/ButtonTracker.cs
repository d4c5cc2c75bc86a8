using UnityEngine;

namespace AdventureCore {

	//ButtonTracker monitors virtual button states.
	//This script is unnecessary for direct polling of button states, but is useful under a couple of circumstances.
	//First, it also tracks one-time button press/release events which cannot be monitored with direct button state polling.
	//Second, it separates the input processing from other game logic, which is useful when input is polled in one place.
	public class ButtonTracker : MonoBehaviour {

		/// <summary>
		/// These counts must cover every CButton and CStick value, since the enums are cast
		/// straight to array indices.
		/// </summary>
		private const int StickCount = 3;
		private const int ButtonCount = 10;
		private const float DeadZone = 0.25f;
		/// <summary>
		/// Static state is shared by every instance. Engage and release flags last exactly one
		/// Update call, so Update must run once per frame before any query.
		/// </summary>
		private static bool[] _button = new bool[ButtonCount];
		private static bool[] _buttonEngage = new bool[ButtonCount];
		private static bool[] _buttonRelease = new bool[ButtonCount];
		private static Vector2[] _stick = new Vector2[StickCount];
		private static bool[] _stickActive = new bool[StickCount];
		private static bool[] _stickEngage = new bool[StickCount];
		private static bool[] _stickRelease = new bool[StickCount];

		public static void Update() {
			//Get Buttons
			for (int i = 0; i < ButtonCount; i++) {
				bool pressed = GamePad.GetButton((CButton)i, PlayerIndex.Any);
				// Engage or release is true only in the Update call where the state flips. It is
				// cleared on the next call.
				if (pressed != _button[i]) {
					//State has changed
					_buttonEngage[i] = pressed;
					_buttonRelease[i] = !pressed;	//event is switched
				} else {
					_buttonRelease[i] = _buttonEngage[i] = false;
				}
				_button[i] = pressed;
			}

			//Get Stick
			for (int i = 0; i < StickCount; i++) {
				Vector2 newState = GamePad.GetStick((CStick)i, PlayerIndex.Any);

				bool active = false;
				// The DPad snaps each axis on its own to -1, 0 or 1 once it passes the dead zone.
				if (i == (int)CStick.DPad) {
					//DPad
					if(newState.x > DeadZone) {
						active = true;
						newState.x = 1;
					} else if (newState.x < -DeadZone) {
						active = true;
						newState.x = -1;
					}
					if (newState.y > DeadZone) {
						active = true;
						newState.y = 1;
					} else if (newState.y < -DeadZone) {
						active = true;
						newState.y = -1;
					}
				} else {
					if (newState.magnitude > DeadZone) {
						active = true;
						// Rescales magnitude from the dead zone to 1 while keeping direction. 0.25
						// maps to 0, 0.625 to 0.5 and 1 to 1. Inside the dead zone the raw value
						// is kept and only active stays false.
						newState = newState.normalized * ((newState.magnitude - DeadZone) / (1f - DeadZone));
					}
				}

				_stick[i] = newState;
				if (active != _stickActive[i]) {
					//State has changed
					_stickEngage[i] = active;
					_stickRelease[i] = !active;	//event is switched
				} else {
					_stickEngage[i] = _stickRelease[i] = false;
				}
				_stickActive[i] = active;
			}

		}

		//Whether a button was newly pressed
		public static bool ButtonEngage(CButton button) {
			return _buttonEngage[(int)button];
		}

		public static void ButtonEngageConsume(CButton button) {
			Debug.Log("ButtonEngageConsume " + button);
			// Consuming clears the flag until the next Update, so later readers in the same frame
			// see false.
			_buttonEngage[(int)button] = false;
		}

		//Whether a button was newly released
		public static bool ButtonRelease(CButton button) {
			return ButtonRelease(button, false);
		}

		public static bool ButtonRelease(CButton button, bool consume) {
			return _buttonRelease[(int)button];
		}

		public static void ButtonReleaseConsume(CButton button) {
			_buttonRelease[(int)button] = false;
		}

		//Whether a button is currently being pressed
		public static bool ButtonActive(CButton button) {
			return _button[(int)button];
		}

		//Whether a stick was newly activated
		public static bool StickEngage(CStick stick) {
			return _stickEngage[(int)stick];
		}

		public static void StickEngageConsume(CStick stick) {
			_stickEngage[(int)stick] = false;
		}

		//Whether a stick was deactivated
		public static bool StickRelease(CStick stick, bool consume = false) {
			return _stickRelease[(int)stick];
		}

		public static void StickReleaseConsume(CStick stick) {
			_stickRelease[(int)stick] = false;
		}

		//Whether a stick is currently active
		public static bool StickActive(CStick stick) {
			return _stickActive[(int)stick];
		}

		//Get the current value of a stick
		public static Vector2 StickValue(CStick stick) {
			return _stick[(int)stick];
		}

	}

}
