/*
 * Drives an orthographic 2D camera that follows a hero, pans to another target, zooms over time
 * and shakes. Update works in a fixed order: pan toward _target when no hero is attached, return
 * to the Awake position when neither is set, follow the hero unless a zoom owns the position, then
 * add shake. Follow and pan positions are clamped so the view stays between the two stop
 * transforms, which Attach or UpdateCameraStops must set first. _originalCameraSize is the size
 * that zooms and pans fall back to.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;


namespace AdventureCore
{
	/// <summary>
	/// The game's camera.
	/// </summary>
	[RequireComponent(typeof (Camera))]
	public class FollowCamera : MonoBehaviour
	{
		/// <summary>
		/// Set by the latest Awake, so with several FollowCameras the last one to wake is used.
		/// </summary>
		public static FollowCamera Instance;

		private Camera _camera;
		private Physics2DRaycaster _mainRaycaster;
		private const float DefaultShakeMagnitude = 0.25f;
		private float _shakeMagnitude = DefaultShakeMagnitude;
		private float _shakeLength = 1f;
		private float _shake;
		private float _shakeDelay;

		public Hero _hero;
        private Transform _lowerLeftStop; 
        private Transform _upperRightStop;
        private GameObject _target;
        private float _currentPanTime;
        private float _panTime;
		private float _originalCameraSize;
        private Vector3 savedPosition;
        private Vector3 originalPosition;

		private bool _isZooming;
		private Vector3 _zoomOffset;
		private Coroutine _zoomCoroutine;

        private Vector3 _panZoomOffset;
        private float _panOrigCameraSize;
        private float _panCameraSize;

		private bool _debugCameraOn;

		public Camera Camera
		{
			get { return _camera; }
		}

		public Physics2DRaycaster MainRaycaster
		{
			get { return _mainRaycaster; }
		}

		//Methods
        public void TurnOff()
        {
            // Acting only on a state change keeps a repeated TurnOff from overwriting the saved
            // position; any shake in progress is dropped.
            if (this.enabled == true)
            {
				savedPosition = this.transform.position;
                _shake = 0;
                this.enabled = false;
            }
        }
        public void TurnOn()
        {
            if (this.enabled == false)
            {
                this.transform.position = savedPosition;
                this.enabled = true;
            }
        }
		private void Awake()
		{
			Instance = this;
			_camera = GetComponent<Camera>();
			_mainRaycaster = GetComponent<Physics2DRaycaster>();
			originalPosition = transform.position;
		}

		public void Attach(Hero hero, Transform leftStop, Transform rightStop)
		{
			_hero = hero;
			_lowerLeftStop = leftStop;
			_upperRightStop = rightStop;
		}

        public void Release()
		{
			_hero = null;

			_lowerLeftStop = null;
			_upperRightStop = null;
		}

		public void SnapToHero()
		{
			var p = transform.position;

			// orthographicSize is half the view height, and times aspect it is half the width.
			// With size 5.4 at 16:9 the camera x stays 9.6 units inside each stop, and the hero
			// sits 2.7 units below centre.
			float width = _camera.orthographicSize * _camera.aspect;
			float height = _camera.orthographicSize;

			p.x = Mathf.Clamp(_hero.transform.position.x + _zoomOffset.x, _lowerLeftStop.position.x + width, _upperRightStop.position.x - width);
			p.y = Mathf.Clamp(_hero.transform.position.y + _camera.orthographicSize * 0.5f + _zoomOffset.y, _lowerLeftStop.position.y + height, _upperRightStop.position.y - height);
            
			transform.position = p;
		}

        public void UpdateCameraStops(Transform leftStop, Transform rightStop)
        {
            _lowerLeftStop = leftStop;
            _upperRightStop = rightStop;
        }

		public void ToggleDebugCamera(bool isOn)
		{
			_debugCameraOn = isOn;
		}

		/// <summary>
		/// Also records the size as the original, which EndZoom restores and PanToTarget uses when
		/// given a size of 0.
		/// </summary>
		public void SetOrthoSize(float _size = 5.4f)
		{
			_camera.orthographicSize = _size;
			_originalCameraSize = _size;
		}

		public float GetOrthoSize()
		{
			return _camera.orthographicSize;
		}

		public void OverrideOriginalOrthoSize(float newSize)
		{
			_originalCameraSize = newSize;
		}
        public void PanToTarget(GameObject target, float panTime, Vector3 zoomOffset, float panCameraSize)
        {
            _target = target;
            _panZoomOffset = zoomOffset;
            _panCameraSize = panCameraSize;
			_panOrigCameraSize = _camera.orthographicSize;

			if (_panCameraSize == 0)
			{
				_panCameraSize = _originalCameraSize;
			}
            
            // A running zoom is cancelled and its offset cleared so neither the coroutine nor
            // later hero following keeps the old zoom during the pan.
            if (_zoomCoroutine != null)
            {
                StopCoroutine(_zoomCoroutine);
                _zoomCoroutine = null;
                _zoomOffset = Vector3.zero;
                _isZooming = false;
            }

            _currentPanTime = 0;
            _panTime = panTime;
        }

		public void ReleaseFromHero()
		{
			_hero = null;
		}

		public void ReleaseFromTarget()
		{
			_panZoomOffset = Vector3.zero;
			_target = null;
		}

		public void ScreenShake(float delay = 0f)
		{
			ScreenShake(DefaultShakeMagnitude, _shakeLength, delay);
		}

		public void ScreenShake(float magnitude, float length, float delay = 0f)
		{
            if (this.enabled == true)
            {
                _shakeMagnitude = magnitude;
                _shakeDelay = delay;
                _shake = length;
            } 
		}

        public void Reset()
        {
            transform.position = originalPosition;
        }

		/// <summary>
		/// Ignored unless a hero is attached; a new zoom replaces any running one.
		/// </summary>
		public void ZoomCamera(float newCameraSize, float zoomTime, Vector3 zoomOffset)
		{
			if (_hero == null)
			{
				return;
			}

			if (_zoomCoroutine != null)
			{
				StopCoroutine(_zoomCoroutine);
				_zoomCoroutine = null;
			}

			_zoomCoroutine = StartCoroutine(DoCameraZoom(newCameraSize, zoomTime, zoomOffset));
		}
        

		public void EndZoom(float zoomTime)
		{
			if (_zoomCoroutine != null)
			{
				StopCoroutine(_zoomCoroutine);
				_zoomCoroutine = null;
			}

			// The offset is cleared at once so the return zoom aims back at the plain follow
			// position.
			_zoomOffset = Vector3.zero;
			_zoomCoroutine = StartCoroutine(DoCameraZoom(_originalCameraSize, zoomTime, Vector3.zero));
		}

		IEnumerator DoCameraZoom(float newSize, float zoomTime, Vector3 zoomOffset)
		{
			_isZooming = true;

			float startingSize = _camera.orthographicSize;
			float lerpTime = 0;
			
			Vector3 startingPos = transform.position;

			// Without a hero the zoom just shifts by the offset. With one, the end point is the
			// clamped follow position for the new size, so a zoom near a stop can be pulled back
			// inside it.
			Vector3 finalPos = transform.position + zoomOffset;
			_zoomOffset = zoomOffset;

			float width = newSize * _camera.aspect;
			float height = newSize;
			
			if (_hero != null)
			{
				finalPos.x = Mathf.Clamp(_hero.transform.position.x + _zoomOffset.x, _lowerLeftStop.position.x + width, _upperRightStop.position.x - width);
				finalPos.y = Mathf.Clamp(_hero.transform.position.y + newSize * 0.5f + _zoomOffset.y, _lowerLeftStop.position.y + height, _upperRightStop.position.y - height);
			}

			if (zoomTime > 0)
			{
				// Mathf.Lerp clamps its fraction at 1, so once lerpTime reaches zoomTime the size
				// lands on newSize and the loop ends; zoomTime 0.5 takes about 30 frames at 60 per
				// second. If the size already equals newSize, the loop never runs and the position
				// is left unchanged.
				while (!Mathf.Approximately(_camera.orthographicSize, newSize))
				{
					float timePercent = lerpTime / zoomTime;

					_camera.orthographicSize = Mathf.Lerp(startingSize, newSize, timePercent);
					transform.position = Vector3.Lerp(startingPos, finalPos, timePercent);
					lerpTime += Time.deltaTime;
					yield return null;
				}
			}
			else
			{
				transform.position = finalPos;
				_camera.orthographicSize = newSize;
			}
			_isZooming = false;
			_zoomCoroutine = null;
		}

		// Update is called once per frame
		private void Update()
		{
			if (_debugCameraOn)
			{
				return;
			}

			if (SceneManager.instance == null)
			{
				return;
			}

            if (_hero == null && _target != null)
            {
                var p = transform.position;

                float width = _panCameraSize * _camera.aspect;
                float height = _panCameraSize;

                p.x = Mathf.Clamp(_target.transform.position.x + _panZoomOffset.x, _lowerLeftStop.position.x + width, _upperRightStop.position.x - width);
                p.y = Mathf.Clamp(_target.transform.position.y + _panCameraSize * 0.5f + _panZoomOffset.y, _lowerLeftStop.position.y + height, _upperRightStop.position.y - height);

                // Each frame lerps from the current position, not the pan start, by a fraction
                // that grows to 1. With panTime 2 the fraction is 0.25 after 0.5 seconds, and at 2
                // seconds the camera lands on p.
                if (_panTime > 0)
                {
                    _currentPanTime += Time.deltaTime;
                    if (_currentPanTime > _panTime)
                    {
                        _currentPanTime = _panTime;
                    }

                    float timeNormalized = _currentPanTime / _panTime;
                    transform.position = Vector3.Lerp(transform.position, p, timeNormalized);

					_camera.orthographicSize = Mathf.Lerp(_panOrigCameraSize, _panCameraSize, timeNormalized);
				}
                else
                {
                    transform.position = p;
					_camera.orthographicSize = _panCameraSize;
				}

				// Unity's Vector3 equality is approximate. Once a pan with a non-zero offset
				// reaches the current hero, the SceneManager is asked to reattach the camera to
				// the hero.
				if (transform.position == p && _target == SceneManager.instance.CurrentHero.gameObject && _panZoomOffset != Vector3.zero)
				{
					SceneManager.instance.AttachCamereaToHero();
				}
            }

            if (_hero == null && _target == null){
                Reset();
            }

			// Skipped during a zoom so the coroutine alone moves the camera.
			if (_hero != null && !_isZooming)
			{
				var p = transform.position;

				float width = _camera.orthographicSize * _camera.aspect;
				float height = _camera.orthographicSize;

				p.x = Mathf.Clamp(_hero.transform.position.x + _zoomOffset.x, _lowerLeftStop.position.x + width, _upperRightStop.position.x - width);
				p.y = Mathf.Clamp(_hero.transform.position.y + _camera.orthographicSize * 0.5f + _zoomOffset.y, _lowerLeftStop.position.y + height, _upperRightStop.position.y - height);
				transform.position = p;
			}

			if (_shake > 0)
			{
                // The delay counts down before any shake; returning here only skips the shake,
                // since it is the last step.
                if (_shakeDelay > 0) {
                    _shakeDelay -= Time.deltaTime;
                    return;
                }

				// A random offset within the magnitude is added in x and y only. Following or
				// Reset rewrites the base position each frame, so these offsets do not pile up
				// while following or idle.
				Vector3 p = transform.position + Random.insideUnitSphere * _shakeMagnitude;
				p.z = transform.position.z;
				transform.position = p;
                // _shake falls by deltaTime / _shakeLength per frame, so with the default
                // _shakeLength of 1 a length of 0.5 shakes for about half a second.
                _shake -= Time.deltaTime / _shakeLength;
			}

		}
	}
}
