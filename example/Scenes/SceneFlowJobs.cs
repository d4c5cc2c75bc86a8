// Scene flow and HUD jobs (A2, A3, A5, M1-M6): the hatch between Joey's room and "Xefros Start" (Xefros's hive: spawn points, tint, ambient, ortho, HUD theme, header banner, evidence, screen VFX, debug background), the "SceneLoadModule" loader, the Hud's chalkboard and debug keys, the scene list and a flow readout.
using System.Globalization;
using System.Linq;
using System.Text;
using AdventureCore;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace AdventureHost
{
    public static partial class Scenes
    {
        public const string XefrosStart = "Xefros Start";
        public const string SceneLoadModule = "SceneLoadModule";

        // Global Module: the build's scene list (the debug search menu reads it), the hive's music and the flow readout.
        static void BuildSceneFlowGlobals(MusicManager music)
        {
            Kit.Add<SceneNames>(Kit.Go("Scene Names"), "scenes", new[] { FirstScene, HiveHallway, XefrosStart, SceneLoadModule });
            Kit.Set(music, "_sceneMusic", Kit.Get<SceneMusic[]>(music, "_sceneMusic").Append(SceneFlowData.HiveMusic).ToArray());
            GameObject canvas = Kit.Ui("Scene Flow Canvas", null);
            Kit.Add<Canvas>(canvas, "renderMode", RenderMode.ScreenSpaceOverlay);
            Kit.Text("Scene Flow Readout", canvas.transform).gameObject.AddComponent<SceneFlowReadout>();
        }

        // The Hud: the chalkboard's evidence slots, accuse and close buttons, the debug keys, the hint button's Alternia offset.
        static void BuildSceneFlowHud(Hud hud)
        {
            GameObject board = hud._chalkboardManager.gameObject;
            board.AddComponent<Image>();
            Kit.Text("Chalkboard Title", board.transform, "Who did it?");
            GameObject evidence = Kit.Ui("Chalkboard Evidence", board.transform);
            ChalkboardEvidenceShower shower = evidence.AddComponent<ChalkboardEvidenceShower>();
            for (int i = 0; i < SceneFlowData.EvidenceNames.Length; i++)
            {
                shower.EvidenceSources.Add(new ChalkboardEvidenceShower.ChalkboardEvidenceSource { EvidenceCounter = SceneFlowData.Evidence[i], EvidenceText = SceneFlowData.EvidenceNames[i] });
                shower.EvidenceUIEntries.Add(new ChalkboardEvidenceShower.ChalkboardEvidenceUI { UIText = HudLabel("Chalkboard Slot " + (i + 1), evidence.transform), EvidenceSourceIndex = SceneFlowData.EvidenceSlots[i] });
            }
            shower.NumEvidenceForAccuse = 2;
            shower.AccuseButton = Kit.Button("Accuse", evidence.transform, "Accuse", shower.AccuseButtonClick);
            shower.AccuseClickOutcome = new OutcomeSequence { Sequence = SceneFlowData.Accuse };
            Kit.Button("Close Chalkboard", board.transform, "Close", hud.HideChalkboard);
            hud.gameObject.AddComponent<DebugMenuKeys>();
            Kit.Set(hud.GetComponentInChildren<HUDTransformSwapper>(true), "transformAdjustments", new[] { Vector3.zero, new Vector3(0f, 40f, 0f) });
        }

        // Joey's room: the hatch up to the hive, spawn points for coming back from it and for the loader (at the saved position), no debug hero.
        static void BuildSceneFlowContent(GameObject environment)
        {
            Kit.Hotspot(Kit.Point("Hive Hatch", environment.transform, 1f, 3f), true, Kit.Verb("Climb Up", SceneFlowData.ToHive));
            Transform fromHive = Kit.Point("Spawn From Xefros Start", environment.transform, 1f, -2.5f).transform;
            Transform fromLoader = Kit.Point("Spawn From Loader", environment.transform, 0f, -3f).transform;
            fromLoader.gameObject.AddComponent<LastPositionSpawner>();
            AdventureCore.SceneManager manager = environment.scene.GetRootGameObjects().Select(root => root.GetComponent<AdventureCore.SceneManager>()).First(m => m != null);
            manager.debugHero = "";
            Kit.Set(manager, "_heroSpawnPoints", Kit.Get<HeroSpawnPoint[]>(manager, "_heroSpawnPoints").Concat(new[]
            {
                new HeroSpawnPoint { PreviousScene = XefrosStart, Location = fromHive, Facing = Facing.Right },
                new HeroSpawnPoint { PreviousScene = "", Location = fromLoader, Facing = Facing.Left, UseForLoader = true }
            }).ToArray());
        }

        // Xefros's start scene, on Alternia: Xefros's party is here, Joey climbs in through the hatch.
        static void BuildXefrosStart()
        {
            GameObject environment = Kit.Go("Environment");
            Transform env = environment.transform;
            GameObject background = Kit.Go("Hive Background", env);
            background.tag = "MainBackgroundImage";
            background.AddComponent<SpriteRenderer>().sprite = Kit.Sprite("Xefros Hive");
            Walkable("Hive Floor", env, new Vector2(-9f, -5f), new Vector2(9f, 1f));
            Transform fromJoey = Kit.Point("Spawn From Joey Start", env, 5f, -3f).transform;
            Transform fromLoader = Kit.Point("Spawn From Loader", env, 0f, -4f).transform;
            CameraExtents extents = SceneExtents(env);
            Transform rear = Kit.Point("Rear Floor Marker", env, 0f, 2f).transform;
            rear.localScale = new Vector3(0.6f, 0.6f, 1f);
            Transform front = Kit.Point("Front Floor Marker", env, 0f, -5f).transform;
            front.localScale = new Vector3(1.2f, 1.2f, 1f);

            Kit.Hotspot(Kit.Point("Joey Hatch", env, 6f, -1f), true, Kit.Verb("Climb Down", SceneFlowData.ToJoeyStart));
            Kit.Hotspot(Kit.Point("Hive Lights", env, -6f, 2f), true, Kit.Verb("Switch", SceneFlowData.SwitchLights));
            Kit.Hotspot(Kit.Point("Recuperacoon", env, -4f, -2f), true, Kit.Verb("Nap", SceneFlowData.Nap));
            Kit.Hotspot(Kit.Point("Hive Window", env, 0f, 3f), true, Kit.Verb("Gaze", SceneFlowData.HideHud));
            Kit.Hotspot(Kit.Point("Chalkboard Easel", env, 2f, 0f), true, Kit.Verb("Study", SceneFlowData.ShowBoard));
            Kit.Hotspot(Kit.Point("Hive Sign", env, 8f, 1f), true, Kit.Verb("Read", SceneFlowData.ReadSign));
            for (int i = 0; i < SceneFlowData.EvidenceNames.Length; i++)
            {
                Kit.Hotspot(Kit.Point(SceneFlowData.EvidenceNames[i], env, -2f + 2f * i, -4f), true, Kit.Verb("Note", SceneFlowData.NoteEvidence[i]));
            }
            Kit.Hotspot(Kit.Point("Strobe Lamp", env, -2f, 2f), false, Kit.Verb("Flash", SceneFlowData.Flash), Kit.Verb("Flicker", SceneFlowData.MinorFlash), Kit.Verb("Long Flash", SceneFlowData.LongFlash));
            Kit.Hotspot(Kit.Point("Megaphone", env, 4f, 2f), false, Kit.Verb("Hold It", SceneFlowData.HoldIt), Kit.Verb("Take That", SceneFlowData.TakeThat), Kit.Verb("Objection", SceneFlowData.Objection));
            Kit.Hotspot(Kit.Point("Announcer Horn", env, -8f, 0f), true, Kit.Verb("Blow", SceneFlowData.Announce)).gameObject.AddComponent<Animator>().runtimeAnimatorController = HornController();

            GameObject canvas = Kit.Ui("Hive Canvas", null);
            canvas.AddComponent<Canvas>();
            GameObject header = Kit.Ui("HeaderMessage", canvas.transform);
            Animator banner = header.AddComponent<Animator>();
            banner.runtimeAnimatorController = BannerController();
            Kit.Add<UIHeader>(header, "_lines", new[] { HudLabel("Banner Line 1", header.transform), HudLabel("Banner Line 2", header.transform), HudLabel("Banner Line 3", header.transform) }, "_animator", banner);

            GameSceneManager(Kit.Go("Scene Manager"), environment, extents,
                "_rearMarker", rear, "_frontMarker", front, "_leftMarker", Kit.Point("Left Scene Marker", env, -9.6f, 0f).transform, "_perspectiveMap", HivePerspectiveMap(),
                "_heroColorControlCounter", SceneFlowData.HiveLights,
                "_heroTint", new[] { Color.white, new Color(0.7f, 0.8f, 1f), new Color(0.4f, 0.4f, 0.6f) },
                "ambientSounds", new[] { SceneFlowData.HiveHum },
                "_heroSpawnPoints", new[]
                {
                    new HeroSpawnPoint { PreviousScene = FirstScene, Location = fromJoey, Facing = Facing.Left, Outcome = new OutcomeSequence { Sequence = SceneFlowData.SpawnFromJoey } },
                    new HeroSpawnPoint { PreviousScene = "", Location = fromLoader, Facing = Facing.Right, UseForLoader = true }
                },
                "_arrivalOutcome", new OutcomeSequence { Sequence = SceneFlowData.HiveArrival },
                "orthoSize", 4.5f,
                "setOrthoSize", true,
                "_hudIndex", 1,
                "debugHero", "");
        }

        // The hive's perspective map, two pixels a unit from the left marker and the front marker up: red runs from the rear scale (0) to the front scale (1),
        // nearer the front and towards the hatch on the right, where the floor drops.
        static Texture2D HivePerspectiveMap()
        {
            Texture2D map = new Texture2D(40, 16) { name = "Hive Perspective Map" };
            for (int x = 0; x < map.width; x++)
            {
                for (int y = 0; y < map.height; y++)
                {
                    map.SetPixel(x, y, new Color(Mathf.Clamp01(1f - y / 14f) * (x + 1) / map.width, 0f, 0f));
                }
            }
            return map;
        }

        // The debug loader a debug new game lands in: a button per game scene, as its loader script offers them.
        static void BuildSceneLoadModule()
        {
            GameObject canvas = Kit.Ui("Scene Load Module Canvas", null);
            canvas.AddComponent<Canvas>();
            Kit.Text("Scene Load Module Title", canvas.transform, "Scene Load Module");
            foreach (string scene in new[] { FirstScene, XefrosStart })
            {
                Kit.Button("Load " + scene, canvas.transform, "Load " + scene, () => GameManager.instance.ChangeScene(scene));
            }
        }

        // The horn's animator: "Announce" enters a state whose SetHeaderOnState queues the announcement and waits for the header's "Next".
        static RuntimeAnimatorController HornController()
        {
            RuntimeAnimatorController controller = new RuntimeAnimatorController { name = "Announcer Horn" };
            controller.AddParameter("Announce", AnimatorControllerParameterType.Trigger);
            controller.AddParameter("Next", AnimatorControllerParameterType.Trigger);
            controller.AddState("Quiet", 1f, true);
            AnimatorState announcing = controller.AddState("Announcing", 1f, true);
            announcing.behaviours.Add(Kit.Asset<SetHeaderOnState>("Announce Header", "headerMessages", SceneFlowData.Announcement, "goToNextStateWhenFinished", true));
            announcing.AddTransition(controller.AddState("Announced", 1f, true), new AnimatorCondition(AnimatorConditionMode.If, "Next"));
            controller.AddAnyStateTransition(announcing, new AnimatorCondition(AnimatorConditionMode.If, "Announce"));
            return controller;
        }

        // The banner's animator: "Enter" shows it, the animation type's trigger plays the exit, then it hides.
        static RuntimeAnimatorController BannerController()
        {
            RuntimeAnimatorController controller = new RuntimeAnimatorController { name = "Header Banner" };
            controller.AddParameter("Enter", AnimatorControllerParameterType.Trigger);
            AnimatorState hidden = controller.AddState("Hidden", 1f, true);
            controller.AddAnyStateTransition(controller.AddState("Shown", 1f, true), new AnimatorCondition(AnimatorConditionMode.If, "Enter"));
            foreach (HeaderAnimType type in System.Enum.GetValues(typeof(HeaderAnimType)))
            {
                controller.AddParameter(type.ToString(), AnimatorControllerParameterType.Trigger);
                AnimatorState exit = controller.AddState(type.ToString(), 0.5f);
                exit.AddTransition(hidden, true, 1f);
                controller.AddAnyStateTransition(exit, new AnimatorCondition(AnimatorConditionMode.If, type.ToString()));
            }
            return controller;
        }
    }

    // The debug build's keys: F11 opens and closes the debug search menu (HudState.Debug) while exploring, F10 shows or hides the debug camera menu.
    public class DebugMenuKeys : MonoBehaviour
    {
        private void Update()
        {
            Hud hud = GetComponent<Hud>();
            if (Input.GetKeyDown(KeyCode.F11) && (hud.State == HudState.Explore || hud.State == HudState.Debug))
            {
                hud.ChangeState(hud.State == HudState.Debug ? HudState.Explore : HudState.Debug);
            }
            if (Input.GetKeyDown(KeyCode.F10))
            {
                hud.DebugCameraMenu.gameObject.SetActive(!hud.DebugCameraMenu.gameObject.activeSelf);
            }
        }
    }

    // The flow readout: active and last scene, a scene change or fade under way, the Hud's state, theme and time scale, the arrival (hero, tint, other parties), music and loops.
    public class SceneFlowReadout : MonoBehaviour
    {
        private void LateUpdate()
        {
            GetComponent<TMP_Text>().text = Describe();
        }

        private static string Describe()
        {
            SceneWrangler wrangler = SceneWrangler.instance;
            GameManager game = GameManager.instance;
            if (wrangler == null || game == null)
            {
                return "";
            }
            Hud hud = game.Hud;
            StringBuilder s = new StringBuilder("flow: ").Append(wrangler.ActiveScene);
            s.Append(string.IsNullOrEmpty(wrangler.LastScene) ? "" : " (from " + wrangler.LastScene + ")").Append(wrangler.IsSceneChangeInProgress() ? ", changing scene" : "");
            s.Append(wrangler.GetCurrentFadeAlpha() > 0f ? string.Format(CultureInfo.InvariantCulture, ", fade {0:0.00}", wrangler.GetCurrentFadeAlpha()) : "");
            s.Append(" | hud ").Append(hud.gameObject.activeSelf ? hud.State.ToString() : "off").Append(", theme ").Append(hud.CurrentSpriteSetting);
            s.Append(hud.IsHidden ? ", fixtures hidden" : "").Append(hud.IsPauseMenuActive() ? ", pause menu" : "").Append(", time scale ").Append(Time.timeScale.ToString("0.##", CultureInfo.InvariantCulture));
            AdventureCore.SceneManager scene = AdventureCore.SceneManager.instance;
            if (scene != null && scene.CurrentHero != null)
            {
                Color tint = scene.CurrentHero.SpriteTransform.GetComponent<SpriteRenderer>().color;
                s.AppendFormat(CultureInfo.InvariantCulture, "\narrival: {0} tint ({1:0.##}, {2:0.##}, {3:0.##}), others {4}", scene.CurrentHero.name, tint.r, tint.g, tint.b,
                    scene.OtherParties.Count == 0 ? "none" : string.Join(", ", scene.OtherParties.Select(p => p.Leader.name)));
            }
            AudioClip music = Kit.Get<AudioClip>(game.MusicManager, "_currentClip");
            s.Append("\naudio: music ").Append(music != null ? music.name : "none")
                .Append(" | loops ").Append(string.Join(", ", game.AudioSourceManager.GetComponentsInChildren<AudioSource>().Where(a => a.isPlaying && a.loop).Select(a => a.clip.name)));
            return s.ToString();
        }
    }
}
