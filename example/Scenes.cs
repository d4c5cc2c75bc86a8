// The scenes of the build, each registered with its builder, as Unity's build settings list them.
using UnityEngine.SceneManagement;

namespace AdventureHost
{
    public static partial class Scenes
    {
        /// <summary>
        /// These names are the keys passed to RegisterScene and also the GoToScene targets of the
        /// change-scene actions, e.g. FirstScene in ToJoeyStart.
        /// </summary>
        public const string GlobalModule = "Global Module";
        public const string StartMenu = "Start Menu";
        public const string FirstScene = "101 Joey Start";

        /// <summary>
        /// Pairs every scene name with its builder method. The names not declared here, such as
        /// AnimatorStage and MusicRoom, are constants from the other parts of the partial Scenes
        /// class.
        /// </summary>
        public static void Register()
        {
            SceneManager.RegisterScene(GlobalModule, BuildGlobalModule);
            SceneManager.RegisterScene(StartMenu, BuildStartMenu);
            SceneManager.RegisterScene(FirstScene, BuildFirstScene);
            SceneManager.RegisterScene(CameraCourtroom, BuildCameraCourtroom);
            SceneManager.RegisterScene(AnimatorStage, BuildAnimatorStage);
            SceneManager.RegisterScene(Backyard, BuildBackyard);
            SceneManager.RegisterScene(Street, BuildStreet);
            SceneManager.RegisterScene(DataRoom, BuildDataRoom);
            SceneManager.RegisterScene(BeeDance, BuildBeeDance);
            SceneManager.RegisterScene(RockLift, BuildRockLift);
            SceneManager.RegisterScene(OutcomeHall, BuildOutcomeHall);
            SceneManager.RegisterScene(MusicRoom, BuildMusicRoom);
            SceneManager.RegisterScene(HiveHallway, BuildHiveHallway);
            SceneManager.RegisterScene(XefrosStart, BuildXefrosStart);
            SceneManager.RegisterScene(SceneLoadModule, BuildSceneLoadModule);
            SceneManager.RegisterScene(Parlor, BuildParlor);
            SceneManager.RegisterScene(TrialScene, BuildTrialScene);
        }
    }
}
