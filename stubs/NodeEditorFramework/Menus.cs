// Stand-in for the Node Editor Framework's GenericMenu, PopupMenu and ConfirmationBox (the framework is not available here; no editor window shows them,
// so the host reads the menu or box shown last and answers it, as the user would in the popup).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace NodeEditorFramework.Utilities
{
    public class PopupMenu
    {
        public delegate void MenuFunctionData(object userData);
    }

    public class GenericMenu
    {
        private readonly List<(GUIContent content, PopupMenu.MenuFunctionData func, object userData)> _items = new List<(GUIContent, PopupMenu.MenuFunctionData, object)>();

        // Host stand-in: the menu popped up last and not yet picked from.
        public static GenericMenu Shown { get; private set; }

        public IEnumerable<string> Items
        {
            get { return _items.Select(item => item.content.text); }
        }

        public void AddItem(GUIContent content, bool on, PopupMenu.MenuFunctionData func, object userData)
        {
            _items.Add((content, func, userData));
        }

        public void ShowRaw(Vector2 pos, float width)
        {
            Shown = this;
        }

        // Host stand-in: the user picks the item with this text; the menu closes and calls its function.
        public void Pick(string text)
        {
            var item = _items.First(i => i.content.text == text);
            Shown = null;
            item.func(item.userData);
        }
    }

    public class ConfirmationBox
    {
        private readonly Action<object> _onConfirm;
        private readonly Action<object> _onCancel;
        private readonly object _data;

        // Host stand-in: the box opened last and not yet answered.
        public static ConfirmationBox Shown { get; private set; }

        public ConfirmationBox(string title, string message, Action<object> onConfirm, Action<object> onCancel = null, object data = null)
        {
            Title = title;
            Message = message;
            _onConfirm = onConfirm;
            _onCancel = onCancel;
            _data = data;
        }

        public string Title { get; }

        public string Message { get; }

        public void Show()
        {
            Shown = this;
        }

        // Host stand-in: the user answers the box.
        public void Confirm()
        {
            Shown = null;
            _onConfirm?.Invoke(_data);
        }

        public void Cancel()
        {
            Shown = null;
            _onCancel?.Invoke(_data);
        }
    }
}
