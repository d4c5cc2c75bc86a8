// Trial jobs (J1-J4): the "007 Trial Minigame" scene (TrialManager, trial zooms per speaker), its door in the first scene, and the Hud's court record template.
using System.Collections.Generic;
using AdventureCore;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace AdventureHost
{
    public static partial class Scenes
    {
        /// <summary>
        /// This scene name is both the courthouse door's Change Scene target and the name this
        /// scene is built under.
        /// </summary>
        public const string TrialScene = "007 Trial Minigame";

        static void BuildTrialDoor(Transform environment)
        {
            // Using the door point at (-9, 1) runs a single outcome node whose only action changes
            // the scene to TrialScene.
            Kit.Hotspot(Kit.Point("Courthouse Door", environment, -9f, 1f), true, Kit.Verb("Use", Kit.OutcomeCanvas("Courthouse Door", false, Kit.OutcomeNode("Courthouse Door", 0f, null,
                Kit.Asset<OutcomeActionChangeScene>("Change Scene", "GoToScene", TrialScene)))));
        }

        static void BuildTrialScene()
        {
            GameObject managerGo = Kit.Go("Scene Manager");
            // The wrong-evidence counter and the hint data are both taken from TrialData.
            Kit.Add<TrialManager>(managerGo, "IncorrectEvidencePresentCounter", TrialData.IncorrectEvidence, "HintData", TrialData.Hint);
            GameObject environment = Kit.Go("Trial Courtroom");
            // The hero only spawns here when arriving from FirstScene, facing right, as set in the
            // spawn point passed below.
            GameObject spawn = Kit.Point("Defense Bench Spot", environment.transform, -6f, -2f);
            GameObject extents = Kit.Go("Trial Extents", environment.transform);
            // The extents run from (-9.6, -5.4) to (9.6, 5.4), a 19.2 by 10.8 area, which is a
            // 16:9 ratio.
            CameraExtents courtExtents = Kit.Add<CameraExtents>(extents, "LowerLeftExtent", Kit.Point("Trial Lower Left", extents.transform, -9.6f, -5.4f),
                "UpperRightExtent", Kit.Point("Trial Upper Right", extents.transform, 9.6f, 5.4f));
            GameObject gallery = Kit.Go("Gallery Benches", environment.transform);
            // Only the witness stand passes the gallery benches as its ObjectToHide, while the
            // other stands pass null.
            TrialStand("Witness Stand", environment.transform, TrialZoom.TrialZoomTargets.Witness, 0f, 0f, ConversationSpeaker.SpeakerIdTypes.CHARUN, ConversationSpeaker.BloodTypeTextColor.BRONZE, gallery);
            TrialStand("Prosecution Bench", environment.transform, TrialZoom.TrialZoomTargets.Prosecution, 6f, 0f, ConversationSpeaker.SpeakerIdTypes.ZEBEDE, ConversationSpeaker.BloodTypeTextColor.GOLD, null);
            TrialStand("Defense Bench", environment.transform, TrialZoom.TrialZoomTargets.Defense, -6f, 0f, ConversationSpeaker.SpeakerIdTypes.JOEY, ConversationSpeaker.BloodTypeTextColor.JOEY, null);
            TrialStand("Judge's Bench", environment.transform, TrialZoom.TrialZoomTargets.Judge, 0f, 3f, ConversationSpeaker.SpeakerIdTypes.DIEMEN, ConversationSpeaker.BloodTypeTextColor.GREY, null);
            TrialStand("Gallery", environment.transform, TrialZoom.TrialZoomTargets.Gallery, -3f, 3f, ConversationSpeaker.SpeakerIdTypes.TYZIAS, ConversationSpeaker.BloodTypeTextColor.TEAL, null);

            GameSceneManager(managerGo, environment, courtExtents,
                "_heroSpawnPoints", new[] { new HeroSpawnPoint { PreviousScene = FirstScene, Location = spawn.transform, Facing = Facing.Right } },
                "_arrivalOutcome", TrialData.Arrival);
        }

        // A speaker's place in the courtroom with the trial zoom that frames it.
        static void TrialStand(string name, Transform parent, TrialZoom.TrialZoomTargets target, float x, float y, ConversationSpeaker.SpeakerIdTypes speaker, ConversationSpeaker.BloodTypeTextColor color, GameObject hide)
        {
            // Each stand pairs one speaker with one zoom. The zoom's top and bottom points are set
            // 1.5 above and below the stand's y, so the Judge's Bench at y 3 gets 4.5 and 1.5. The
            // spotlight child is built with the false flag.
            GameObject go = Kit.Point(name, parent, x, y);
            Kit.Add<ConversationSpeaker>(go, "SpeakerId", speaker, "SpeakerColor", color);
            Kit.Add<TrialZoom>(go, "Target", target, "ObjectToHide", hide, "ObjectToShow", Kit.Go(name + " Spotlight", go.transform, false),
                "TopExtent", Kit.Point(name + " Top", go.transform, x, y + 1.5f).transform, "BottomExtent", Kit.Point(name + " Bottom", go.transform, x, y - 1.5f).transform,
                "AssignedSpeakers", new List<ConversationSpeaker.SpeakerIdTypes> { speaker });
        }

        // The court record prefab (TrialWindow) the Hud instantiates under its CourtRecordParent: tabs, evidence and suspect pages, timeline, selected item panel.
        public static TrialWindow BuildCourtRecordTemplate()
        {
            // Everything up to EndAssets is built as a template with no parent rather than into
            // the current scene.
            Engine.BeginAssets();
            GameObject go = Kit.Ui("Court Record", null);
            go.AddComponent<Image>();
            TrialWindow window = go.AddComponent<TrialWindow>();
            // The click catcher has no label and calls the same close handler as the Close button
            // below.
            window.CloseButtonClickCatcher = Kit.Button("Record Click Catcher", go.transform, null, window.OnCloseButtonClick);
            Kit.Text("Court Record Title", go.transform, "Court Record");
            window.EvidenceViewButton = Kit.Button("Evidence Tab", go.transform, "Evidence", window.ShowEvidenceWindow);
            // Each tab's highlight image is a child of its tab button.
            window.EvidenceViewHighlight = Kit.Image("Evidence Tab Highlight", window.EvidenceViewButton.transform);
            window.SuspectsViewButton = Kit.Button("Suspects Tab", go.transform, "Suspects", window.ShowSuspectsWindow);
            window.SuspectsViewHighlight = Kit.Image("Suspects Tab Highlight", window.SuspectsViewButton.transform);
            window.TimelineViewButton = Kit.Button("Timeline Tab", go.transform, "Timeline", window.ShowTimelineWindow);
            window.TimelineViewHighlight = Kit.Image("Timeline Tab Highlight", window.TimelineViewButton.transform);
            // The evidence and suspect pages are item grids typed by TrialItemType, while the
            // timeline page below is only three fixed text lines.
            window.EvidenceView = RecordPage("Evidence", go.transform, TrialItemData.TrialItemType.Evidence);
            window.SuspectsView = RecordPage("Suspects", go.transform, TrialItemData.TrialItemType.Suspect);
            window.TimelineView = Kit.Ui("Timeline Page", go.transform);
            Kit.Text("Timeline Dusk", window.TimelineView.transform, "Dusk: Charun lights her lamp.");
            Kit.Text("Timeline Midnight", window.TimelineView.transform, "Midnight: a light moves in the east garden.");
            Kit.Text("Timeline Dawn", window.TimelineView.transform, "Dawn: the hive is found open.");
            // The selected-item panel is built with the false flag. It holds separate frames and
            // icons for evidence and suspects, so the window can show whichever matches the item.
            window.SelectItemView = Kit.Ui("Selected Item", go.transform, false);
            Transform select = window.SelectItemView.transform;
            window.SelectObjectEvidenceBG = Kit.Image("Selected Evidence Frame", select).gameObject;
            window.SelectObjectSuspectBG = Kit.Image("Selected Suspect Frame", select).gameObject;
            window.SelectItemViewEvidenceImage = Kit.Image("Selected Evidence Icon", select);
            window.SelectItemViewSuspectImage = Kit.Image("Selected Suspect Icon", select);
            window.SelectItemTitle = Kit.Text("Selected Item Title", select);
            window.SelectItemText = Kit.Text("Selected Item Description", select);
            window.SelectItemLeftArrow = Kit.Button("Previous Item", select, "<<", window.OnSelectItemLeftArrowClick);
            window.SelectItemRightArrow = Kit.Button("Next Item", select, ">>", window.OnSelectItemRightArrowClick);
            window.PresentButton = Kit.Button("Present Evidence", go.transform, "Present", window.OnPresentButtonClick);
            window.CloseButton = Kit.Button("Close Record", go.transform, "Close", window.OnCloseButtonClick);
            window.HintButton = Kit.Button("Record Hint", go.transform, "Ask Tyzias", window.OnHintButtonClick);
            window.MultiSelectPrompt = Kit.Text("Multi Select Prompt", go.transform);
            // The item templates are also created with no parent inside the asset bracket. The
            // window keeps one for evidence and one for suspects.
            window.EvidenceItemTemplate = RecordItemTemplate("Evidence Item");
            window.SuspectItemTemplate = RecordItemTemplate("Suspect Item");
            Engine.EndAssets();
            return window;
        }

        static TrialWindowView RecordPage(string name, Transform parent, TrialItemData.TrialItemType type)
        {
            GameObject page = Kit.Ui(name + " Page", parent);
            TrialWindowView view = page.AddComponent<TrialWindowView>();
            view.ViewType = type;
            // Each grid page holds up to three items, and the arrow buttons page through the rest.
            view.MaxPerGrid = 3;
            view.ViewGrid = Kit.Ui(name + " Grid", page.transform);
            view.LeftArrowButton = Kit.Button(name + " Page Left", page.transform, "<", view.LeftArrowOnClick).gameObject;
            view.RightArrowButton = Kit.Button(name + " Page Right", page.transform, ">", view.RightArrowOnClick).gameObject;
            return view;
        }

        static TrialItemView RecordItemTemplate(string name)
        {
            GameObject go = Kit.Ui(name, null);
            go.AddComponent<Image>();
            TrialItemView view = go.AddComponent<TrialItemView>();
            view.Icon = Kit.Image(name + " Icon", go.transform);
            // The hint marker is built with the false flag, and the caption adds " + Tyzias hint"
            // only while that marker is active.
            view.TyziasHint = Kit.Image("Tyzias Hint", go.transform, false).gameObject;
            Caption(view.Icon, view.TyziasHint, " + Tyzias hint");
            // The Button is added to the same root as the Image and the TrialItemView, and a click
            // goes to the view's OnClick.
            view.ItemButton = go.AddComponent<Button>();
            view.ItemButton.onClick.AddListener(view.OnClick);
            return view;
        }

        // Shows an image's sprite name as text (and a marker child when it is on), so `screen` shows which icon or dot an image displays.
        public static void Caption(Image image, GameObject marker = null, string markerText = "")
        {
            // The caption text is created as a child of the image, named after it with " Caption"
            // appended.
            Kit.Add<SpriteCaption>(image.gameObject, "Source", image, "Label", Kit.Text(image.name + " Caption", image.transform), "Marker", marker, "MarkerText", markerText);
        }
    }

    /// <summary>
    /// Mirrors an image's current sprite name into a text label every frame.
    /// </summary>
    public class SpriteCaption : MonoBehaviour
    {
        public Image Source;
        public TMP_Text Label;
        public GameObject Marker;
        public string MarkerText;

        /// <summary>
        /// Runs after each frame's updates, so sprite changes made during Update show up in the
        /// same frame. For example, a sprite named "Knife" with an active marker gives "Knife +
        /// Tyzias hint". The marker test uses activeSelf, so a marker whose parent is inactive
        /// still counts as on.
        /// </summary>
        private void LateUpdate()
        {
            Label.text = (Source.sprite != null ? Source.sprite.name : "") + (Marker != null && Marker.activeSelf ? MarkerText : "");
        }
    }
}
