/*
 * Drives an on-screen cursor image that follows the mouse and sets the hardware cursor, using a
 * hotspot chosen for each texture. Its public state (cursor state, visibility, item clicked, race,
 * HUD hover and texture override) is stored in Animator parameters rather than in fields. Reads
 * and writes go through the Animator fetched in Awake, so they only work after Awake has run.
 * Update watches _cursorImg for changes, and LateUpdate puts back an override sprite after
 * animation has run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace AdventureCore {
	public class Cursor : MonoBehaviour {

		[System.Serializable]
		public class CursorHotspotOverride  {
			public Texture2D CursorImage;
			public Vector2 Hotspot;
		}

		/// <summary>
		/// Gives each texture its own hotspot. A texture with no entry uses (0,0), and if several
		/// entries match the same texture, the last one wins.
		/// </summary>
		public List<CursorHotspotOverride> CursorHotspotOverrides = new List<CursorHotspotOverride>();

		public enum State {
			Default,
			Hotspot,
			Closeup,
			LookAtItem,
			Walkable,
			Exit
		}

		private RectTransform rect;
		private Animator currentAnimator;
		private Image image;
		private string trollParamName = "Troll";
		private string stateName = "CursorState";
		private string textureOverrideParamName = "TextureOverride";
		private string itemSelectedName = "ClickedOnItem";
		private string hiddenParamName = "Hidden";
		private string overHUDParamName = "OverHUD";

		public Texture2D _transparentCursor;
		[HideInInspector] public Texture2D _prevCursorImg;
		public Texture2D _cursorImg;

		private static Cursor _instance;
		/// <summary>
		/// Found on first access and then cached. Returns null if there is no Cursor in the scene.
		/// </summary>
		public static Cursor instance {
			get {
				if (!_instance)
					_instance = FindObjectOfType<Cursor>();
				return _instance;
			}
		}

		/// <summary>
		/// Each property here expects a parameter of that name and type on the Animator's
		/// controller.
		/// </summary>
		public State CursorState {
			get {
				return (State)currentAnimator.GetInteger(stateName);
			} set {
				currentAnimator.SetInteger(stateName, (int)value);
			}
		}

		public bool visible {
			get {
				return !currentAnimator.GetBool(hiddenParamName);
			} set {
				currentAnimator.SetBool(hiddenParamName, !value);
			}
		}

		public bool ItemSelected {
			get {
				return currentAnimator.GetBool(itemSelectedName);
			} set {
				currentAnimator.SetBool(itemSelectedName, value);
			}
		}

		public HeroRace race {
			get {
				return (HeroRace)currentAnimator.GetInteger(trollParamName);
			} set {
				currentAnimator.SetInteger(trollParamName, (int)value);
			}
		}

		public bool overHUD {
			get {
				return currentAnimator.GetBool(overHUDParamName);
			} set {
				currentAnimator.SetBool(overHUDParamName, value);
			}
		}

		public bool textureOverride {
			get {
				return currentAnimator.GetBool(textureOverrideParamName);
			} set {
				currentAnimator.SetBool(textureOverrideParamName, value);
			}
		}

		Sprite _overrideCursorSprite;
		/// <summary>
		/// Turning the override off leaves the current sprite unchanged. The stored sprite is only
		/// put back while the flag is on.
		/// </summary>
		public void SetTextureOverride(bool textureOverrideEnabled, Sprite overrideCursor) {
			textureOverride = textureOverrideEnabled;
			if (textureOverrideEnabled) {
				image.sprite = _overrideCursorSprite = overrideCursor;
			}
		}

		private void Awake() {
			rect = GetComponent<RectTransform>();
			Vector2 hotspot = Vector2.zero;
			foreach (CursorHotspotOverride chso in CursorHotspotOverrides) {
				if (chso.CursorImage == _cursorImg) {
					hotspot = chso.Hotspot;
				}
			}
			UnityEngine.Cursor.SetCursor(_cursorImg, hotspot, CursorMode.Auto);


			currentAnimator = GetComponent<Animator>();
			image = GetComponent<Image>();
		}

		private void Update() {
			rect.position = Input.mousePosition;

			//For multiple cursor images, will set them in edit time
			if (_cursorImg != _prevCursorImg) {
				// Uses the same lookup as Awake, so a texture swapped at runtime gets its own
				// hotspot. Storing _prevCursorImg afterwards makes this block run once per change.
				Vector2 hotspot = Vector2.zero;
				foreach (CursorHotspotOverride chso in CursorHotspotOverrides) {
					if (chso.CursorImage == _cursorImg) {
						hotspot = chso.Hotspot;
					}
				}
				UnityEngine.Cursor.SetCursor(_cursorImg, hotspot, CursorMode.Auto);
				_prevCursorImg = _cursorImg;
			}
			// The transparent texture acts as a signal to hide the cursor. While it is set, the
			// hardware cursor is hidden; otherwise it is shown again every frame.
			if (_cursorImg == _transparentCursor) {
				UnityEngine.Cursor.visible = false;
			} else {
				UnityEngine.Cursor.visible = true;
			}

		}

		//If we don't do this, something will, at runtime, maybe the animator, switch this back to the default cursor.  This ensures we keep it.
		void LateUpdate() {
			if (textureOverride && (image.sprite != _overrideCursorSprite)) {
				image.sprite = _overrideCursorSprite;
			}
		}

	}
}
