// Stand-in for Unity's UnityEngine.AnimatorOverrideController: the states of another controller with some clips replaced (the engine is not available here).
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private readonly Dictionary<AnimationClip, AnimationClip> m_Overrides = new Dictionary<AnimationClip, AnimationClip>();

        public AnimatorOverrideController()
        {
        }

        public AnimatorOverrideController(RuntimeAnimatorController controller)
        {
            runtimeAnimatorController = controller;
        }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        internal override RuntimeAnimatorController Model
        {
            // With no controller set, the override reads and fills its own parameter and layer
            // lists, so states can be added to it directly, whereas a Unity
            // AnimatorOverrideController without a controller has no states or clips of its own.
            get { return runtimeAnimatorController == null ? this : runtimeAnimatorController.Model; }
        }

        public AnimationClip this[AnimationClip original]
        {
            get { return original != null && m_Overrides.TryGetValue(original, out AnimationClip c) ? c : null; }
            set { m_Overrides[original] = value; }
        }

        public AnimationClip this[string originalName]
        {
            get { return this[FindClip(originalName)]; }
            set { this[FindClip(originalName)] = value; }
        }

        public void GetOverrides(List<KeyValuePair<AnimationClip, AnimationClip>> overrides)
        {
            overrides.Clear();
            foreach (AnimationClip clip in Clips())
            {
                overrides.Add(new KeyValuePair<AnimationClip, AnimationClip>(clip, this[clip]));
            }
        }

        internal override AnimationClip Resolve(AnimationClip clip)
        {
            AnimationClip c = runtimeAnimatorController == null ? clip : runtimeAnimatorController.Resolve(clip);
            return this[clip] ?? c;
        }

        private List<AnimationClip> Clips()
        {
            List<AnimationClip> clips = new List<AnimationClip>();
            foreach (AnimatorControllerLayer layer in layers)
            {
                foreach (AnimatorState state in layer.states)
                {
                    if (state.clip != null && !clips.Contains(state.clip))
                    {
                        clips.Add(state.clip);
                    }
                }
            }
            return clips;
        }

        private AnimationClip FindClip(string name)
        {
            AnimationClip clip = Clips().Find(c => c.name == name);
            if (clip == null)
            {
                throw new System.ArgumentException("No clip " + name + " in the controller.");
            }
            return clip;
        }
    }
}
