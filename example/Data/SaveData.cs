// Save-slot previews (C2): the Data Room's LevelToBackgrounds entries, the first read on the saved inventory; other scenes show the default sprite.
using AdventureCore;
using AdventureCore.Editor;

namespace AdventureHost
{
    public static class SaveData
    {
        public static void Build()
        {
            GameData.SceneBackgrounds.levelBackgrounds = new[]
            {
                Preview(Scenes.DataRoom, "Data Room By Torchlight", Kit.Set(Kit.Condition(), "_requiresOneOfTheseItems", new[] { GameData.Item("Torch") })),
                Preview(Scenes.DataRoom, "Data Room", Kit.Condition())
            };
        }

        private static LevelToBackgrounds.LevelBackgroundEntry Preview(string scene, string sprite, Condition condition)
        {
            return new LevelToBackgrounds.LevelBackgroundEntry { LevelName = scene, backgroundConditional = condition, LevelBackground = Kit.Sprite(sprite) };
        }
    }
}
