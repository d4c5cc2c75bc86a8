/*
 * Scene hotspot whose verbs, name and activation come from its own fields: it registers with the
 * SceneManager on Start, unregisters on destroy, and can run its right-click default verb
 * directly.
 */
using UnityEngine;

namespace AdventureCore
{
    // A hotspot in the scene: hovered, clicked and targeted by verbs
    public class Interactable : AbstractInteractable
    {
        public TargetId TargetId;
        public Transform InteractionPosition;
        public Transform FollowerInteractPosition;
        public Facing InteractionFacingOverride;

        [SerializeField] private Verb[] _verbs;

        private SceneManager _sceneManager;

        public override string DisplayName { get { return name; } }
        public override bool CanActivate { get { return enabled; } }
        public override Verb[] Verbs { get { return _verbs; } }

        private void Start()
        {
            _sceneManager = SceneManager.instance;
            _sceneManager.RegisterTarget(this);
        }

        /// <summary>
        /// Only unregisters if Start ran and cached a SceneManager.
        /// </summary>
        private void OnDestroy()
        {
            if (_sceneManager != null)
            {
                _sceneManager.UnregisterTarget(this);
            }
        }

        public Vector3 GetInteractPos()
        {
            // Falls back to the object's own position when no interaction point is set.
            return InteractionPosition != null ? InteractionPosition.position : transform.position;
        }

        public void ForceInteract()
        {
            SceneManager.instance.DoVerb(this, RightClickDefaultVerb);
        }
    }
}
