/*
 * Cross-fades between SpriteRenderers by setting the alpha of the current one from an
 * AnimationCurve. If a sprite is already shown, SwitchTo starts a fade-out and stores the new
 * sprite with FadeIn as pending. Update plays the curve until fadeEndTime and then writes its
 * value at the full duration once. On a later frame it swaps in the pending sprite and runs FadeIn
 * on it. With no current sprite, the new one fades in directly, and SetCurrentSprite cancels any
 * fade or pending switch. Curves are read in seconds from the fade start, so their time axis
 * should span inTime or outTime.
 */
using UnityEngine;
using System;

namespace AdventureCore
{
    public class SpriteFader : MonoBehaviour
    {
        public float inTime = 0.25f;
        public float outTime = 0.25f;
        SpriteRenderer currentSprite;
        SpriteRenderer pendingSprite;
        public AnimationCurve inTween;
        public AnimationCurve outTween;
        float fadeStartTime;
        float fadeEndTime;
        AnimationCurve tween;
        Action pendingAction;

        public void SwitchTo(SpriteRenderer sprite)
        {
            // A destroyed renderer counts as absent here, so the new sprite fades in without a
            // fade-out.
            if (currentSprite)
            {
                FadeOut();
                // A second SwitchTo during a fade-out restarts the fade-out and replaces the
                // pending sprite, so only the last sprite is shown.
                pendingSprite = sprite;
                pendingAction = FadeIn;
            }
            else
            {
                currentSprite = sprite;
                FadeIn();
            }
        }

        // Takes the sprite that is already shown as the current one, without a fade
        public void SetCurrentSprite(SpriteRenderer sprite)
        {
            currentSprite = sprite;
            pendingSprite = null;
            pendingAction = null;
            tween = null;
        }

        float tweenTime
        {
            get
            {
                // Seconds since the fade began; for example, 0.1 s into a 0.25 s fade reads the
                // curve at 0.1.
                return Time.time - fadeStartTime;
            }
        }

        void Update()
        {
            if (currentSprite && tween != null && Time.time < fadeEndTime && Time.time >= fadeStartTime)
            {
                // we're fading
                currentSprite.color = SetAlpha(currentSprite.color, tween.Evaluate(tweenTime));
            }
            else if (currentSprite && tween != null && Time.time >= fadeEndTime)
            {
                // the fade is over: it ends on its curve's last value
                currentSprite.color = SetAlpha(currentSprite.color, tween.Evaluate(fadeEndTime - fadeStartTime));
                // Clearing the tween lets the next Update reach the pending branch, one frame
                // after the fade ends.
                tween = null;
            }
            else if (pendingSprite != null && pendingAction != null)
            {
                // we're done fading, do pending stuff
                currentSprite = pendingSprite;
                // The pending fields are copied and cleared before the call, so an action that
                // queues a new switch keeps it.
                Action pa = pendingAction;
                pendingSprite = null;
                pendingAction = null;
                pa();
            }
        }

        Color SetAlpha(Color c, float a)
        {
            c.a = a;

            return c;
        }

        void FadeOut()
        {
            Fade(outTween, outTime);
        }

        void FadeIn()
        {
            Fade(inTween, inTime);
        }

        void Fade(AnimationCurve curve, float duration)
        {
            tween = curve;
            fadeStartTime = Time.time;
            // With a duration of 0, Update goes straight to the end branch and applies the curve's
            // value at 0.
            fadeEndTime = Time.time + duration;
        }
    }
}
