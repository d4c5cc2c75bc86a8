/*
 * Cross-fades between Images by driving alpha from animation curves. SwitchTo fades the current
 * image out, and when that fade ends Update makes the pending image current and starts its
 * fade-in. Time.time and the tween fields are the shared state, and tween becomes null once a fade
 * finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace AdventureCore
{
    public class ImageFader : MonoBehaviour
    {
        public float inTime = 0.25f;
        public float outTime = 0.25f;
        Image currentImage;
        Image pendingImage;
        public AnimationCurve inTween;
        public AnimationCurve outTween;
        float fadeStartTime;
        float fadeEndTime;
        AnimationCurve tween;
        Action pendingAction;

        /// <summary>
        /// With no current image, the new one fades in at once. Otherwise a second call before the
        /// swap replaces the pending image and restarts the fade-out.
        /// </summary>
        public void SwitchTo(Image image)
        {
            if (currentImage)
            {
                FadeOut();
                pendingImage = image;
                pendingAction = FadeIn;
            }
            else
            {
                currentImage = image;
                FadeIn();
            }
        }
        
        float tweenTime
        {
            get
            {
                // Seconds since the fade began are used as curve time, so curves are authored in
                // seconds from 0 to the duration.
                return Time.time - fadeStartTime;
            }
        }

        void Update()
        {
            if (currentImage && tween != null && Time.time < fadeEndTime && Time.time >= fadeStartTime)
            {
                // we're fading
                currentImage.color = SetAlpha(currentImage.color, tween.Evaluate(tweenTime));
            }
            else if (currentImage && tween != null && Time.time >= fadeEndTime)
            {
                // the fade is over: it ends on its curve's last value
                currentImage.color = SetAlpha(currentImage.color, tween.Evaluate(fadeEndTime - fadeStartTime));
                tween = null;
            }
            else if (pendingImage != null && pendingAction != null)
            {
                // we're done fading, do pending stuff
                currentImage = pendingImage;
                // The fields are cleared before the action is invoked, so this branch runs once
                // per switch.
                Action pa = pendingAction;
                pendingImage = null;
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
            fadeEndTime = Time.time + duration;
        }
    }
}
