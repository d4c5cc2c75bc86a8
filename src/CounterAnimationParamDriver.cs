/*
 * Drives Animator parameters from counter values: a serialized list pairs each counter with a
 * parameter name and type, Awake indexes it by counter, and CounterChanged writes each new value
 * into the matching parameter. When AnimatorChangesScenes is set, the component calls
 * RegisterCounters after every scene load, and on enable it pushes the current values from the
 * scene manager so the animator starts in step. Reinitialize reruns Awake and RegisterCounters
 * after the list is replaced through CounterAnimationParameters.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AdventureCore {

    /// <summary>
    /// CounterChanged returns early while _animator is null, so no parameter is written until Awake
    /// has fetched this Animator.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class CounterAnimationParamDriver : AbstractMultiCounterListener {

        /// <summary>
        /// Keyed by counter, so when two entries name the same counter the later array entry
        /// overwrites the earlier one.
        /// </summary>
        private Dictionary<CounterData, CounterAnimParam> _counterAnimParamDict = new Dictionary<CounterData, CounterAnimParam>();

        [SerializeField]
        private CounterAnimParam[] _counterAnimationParameters;

        public CounterAnimParam[] CounterAnimationParameters {
            get { return _counterAnimationParameters; }
            set { _counterAnimationParameters = value; }
        }

        private Animator _animator;

        /// <summary>
        /// Only counters that made it into the dictionary are listed, so entries with a null
        /// Counter are left out.
        /// </summary>
        public override ICollection<CounterData> Counters => _counterAnimParamDict.Keys;

        public bool AnimatorChangesScenes = false;

        private void Awake() {
            _animator = GetComponent<Animator>();
            // A null array returns before Clear, so a Reinitialize with no array keeps the
            // previous entries.
            if (_counterAnimationParameters == null) {
                return;
            }
            _counterAnimParamDict.Clear();
            for (int i = 0; i < _counterAnimationParameters.Length; i++) {
                CounterAnimParam param = _counterAnimationParameters[i];
                if (param.Counter != null) {
                    _counterAnimParamDict[param.Counter] = param;
                }
            }
        }

        protected override void OnEnable() {
            base.OnEnable();
            if (AnimatorChangesScenes) {
                UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
                if (AdventureCore.SceneManager.instance == null) {
                    return;
                }
                foreach (CounterAnimParam param in _counterAnimationParameters) {
                    CounterChanged(param.Counter, AdventureCore.SceneManager.instance.GetCounterValue(param.Counter));
                }
            }
        }

        protected override void OnDisable() {
            base.OnDisable();
            if (AnimatorChangesScenes) {
                UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
            }
        }

        private void OnSceneLoaded(Scene _scene, LoadSceneMode _mode) {
            RegisterCounters();
        }

        public void Reinitialize() {
            Awake();
            RegisterCounters();
        }

        public void ForceUpdateCounters() {
            if (AdventureCore.SceneManager.instance != null) {
                foreach (CounterAnimParam param in _counterAnimationParameters) {
                    CounterChanged(param.Counter, AdventureCore.SceneManager.instance.GetCounterValue(param.Counter));
                }
            }
        }

        public override void CounterChanged(CounterData counter, int newValue) {
            if (_animator == null) {
                return;
            }
            if (counter == null) {
                Debug.LogError("Null counter found in CounterAnimParamDriver!!");
                return;
            }
            CounterAnimParam param;
            if (_counterAnimParamDict.TryGetValue(counter, out param)) {
                // Bool is true for any positive value (0 gives false, 3 gives true), Int is copied
                // as is, Trigger fires only for positive values, and other parameter types are
                // left unchanged.
                if (param.ParamType == AnimatorControllerParameterType.Bool) {
                    _animator.SetBool(param.ParamName, newValue > 0);
                }
                else if (param.ParamType == AnimatorControllerParameterType.Int) {
                    _animator.SetInteger(param.ParamName, newValue);
                }
                else if (param.ParamType == AnimatorControllerParameterType.Trigger) {
                    if (newValue > 0) {
                        _animator.SetTrigger(param.ParamName);
                    }
                }
            }
        }
    }
}
