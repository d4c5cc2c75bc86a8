// Stand-in for Unity's UnityEngine.AnimationCurve and Keyframe (the engine is not available here).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Keyframes carry no weights or weighted mode as Unity's do, so every segment is evaluated as
    /// a plain unweighted Hermite curve.
    /// </summary>
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f)
        {
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        private Keyframe[] _keys = new Keyframe[0];

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys
        {
            get { return _keys == null ? new Keyframe[0] : (Keyframe[])_keys.Clone(); }
            set
            {
                _keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(_keys, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        // Cubic Hermite between neighbouring keys; clamped to the first/last key outside them.
        public float Evaluate(float time)
        {
            if (_keys == null || _keys.Length == 0)
            {
                return 0f;
            }
            // The curve always clamps outside its keys, because this stub has no preWrapMode or
            // postWrapMode; in Unity those can make it loop or ping-pong instead.
            if (time <= _keys[0].time)
            {
                return _keys[0].value;
            }
            int last = _keys.Length - 1;
            if (time >= _keys[last].time)
            {
                return _keys[last].value;
            }
            int i = 0;
            while (_keys[i + 1].time < time)
            {
                i++;
            }
            Keyframe k0 = _keys[i];
            Keyframe k1 = _keys[i + 1];
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
            {
                return k0.value;
            }
            float dt = k1.time - k0.time;
            float s = (time - k0.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * k0.value
                + (s3 - 2f * s2 + s) * k0.outTangent * dt
                + (-2f * s3 + 3f * s2) * k1.value
                + (s3 - s2) * k1.inTangent * dt;
        }
    }
}
