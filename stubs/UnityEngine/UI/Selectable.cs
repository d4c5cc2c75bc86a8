// Stand-in for Unity's UnityEngine.UI.Selectable, Navigation, ColorBlock, SpriteState and Button (the engine is not
// available here): interactable state, selection through the EventSystem and click handling; transitions draw nothing.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Selection goes through EventSystem.current. Unlike Unity, Navigation.Mode has no Horizontal
    /// or Vertical value, and OnSelect and OnDeselect do nothing.
    /// </summary>
    [Serializable]
    public struct Navigation
    {
        public enum Mode
        {
            None = 0,
            Automatic = 3,
            Explicit = 4
        }

        public Mode mode;
        public Selectable selectOnUp;
        public Selectable selectOnDown;
        public Selectable selectOnLeft;
        public Selectable selectOnRight;
    }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor;
        public Color highlightedColor;
        public Color pressedColor;
        public Color disabledColor;
    }

    [Serializable]
    public struct SpriteState
    {
        public Sprite highlightedSprite;
        public Sprite pressedSprite;
        public Sprite disabledSprite;
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour, IPointerDownHandler, ISelectHandler, IDeselectHandler
    {
        private bool m_Interactable = true;

        public Navigation navigation { get; set; } = new Navigation { mode = Navigation.Mode.Automatic };

        public ColorBlock colors { get; set; }

        public SpriteState spriteState { get; set; }

        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                m_Interactable = value;
                EventSystem system = value ? null : EventSystem.current;
                if (system != null && system.currentSelectedGameObject == gameObject)
                {
                    system.SetSelectedGameObject(null);
                }
            }
        }

        // False also under a CanvasGroup that is not interactable.
        public virtual bool IsInteractable()
        {
            // Unlike Unity, the walk does not stop at a CanvasGroup that ignores parent groups, so
            // every enabled ancestor group is checked.
            foreach (CanvasGroup group in GetComponentsInParent<CanvasGroup>())
            {
                if (group.enabled && !group.interactable)
                {
                    return false;
                }
            }
            return m_Interactable;
        }

        public virtual void Select()
        {
            EventSystem system = EventSystem.current;
            if (system != null && !system.alreadySelecting)
            {
                system.SetSelectedGameObject(gameObject);
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsInteractable() && navigation.mode != Navigation.Mode.None)
            {
                EventSystem.current?.SetSelectedGameObject(gameObject, eventData);
            }
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
            {
                onClick.Invoke();
            }
        }
    }
}
