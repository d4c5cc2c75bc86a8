/*
 * Holds one device ability, instantiating its icon prefab as a child and showing whether any
 * visible verb leads to a conversation. It shows this through two frames, an Animator bool and a
 * sound. Update polls the device's verbs every frame and passes the result to
 * ShowConversationAvailable, which only acts when the flag changes. Menus get their verbs from the
 * Verbs property, which swaps in per-scene replacement verbs from _sceneBlockers. AssignValue and
 * ClearValue manage the icon instance and the Animator's Assigned flag.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace AdventureCore
{
    // A container for a device prefab

    public class DeviceSlot : AbstractInteractable
    {
        [SerializeField] private AudioClip _messageSound;
        private GameObject _icon;                   // Active device prefab instance
        private AbilityData _device;         // Active device
        public GameObject frameDisabled;
        public GameObject frameEnabled;
        /// <summary>
        /// These are scene-specific verb overrides. The first entry whose sceneName matches the
        /// current scene decides what Verbs returns.
        /// </summary>
        public DeviceSceneBlocker[] _sceneBlockers;
        private bool _conversationAvailable;

        public AbilityData Device { get { return _device; } }
        public bool IsAssigned { get { return _device != null; } }

        public override string DisplayName { get { return _device != null ? _device.DisplayName : ""; } }
        public override bool CanActivate { get { return _device != null; } }

        public override Verb[] Verbs
        {
            get
            {
                if (_device != null)
                {
                    if (SceneManager.instance != null)
                    {
                        // The scene name is that of the scene holding the SceneManager object. If
                        // there is no SceneManager instance, no blocker is checked and the
                        // device's own verbs are returned.
                        string sceneName = SceneManager.instance.gameObject.scene.name;
                        foreach (DeviceSceneBlocker blocker in _sceneBlockers)
                        {

                            if (sceneName == blocker.sceneName)
                            {
                                return blocker.blockerVerbs;
                            }
                        }
                    }



                    return _device.Verbs;
                }
                return null;
            }
        }

        private void OnEnable()
        {
            // When the slot is re-enabled, the cached conversation flag is pushed back to the
            // icon's Animator so its animation matches the stored state.
            if (_icon == null)
            {
                return;
            }
            Animator a = _icon.GetComponent<Animator>();
            if (a != null)
            {
                a.SetBool("ConvoAvailable", _conversationAvailable);
            }
        }

        private void Update()
        {
            DetectForAndTriggerDeviceAnimation();
        }

        private void DetectForAndTriggerDeviceAnimation()
        {
            // If there's an active device, check all of its verbs
            if (_device != null)
            {
                // This scan reads _device.Verbs directly, so scene blocker verbs play no part in
                // the conversation indicator.
                for (int i = 0; i < _device.Verbs.Length; ++i)
                {
                    // Only concerned with visible verbs
                    if (_device.Verbs[i].IsVisible)
                    {
                        try
                        {
                            if (_device.Verbs[i].Outcome != null && _device.Verbs[i].Outcome.HasConversation())
                            {
                                ShowConversationAvailable(true);
                                return;
                            }
                        }
                        catch
                        {
                            // A verb whose outcome lookup throws is logged and skipped, and the
                            // scan moves on to the next verb.
                            Debug.LogWarning("Could not find key for device verb " + i);
                        }
                    }
                }
                // Reached only when no visible verb has a conversation outcome.
                ShowConversationAvailable(false);
            }
        }

        public void ShowConversationAvailable(bool isAvailable)
        {
            // The flag starts false and only changes are handled, so the frames, Animator and
            // sound stay untouched until the first switch to true. The sound plays only on a
            // switch from false to true.
            if (_conversationAvailable == isAvailable)
            {
                return;
            }

            _conversationAvailable = isAvailable;
            Animator a = _icon.GetComponent<Animator>();
            if (a != null)
            {
                a.SetBool("ConvoAvailable", isAvailable);
            }
            if (_messageSound != null )
            {
                if(_conversationAvailable)
                    GameManager.instance.PlayWorldSound(_messageSound);
            }
            frameDisabled.SetActive(!isAvailable);
            frameEnabled.SetActive(isAvailable);

        }



        public void AssignValue(AbilityData device)
        {
            if (_device == device)
            {
                return;
            }

            // The previous device's icon instance is destroyed, and the new device's IconPrefab is
            // then instantiated under this slot's transform.
            if (_icon != null)
            {
                Destroy(_icon);
            }

            _device = device;
            _icon = Instantiate(device.IconPrefab, transform);
            GetComponent<Animator>().SetBool("Assigned", true);
        }

        public void ClearValue()
        {
            if (_device == null)
            {
                return;
            }

            if (_icon != null)
            {
                Destroy(_icon);
            }
            _device = null;
            GetComponent<Animator>().SetBool("Assigned", false);
        }

        public void Submit()
        {
            Activate();
        }

        public void Cancel()
        {
        }

        public void Select()
        {
            HUDHighlight();
        }

        public void Deselect()
        {
            ClearHUDHighlight();
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            HUDHighlight();
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            ClearHUDHighlight();
        }

        public void Hover()
        {
            
        }


        [Serializable]
        public class DeviceSceneBlocker
        {
            public string sceneName;
            public Verb[] blockerVerbs;
        }
    }
}
