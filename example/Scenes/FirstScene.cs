// The first game scene (the party leader's start scene) and the hero prefabs it spawns.
using System.Linq;
using AdventureCore;
using UnityEngine;
using UnityEngine.Events;

namespace AdventureHost
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds the first scene. The scene manager is added before BuildInteractionContent runs,
        /// because that method finds the manager among the scene's root objects and appends a spawn
        /// point for returns from the hallway.
        /// </summary>
        static void BuildFirstScene()
        {
            GameObject environment = Kit.Go("Environment");
            // Arrivals from StartMenu land at (-2, -2), the same position BuildHeroPrefab gives
            // the hero prefab.
            GameObject spawn = Kit.Point("Spawn From Start Menu", environment.transform, -2f, -2f);
            CameraExtents extents = SceneExtents(environment.transform);

            GameSceneManager(Kit.Go("Scene Manager"), environment, extents,
                "_heroSpawnPoints", new[] { new HeroSpawnPoint { PreviousScene = StartMenu, Location = spawn.transform, Facing = Facing.Right } });
            BuildCameraContent(environment.transform);
            BuildAnimatorStageDoor(environment.transform);
            BuildBackyardDoor(environment.transform);
            BuildOutcomeHallDoor(environment.transform);
            BuildDataRoomDoor(environment.transform);
            BuildMinigameEntrances(environment.transform);
            AddAudioToFirstScene(environment);
            BuildInteractionContent(environment);
            BuildSceneFlowContent(environment);
            BuildParlorDoor(environment.transform);
            BuildSaveContent(environment.transform);
            BuildTrialDoor(environment.transform);
        }

        /// <summary>
        /// Adds a SceneManager with the environment root and extents pairs placed first and the
        /// caller's pairs appended after them. Every scene manager built in these files goes
        /// through here and so shares those two defaults.
        /// </summary>
        static AdventureCore.SceneManager GameSceneManager(GameObject go, GameObject environment, CameraExtents extents, params object[] fields)
        {
            object[] defaults = { "_environmentRoot", environment, "extents", extents };
            return Kit.Add<AdventureCore.SceneManager>(go, defaults.Concat(fields).ToArray());
        }

        /// <summary>
        /// The default halfWidth of 9.6 gives bounds of 19.2 by 10.8. At the main camera's 5.4
        /// orthographic size, that is exactly one 16:9 screen.
        /// </summary>
        static CameraExtents SceneExtents(Transform parent, float halfWidth = 9.6f)
        {
            GameObject extents = Kit.Go("Camera Extents", parent);
            return Kit.Add<CameraExtents>(extents, "LowerLeftExtent", Kit.Point("Lower Left Extent", extents.transform, -halfWidth, -5.4f),
                "UpperRightExtent", Kit.Point("Upper Right Extent", extents.transform, halfWidth, 5.4f));
        }

        // A hero prefab asset as StaticHeroData points to it: Hero with its sprite (renderer, animator), follower position and PolyNavAgent.
        public static Hero BuildHeroPrefab(string name)
        {
            Engine.BeginAssets();
            GameObject go = Kit.Go(name);
            // The prefab is tagged Player and placed at (-2, -2), matching the spawn points in the
            // first scene and the courtroom.
            go.tag = "Player";
            go.transform.position = new Vector3(-2f, -2f, 0f);
            GameObject sprite = Kit.Go(name + " Sprite", go.transform);
            sprite.AddComponent<SpriteRenderer>().sprite = Kit.Sprite(name);
            sprite.AddComponent<Animator>();
            go.AddComponent<PolyNavAgent>();
            Hero hero = Kit.Add<Hero>(go, "SpriteTransform", sprite.transform, "FollowerPos", Kit.Go(name + " Follower Position", go.transform).transform);
            // The follower position sits one unit to the hero's left, in local space.
            hero.FollowerPos.localPosition = new Vector3(-1f, 0f, 0f);
            DressHeroPrefab(hero);
            DressHeroSpeaker(hero);
            go.AddComponent<Interactable>();
            Engine.EndAssets();
            return hero;
        }
    }
}
