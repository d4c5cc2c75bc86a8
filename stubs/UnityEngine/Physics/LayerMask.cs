// Stand-in for Unity's UnityEngine.LayerMask (the engine is not available here): the project's layer names, Unity's built-in ones plus the game's "Floor".
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] LayerNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Floor" };

        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(LayerNames, layerName);
        }
    }
}
