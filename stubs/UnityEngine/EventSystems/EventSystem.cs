// Stand-in for Unity's UnityEngine.EventSystems.EventSystem with the work of its input module and ExecuteEvents
// (the engine is not available here). The host passes the player's pointer on to a named GameObject through
// SendPointerEnter / SendPointerDown / SendPointerUp / SendPointerClick instead of raycasting a mouse position.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private GameObject m_CurrentSelected;
        private GameObject m_PointerEnter;
        private PointerEventData m_Press;
        private GameObject m_PressClickHandler;
        private readonly List<GameObject> m_Hovered = new List<GameObject>();

        /// <summary>
        /// Nothing here reads this flag, but Unity's input module sends move, submit and cancel
        /// events only while it is true.
        /// </summary>
        public bool sendNavigationEvents = true;

        public static EventSystem current
        {
            // This is searched for on every read, unlike Unity, which keeps track of the current
            // event system as event systems are enabled and disabled.
            get { return FindObjectOfType<EventSystem>(); }
        }

        public GameObject currentSelectedGameObject
        {
            get { return m_CurrentSelected; }
        }

        public bool alreadySelecting { get; private set; }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (alreadySelecting)
            {
                Debug.LogError("SetSelectedGameObject(" + selected + ") called during another selection change; ignored.");
                return;
            }
            alreadySelecting = true;
            try
            {
                if (selected == m_CurrentSelected)
                {
                    return;
                }
                Execute<IDeselectHandler>(m_CurrentSelected, h => h.OnDeselect(pointer));
                m_CurrentSelected = selected;
                Execute<ISelectHandler>(m_CurrentSelected, h => h.OnSelect(pointer));
            }
            finally
            {
                alreadySelecting = false;
            }
        }

        // Host stand-in: the pointer moves onto target (exit for what it leaves, enter for target and its parents).
        // Returns false when nothing there can take the pointer (see CanTakePointer).
        public bool SendPointerEnter(GameObject target)
        {
            if (!CanTakePointer(target))
            {
                return false;
            }
            MovePointer(target, NewPointerData(PointerEventData.InputButton.Left));
            return true;
        }

        // Host stand-in: a press and release of button over target (see SendPointerDown and SendPointerUp).
        public bool SendPointerClick(GameObject target, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            if (!SendPointerDown(target, button))
            {
                return false;
            }
            SendPointerUp();
            return true;
        }

        // Host stand-in: button goes down over target, as Unity's StandaloneInputModule handles it: the pointer enters
        // target, the selection is dropped if it is elsewhere, pointer down goes to the first handler up from target.
        public bool SendPointerDown(GameObject target, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            SendPointerUp();
            if (!CanTakePointer(target))
            {
                return false;
            }
            PointerEventData data = NewPointerData(button);
            MovePointer(target, data);
            // This is always 1 here, unlike Unity, which counts a quick second press on the same
            // object as a double click.
            data.clickCount = 1;
            if (GetEventHandler<ISelectHandler>(target) != m_CurrentSelected)
            {
                SetSelectedGameObject(null, data);
            }
            m_PressClickHandler = GetEventHandler<IPointerClickHandler>(target);
            data.pointerPress = ExecuteHierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(data)) ?? m_PressClickHandler;
            m_Press = data;
            return true;
        }

        // Host stand-in: the pressed button comes up: pointer up to the pressed object, then a click when the pointer
        // is still over the object that handled clicks at the press.
        public void SendPointerUp()
        {
            PointerEventData data = m_Press;
            if (data == null)
            {
                return;
            }
            m_Press = null;
            Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
            if (m_PressClickHandler != null && m_PressClickHandler == GetEventHandler<IPointerClickHandler>(m_PointerEnter))
            {
                Execute<IPointerClickHandler>(m_PressClickHandler, h => h.OnPointerClick(data));
            }
            m_PressClickHandler = null;
        }

        // What Unity's raycasters would hit: an active object not under a CanvasGroup that blocks raycasts, where its raycast filters take the pointer;
        // an object outside the UI (no RectTransform, no Canvas above it) only while an enabled Physics2DRaycaster exists.
        private static bool CanTakePointer(GameObject target)
        {
            if (target == null || !target.activeInHierarchy)
            {
                return false;
            }
            // Unlike Unity, a group with ignoreParentGroups or a canvas with overrideSorting does
            // not stop the search upward, and the target needs no Graphic with raycastTarget.
            if (target.GetComponentsInParent<CanvasGroup>().Any(g => g.enabled && !g.blocksRaycasts))
            {
                return false;
            }
            Canvas canvas = target.GetComponentInParent<Canvas>();
            if (!(target.transform is RectTransform || canvas != null))
            {
                return FindObjectOfType<Physics2DRaycaster>() != null;
            }
            // Unity's GraphicRaycaster: the element counts only where each ICanvasRaycastFilter on it and above it takes the pointer's position.
            Camera eventCamera = canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay ? canvas.worldCamera : null;
            return target.GetComponentsInParent<ICanvasRaycastFilter>().All(f => (f is Behaviour b && !b.enabled) || f.IsRaycastLocationValid(Input.mousePosition, eventCamera));
        }

        private PointerEventData NewPointerData(PointerEventData.InputButton button)
        {
            return new PointerEventData(this) { button = button, position = Input.mousePosition, pointerEnter = m_PointerEnter };
        }

        // The pointer moves from the object it was over to target: exits for what it leaves, enters for what it reaches
        // (their common parents get neither); a null target exits everything hovered.
        private void MovePointer(GameObject target, PointerEventData data)
        {
            if (target == null || m_PointerEnter == null)
            {
                foreach (GameObject hovered in m_Hovered.ToArray())
                {
                    Execute<IPointerExitHandler>(hovered, h => h.OnPointerExit(data));
                }
                m_Hovered.Clear();
                if (target == null)
                {
                    m_PointerEnter = null;
                    data.pointerEnter = null;
                    return;
                }
            }
            if (m_PointerEnter == target && m_PointerEnter != null)
            {
                return;
            }
            Transform common = CommonRoot(m_PointerEnter, target);
            for (Transform t = m_PointerEnter != null ? m_PointerEnter.transform : null; t != null && t != common; t = t.parent)
            {
                Execute<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(data));
                m_Hovered.Remove(t.gameObject);
            }
            m_PointerEnter = target;
            data.pointerEnter = target;
            for (Transform t = target.transform; t != null && t != common; t = t.parent)
            {
                Execute<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(data));
                m_Hovered.Add(t.gameObject);
            }
        }

        private static Transform CommonRoot(GameObject a, GameObject b)
        {
            if (a == null || b == null)
            {
                return null;
            }
            for (Transform ta = a.transform; ta != null; ta = ta.parent)
            {
                for (Transform tb = b.transform; tb != null; tb = tb.parent)
                {
                    if (ta == tb)
                    {
                        return ta;
                    }
                }
            }
            return null;
        }

        // Unity's ExecuteEvents: every enabled component of the object that implements T gets the event; what a handler throws is logged.
        private static bool Execute<T>(GameObject target, Action<T> handler) where T : class, IEventSystemHandler
        {
            List<T> handlers = Handlers<T>(target);
            foreach (T h in handlers)
            {
                try
                {
                    handler(h);
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                }
            }
            return handlers.Count > 0;
        }

        private static GameObject ExecuteHierarchy<T>(GameObject root, Action<T> handler) where T : class, IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
            {
                if (Execute(t.gameObject, handler))
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        private static GameObject GetEventHandler<T>(GameObject root) where T : class, IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
            {
                if (Handlers<T>(t.gameObject).Count > 0)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        private static List<T> Handlers<T>(GameObject target) where T : class, IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy)
            {
                return new List<T>();
            }
            return target.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
        }
    }
}
