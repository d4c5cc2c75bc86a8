/*
 * Base ScriptableObject for these data assets. It adds a GUID string that is serialized, hidden in
 * the inspector and settable from code.
 */
using AdvancedInspector;
using System;
using UnityEngine;

namespace AdventureCore {
    public class StaticDataObj : ScriptableObject {
        [SerializeField, HideInInspector]
        private string _guid;

        // Accessors.
        public string Guid {
            get { return _guid; }
            set { _guid = value; }
        }
    }
}
