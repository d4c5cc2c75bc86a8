// The scenes of the build, each registered with its builder, as Unity's build settings list them.
using UnityEngine.SceneManagement;

namespace AdventureHost
{
    public static partial class Scenes
    {
        public const string GlobalModule = "Global Module";
        public const string StartMenu = "Start Menu";
        public const string FirstScene = "101 Joey Start";

        public static void Register()
        {
            SceneManager.RegisterScene(GlobalModule, BuildGlobalModule);
            SceneManager.RegisterScene(StartMenu, BuildStartMenu);
            SceneManager.RegisterScene(FirstScene, BuildFirstScene);
        }
    }
}
