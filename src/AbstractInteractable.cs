/*
 * Base for clickable scene objects: pointer enter, exit and click become highlight, unhighlight
 * and select calls on the SceneManager instance, while subclasses supply the name, the activation
 * test and the verbs. Every verb query scans only visible verbs, in array order, and takes the
 * first match.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace AdventureCore
{
    public abstract class AbstractInteractable : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        [Tooltip("A click runs the only verb instead of opening the verb menu.")]
        [SerializeField] private bool _bypassMenu;

        public abstract string DisplayName { get; }
        public abstract bool CanActivate { get; }
        public abstract Verb[] Verbs { get; }

        public bool BypassMenu { get { return _bypassMenu; } }
        public Verb OnlyVerb { get { return FindVisibleVerb(verb => true); } }
        public Verb LeftClickDefaultVerb { get { return FindVisibleVerb(verb => verb.Name == "Look"); } }
        public Verb RightClickDefaultVerb
        {
            // Falls back in order: a visible verb marked default, else the first visible non-Look
            // verb, else the first visible verb, so an object whose only visible verb is Look
            // still answers Look.
            get { return FindVisibleVerb(verb => verb.DefaultVerb) ?? FindVisibleVerb(verb => verb.Name != "Look") ?? OnlyVerb; }
        }
        public bool HasCloseupOutcome { get { return FindVisibleVerb(verb => verb.Outcome != null && verb.HasCloseupOutcome) != null; } }
        public bool HasExitOutcome { get { return FindVisibleVerb(verb => verb.Outcome != null && verb.HasExitOutcome) != null; } }

        public void Activate()
        {
            // A click on an object that cannot activate does nothing.
            if (CanActivate)
            {
                SceneManager.instance.SelectThing(this);
            }
        }

        protected void HUDHighlight()
        {
            SceneManager.instance.HighlightThing(this);
        }

        protected void ClearHUDHighlight()
        {
            // Skips the call when no SceneManager instance exists.
            if (SceneManager.instance != null)
            {
                SceneManager.instance.ClearHighlight(this);
            }
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            HUDHighlight();
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            ClearHUDHighlight();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            Activate();
        }

        /// <summary>
        /// Clears both highlight and selection so a disabled object is not left highlighted or
        /// selected in the SceneManager.
        /// </summary>
        protected virtual void OnDisable()
        {
            if (SceneManager.instance != null)
            {
                SceneManager.instance.ClearHighlight(this);
                SceneManager.instance.ClearSelection(this);
            }
        }

        private Verb FindVisibleVerb(Func<Verb, bool> match)
        {
            Verb[] verbs = Verbs;
            // Returns null when there are no verbs or no visible verb matches.
            if (verbs == null)
            {
                return null;
            }
            foreach (Verb verb in verbs)
            {
                if (verb.IsVisible && match(verb))
                {
                    return verb;
                }
            }
            return null;
        }
    }
}
