// The first game scene (the party leader's start scene) and the hero prefabs it spawns.
using AdventureCore;
using UnityEngine;
using UnityEngine.Events;

namespace AdventureHost
{
    public static partial class Scenes
    {
        static void BuildFirstScene()
        {
            GameObject environment = Kit.Go("Environment");
            GameObject spawn = Kit.Go("Spawn From Start Menu", environment.transform);
            spawn.transform.position = new Vector3(-2f, -2f, 0f);
            GameObject extents = Kit.Go("Camera Extents", environment.transform);
            GameObject lowerLeft = Kit.Go("Lower Left Extent", extents.transform);
            lowerLeft.transform.position = new Vector3(-9.6f, -5.4f, 0f);
            GameObject upperRight = Kit.Go("Upper Right Extent", extents.transform);
            upperRight.transform.position = new Vector3(9.6f, 5.4f, 0f);

            Kit.Add<AdventureCore.SceneManager>(Kit.Go("Scene Manager"),
                "_environmentRoot", environment,
                "_localCounterChangeOutcomes", new CounterChangeOutcome[0],
                "_heroTint", new Color[0],
                "ambientSounds", new AudioClip[0],
                "_heroSpawnPoints", new[] { new HeroSpawnPoint { PreviousScene = StartMenu, Location = spawn.transform, Facing = Facing.Right, Outcome = new OutcomeSequence() } },
                "PreArrivalOutcome", new OutcomeSequence(),
                "_arrivalOutcome", new OutcomeSequence(),
                "extents", Kit.Add<CameraExtents>(extents, "LowerLeftExtent", lowerLeft, "UpperRightExtent", upperRight),
                "OnSceneEnd", new UnityEvent());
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

        // A hero prefab asset as StaticHeroData points to it: Hero with its sprite (renderer, animator), follower position and PolyNavAgent.
        public static Hero BuildHeroPrefab(string name)
        {
            Engine.BeginAssets();
            GameObject go = Kit.Go(name);
            go.tag = "Player";
            go.transform.position = new Vector3(-2f, -2f, 0f);
            GameObject sprite = Kit.Go(name + " Sprite", go.transform);
            sprite.AddComponent<SpriteRenderer>().sprite = Kit.Sprite(name);
            sprite.AddComponent<Animator>();
            go.AddComponent<PolyNavAgent>();
            Hero hero = Kit.Add<Hero>(go, "SpriteTransform", sprite.transform, "FollowerPos", Kit.Go(name + " Follower Position", go.transform).transform);
            hero.FollowerPos.localPosition = new Vector3(-1f, 0f, 0f);
            DressHeroPrefab(hero);
            DressHeroSpeaker(hero);
            Kit.Add<Interactable>(go, "_verbs", new Verb[0]);
            Engine.EndAssets();
            return hero;
        }
    }
}
