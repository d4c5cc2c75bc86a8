using System;
using UnityEngine;

namespace AdventureCore.Editor
{
    // Preview image of a save slot: the first entry for the save's scene whose condition holds
    // in the saved state, else the default sprite (GameFileDialog)
    public class LevelToBackgrounds : ScriptableObject
    {
        [Serializable]
        public class LevelBackgroundEntry
        {
            public string LevelName;
            public Condition backgroundConditional;
            public Sprite LevelBackground;
        }

        /// <summary>
        /// Searched in order: the first entry matching both the scene name and its condition wins,
        /// so put narrower conditions first.
        /// </summary>
        public LevelBackgroundEntry[] levelBackgrounds;
        public Sprite defaultSprite;
    }
}
