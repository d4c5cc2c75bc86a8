// Stand-in for the PostProcess asset's BlinkEffect (the asset is not available here): runs the eyelid timing, draws nothing.
using UnityEngine;

namespace PostProcess
{
    public class BlinkEffect : MonoBehaviour
    {
        public float Duration = 0.4f;

        private float _depth;
        private float _time;

        // How far the eyelids are closed: 0 open, 1 shut.
        public float Closed { get; private set; }

        public void Blink()
        {
            _depth = 1f;
            _time = 0f;
        }

        public void HalfBlink()
        {
            _depth = 0.5f;
            _time = 0f;
        }

        private void Update()
        {
            if (_depth <= 0f)
            {
                return;
            }
            _time += Time.deltaTime;
            if (_time >= Duration)
            {
                _depth = 0f;
                Closed = 0f;
                return;
            }
            Closed = _depth * (1f - Mathf.Abs(2f * _time / Duration - 1f));
        }
    }
}
