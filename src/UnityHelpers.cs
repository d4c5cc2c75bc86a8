/*
 * Finds a descendant of parent by exact name, searching inactive objects too and including parent
 * itself. It returns the first match in GetComponentsInChildren order, or null if there is none.
 */
using NodeEditorFramework;
using UnityEngine;
using UnityEngine.UI;

namespace AdventureCore
{
    public class UnityHelpers
    {
        public static GameObject FindObject(GameObject parent, string name)
        {
            Transform[] trs = parent.GetComponentsInChildren<Transform>(true);
            foreach (Transform t in trs)
            {
                if (t.name == name)
                {
                    return t.gameObject;
                }
            }
            return null;
        }
    }
}
