/*
 * Marks a closeup view in the scene whose vertical extent is given by two transforms. BlurIn turns
 * that extent into the closeup camera's position and orthographic size before unblurring. Start
 * zooms straight to this target through SceneManager when its save counter already reads 1.
 * IncrementEnterCounters and DecrementExitCounters move that save counter up and down alongside
 * the enter and exit counter lists. The collider methods switch the 2D colliders on this object
 * and its children on or off.
 */
using System;
using UnityEngine;
using AdvancedInspector;
using UnityEngine.Events;

namespace AdventureCore
{
    public class ZoomTarget : MonoBehaviour
    {
        [SerializeField]
        private Transform _topExtent;
        [SerializeField]
        private Transform _bottomExtent;
        [DontAllowSceneObject]
        [SerializeField]
        private CounterData _zoomedSaveCounter;
        [DontAllowSceneObject]
        [SerializeField]
        private CounterData[] _enterCounters;
        [DontAllowSceneObject]
        [SerializeField]
        private CounterData[] _exitCounters;
        [SerializeField]
        private Condition[] _backConditions;

        public bool ShowBackButton = true;
        public bool HideEnvironment = true;
        public UnityEvent OnBackEvent;
        [SerializeField] private bool _showHUD;
        public OutcomeSequence OnZoomInOutcome;
        public OutcomeSequence OnZoomOutOutcome;

        /// <summary>
        /// World-space y positions of the two extent transforms; BlurIn uses their difference.
        /// </summary>
        public float TopExtent { get { return _topExtent.position.y; } }
        public float BottomExtent { get { return _bottomExtent.position.y; } }
        public CounterData ZoomedSaveCounter { get { return _zoomedSaveCounter; } }
        public CounterData[] EnterCounters { get { return _enterCounters; } }
        public CounterData[] ExitCounters { get { return _exitCounters; } }
        public bool ShowHUD { get { return _showHUD; } }

        public ZoomCamera CloseupCamera { get { return GameManager.instance.CloseupCamera; } }

        private void Start()
        {
            // If the player has been here before, instantly move to the zoom target
            if(_zoomedSaveCounter != null && (GameManager.instance._dynamicDataManager.CounterManager.GetCounterValue(_zoomedSaveCounter) == 1))
            {
                // Exactly 1 is required, so any other value, including a higher one, leaves the
                // scene unzoomed.
                SceneManager.instance.ZoomToTarget(this, null);
            }
        }

        public void BlurIn(Action onComplete)
        {
            CloseupCamera.transform.position = gameObject.transform.position;
            // Orthographic size is half the visible height, so the view spans exactly from
            // BottomExtent to TopExtent. For example, extents at y 8 and 2 give a size of 3.
            CloseupCamera.TargetCamera.orthographicSize = (TopExtent - BottomExtent) / 2f;
            if(CloseupCamera.blur)
            {
                // The coroutine gets a predicate that holds once BlurAmount reaches 0, plus the
                // callback. Without a blur component the callback runs immediately.
                StartCoroutine(CloseupCamera.blur.DoBlur(false, () => CloseupCamera.blur.BlurAmount == 0, onComplete));
            }
            else
            {
                onComplete?.Invoke();
            }
        }

        public void BlurOut(Action _OnComplete = null)
        {
            // Counterpart of BlurIn, with a predicate that waits for BlurAmount to reach 1 and no
            // camera move. The callback is optional.
            if(CloseupCamera.blur)
            {
                // Do slow blur
                StartCoroutine(CloseupCamera.blur.DoBlur(true, () => CloseupCamera.blur.BlurAmount == 1, _OnComplete));
            }
            else
            {
                // Do no blur
                _OnComplete?.Invoke();
            }
        }

        public void StopBlur()
        {
            if(CloseupCamera.blur)
            {
                CloseupCamera.blur.StopBlur();
            }
        }

        public Condition ConditionPreventingReturn
        {
            get
            {
                // Returns the first unsatisfied back condition in array order, or null when all
                // conditions hold or the array is empty.
                foreach (Condition cond in _backConditions)
                {
                    if (!cond.IsSatisfied)
                    {
                        return cond;
                    }
                }
                return null;
            }
        }

        public void IncrementEnterCounters()
        {
            // DecrementExitCounters lowers this same save counter, so the two calls keep it
            // balanced when used in pairs.
            if (_zoomedSaveCounter != null)
            {
                GameManager.instance._dynamicDataManager.CounterManager.IncrementCounter(_zoomedSaveCounter);
            }
            foreach (CounterData cd in EnterCounters)
            {
                GameManager.instance._dynamicDataManager.CounterManager.IncrementCounter(cd);
            }
        }

        public void DecrementExitCounters()
        {
            if (_zoomedSaveCounter != null)
            {
                GameManager.instance._dynamicDataManager.CounterManager.DecrementCounter(_zoomedSaveCounter);
            }
            foreach (CounterData cd in ExitCounters)
            {
                GameManager.instance._dynamicDataManager.CounterManager.DecrementCounter(cd);
            }
        }

        public void EnableColliders()
        {
            // GetComponentsInChildren includes this object but skips inactive children by default,
            // so colliders under inactive objects are not changed.
            foreach (Collider2D collider in GetComponentsInChildren<Collider2D>())
            {
                collider.enabled = true;
            }
        }

        public void DisableColliders()
        {
            foreach (Collider2D collider in GetComponentsInChildren<Collider2D>())
            {
                collider.enabled = false;
            }
        }
    }
}
