// Stand-in for the Node Editor Framework's GenericMenu, PopupMenu and ConfirmationBox (the framework is not available here; no editor window shows them).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NodeEditorFramework.Utilities
{
    public class PopupMenu
    {
        public delegate void MenuFunctionData(object userData);
    }

    public class GenericMenu
    {
        private readonly List<GUIContent> _items = new List<GUIContent>();

        public void AddItem(GUIContent content, bool on, PopupMenu.MenuFunctionData func, object userData)
        {
            _items.Add(content);
        }

        // Would pop the menu up at the position; nothing is drawn here, so no item gets picked.
        public void ShowRaw(Vector2 pos, float width)
        {
        }
    }

    public class ConfirmationBox
    {
        private readonly Action<object> _onCancel;
        private readonly object _data;

        public ConfirmationBox(string title, string message, Action<object> onConfirm, Action<object> onCancel = null, object data = null)
        {
            _onCancel = onCancel;
            _data = data;
        }

        // Would open an editor dialog; nobody can answer one here, so it counts as cancelled.
        public void Show()
        {
            _onCancel?.Invoke(_data);
        }
    }
}
