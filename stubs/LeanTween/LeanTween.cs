// Stand-in for the LeanTween asset (the asset is not available here): tweens move their value once per engine frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType
{
    linear,
    easeOutBounce,
    easeInOutBack
}

public class LTDescr
{
    internal GameObject target;
    internal float time;
    internal float passed;
    internal Action<float> apply;
    internal Action onComplete;
    internal bool useUnscaledTime;
    internal LeanTweenType easeType = LeanTweenType.linear;

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    public LTDescr setIgnoreTimeScale(bool useUnScaledTime)
    {
        useUnscaledTime = useUnScaledTime;
        return this;
    }

    public LTDescr setEase(LeanTweenType easeType)
    {
        this.easeType = easeType;
        return this;
    }

    internal float Eased(float t)
    {
        switch (easeType)
        {
            case LeanTweenType.easeOutBounce:
                return OutBounce(t);
            case LeanTweenType.easeInOutBack:
                float s = 1.70158f * 1.525f;
                return t < 0.5f
                    ? 2f * t * 2f * t * ((s + 1f) * 2f * t - s) / 2f
                    : ((2f * t - 2f) * (2f * t - 2f) * ((s + 1f) * (2f * t - 2f) + s) + 2f) / 2f;
            default:
                return t;
        }
    }

    private static float OutBounce(float t)
    {
        const float n = 7.5625f;
        const float d = 2.75f;
        if (t < 1f / d)
        {
            return n * t * t;
        }
        if (t < 2f / d)
        {
            t -= 1.5f / d;
            return n * t * t + 0.75f;
        }
        if (t < 2.5f / d)
        {
            t -= 2.25f / d;
            return n * t * t + 0.9375f;
        }
        t -= 2.625f / d;
        return n * t * t + 0.984375f;
    }
}

public static class LeanTween
{
    private static readonly List<LTDescr> _tweens = new List<LTDescr>();

    public static void cancel(GameObject gameObject)
    {
        _tweens.RemoveAll(t => ReferenceEquals(t.target, gameObject));
    }

    public static LTDescr alpha(RectTransform rectTrans, float to, float time)
    {
        Graphic graphic = rectTrans.GetComponent<Graphic>();
        // The start value is read when the tween is created, here and in the other tweens;
        // LeanTween reads it when the tween first updates, so a change made to the value before
        // the next frame is not picked up in this stub.
        float from = graphic != null ? graphic.color.a : 1f;
        return Push(rectTrans.gameObject, time, v =>
        {
            if (graphic != null)
            {
                Color c = graphic.color;
                c.a = from + (to - from) * v;
                graphic.color = c;
            }
        });
    }

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        float from = canvasGroup.alpha;
        return Push(canvasGroup.gameObject, time, v => canvasGroup.alpha = from + (to - from) * v);
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        Vector3 from = t.localScale;
        return Push(gameObject, time, v => t.localScale = from + (to - from) * v);
    }

    // Moves the world position (the original moves a RectTransform's anchoredPosition3D; there is no layout here).
    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
    {
        return move(rectTrans.gameObject, to, time);
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        Vector3 from = t.position;
        return Push(gameObject, time, v => t.position = from + (to - from) * v);
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return Push(gameObject, time, v => callOnUpdate(from + (to - from) * v));
    }

    private static LTDescr Push(GameObject target, float time, Action<float> apply)
    {
        // Engine.Reset drops the frame hook, so make sure it is (once) in place.
        Engine.FrameUpdate -= Update;
        Engine.FrameUpdate += Update;
        LTDescr tween = new LTDescr { target = target, time = time, apply = apply };
        _tweens.Add(tween);
        return tween;
    }

    private static void Update()
    {
        foreach (LTDescr tween in _tweens.ToArray())
        {
            if (!_tweens.Contains(tween))
            {
                continue;
            }
            if (tween.target == null)
            {
                _tweens.Remove(tween);
                continue;
            }
            tween.passed += tween.useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            bool done = tween.passed >= tween.time;
            tween.apply(done ? 1f : tween.Eased(tween.passed / tween.time));
            if (done)
            {
                _tweens.Remove(tween);
                tween.onComplete?.Invoke();
            }
        }
    }
}
