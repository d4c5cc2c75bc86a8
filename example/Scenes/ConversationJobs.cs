// Conversation jobs (F1-F5): the "301 Joey Parlor" scene (Polypa, notice board, guest book, Chittr pings, listeners), its door, the heroes' speakers, the Hud's conversation window, message links and Chittr content.
using AdventureCore;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace AdventureHost
{
    public static partial class Scenes
    {
        /// <summary>
        /// Scene name used both as the scene-change target of the door and as the name this scene
        /// is built under, so renaming it here moves both ends together.
        /// </summary>
        public const string Parlor = "301 Joey Parlor";

        /// <summary>
        /// Places a usable hotspot at (8.5, 2) under the given environment; its single Use verb
        /// runs a one-node outcome canvas whose only action changes scene to Parlor.
        /// </summary>
        static void BuildParlorDoor(Transform environment)
        {
            Kit.Hotspot(Kit.Point("Parlor Door", environment, 8.5f, 2f), true, Kit.Verb("Use", Kit.OutcomeCanvas("Parlor Door", false, Kit.OutcomeNode("Parlor Door", 0f, null,
                Kit.Asset<OutcomeActionChangeScene>("Change Scene", "GoToScene", Parlor)))));
        }

        /// <summary>
        /// Builds the parlor scene graph. It creates a scene manager, an environment with a PolyNav
        /// map for Polypa's agent, one hotspot per conversation asset, two conversation listeners,
        /// and a spawn point, then hands them all to GameSceneManager.
        /// </summary>
        static void BuildParlor()
        {
            AdventureCore.SceneManager manager = Kit.Go("Scene Manager").AddComponent<AdventureCore.SceneManager>();
            GameObject environment = Kit.Go("Environment");
            Transform env = environment.transform;
            GameObject spawn = Kit.Point("Spawn From Joey Start", env, -5f, -2f);
            CameraExtents extents = SceneExtents(env);
            Kit.Go("PolyNav Map", env).AddComponent<PolyNav2D>();

            BuildPolypa(env, new Vector3(3f, -1f, 0f));
            // Each hotspot below maps one Use verb straight to one ConversationData entry, so
            // adding a conversation to the room is one more line of this form.
            Kit.Hotspot(Kit.Point("Notice Board", env, -3f, 1f), true, Kit.Verb("Use", ConversationData.ReadNotice));
            Kit.Hotspot(Kit.Point("Guest Book", env, -1f, -1f), true, Kit.Verb("Use", ConversationData.SignGuestBook));
            Kit.Hotspot(Kit.Point("Tablet", env, 0f, -2f), true, Kit.Verb("Use", ConversationData.OpenChittr));
            Kit.Hotspot(Kit.Point("Trizza Ping", env, 1f, 2f), true, Kit.Verb("Use", ConversationData.BroadcastPing));
            Kit.Hotspot(Kit.Point("Reminder Ping", env, 2f, 2f), true, Kit.Verb("Use", ConversationData.ReminderPing));
            Kit.Hotspot(Kit.Point("Charun Ping", env, 3f, 2f), true, Kit.Verb("Use", ConversationData.RantPing));
            // Applies ParlorHush Equals 1 through the start list and Equals 0 through the end
            // list, so the counter reads 1 only while a conversation is running and drops back to
            // 0 afterwards.
            Kit.Add<ConversationCounterListener>(Kit.Go("Parlor Hush Listener", env),
                "OnConvoStartCounters", new[] { new CounterChange { counter = ConversationData.ParlorHush, ChangeType = CounterChangeType.Equals, Value = 1 } },
                "OnConvoEndCounters", new[] { new CounterChange { counter = ConversationData.ParlorHush, ChangeType = CounterChangeType.Equals, Value = 0 } });
            // Filters on the POLYPA speaker id, which must match the SpeakerId given to Polypa's
            // ConversationSpeaker in BuildPolypa, and runs a counter outcome built with Increment
            // and 0 on PolypaRefreshed.
            Kit.Add<RefresherConvoListener>(Kit.Go("Polypa Refresher Listener", env), "Speaker", ConversationSpeaker.SpeakerIdTypes.POLYPA,
                "OutcomeToRun", OutcomeData.CounterOutcome(ConversationData.PolypaRefreshed, CounterChangeType.Increment, 0));

            // Heroes arriving from FirstScene appear at the point made at (-5, -2), facing right.
            GameSceneManager(manager.gameObject, environment, extents,
                "_heroSpawnPoints", new[] { new HeroSpawnPoint { PreviousScene = FirstScene, Location = spawn.transform, Facing = Facing.Right } });
        }

        /// <summary>
        /// Builds Polypa as two layers: a child sprite object that plays talk animations and a root
        /// object that carries the brain animator, nav agent, hotspot, speaker and NPC components.
        /// It returns the NPC, although BuildParlor does not keep it.
        /// </summary>
        static NPC BuildPolypa(Transform parent, Vector3 position)
        {
            GameObject go = Kit.Point("Polypa", parent, position.x, position.y);
            GameObject sprite = Kit.Go("Polypa Sprite", go.transform);
            sprite.AddComponent<SpriteRenderer>().sprite = Kit.Sprite("Polypa");
            // The talk controller is built generically, with triggers and bools shared by NPC talk
            // animation, and is only specialised for Polypa by the override controller further
            // down.
            RuntimeAnimatorController talk = new RuntimeAnimatorController { name = "NPC Talk" };
            foreach (string trigger in new[] { "TalkOne", "TalkTwo", "TalkDone" })
            {
                talk.AddParameter(trigger, AnimatorControllerParameterType.Trigger);
            }
            foreach (string flag in new[] { "Walk", "BlockTalk", "TalkOneHasIntro", "TalkTwoHasIntro" })
            {
                talk.AddParameter(flag, AnimatorControllerParameterType.Bool);
            }
            AnimatorState idle = talk.AddState("Idle", 1f, true);
            // Produces "Talk One Loop" and "Talk Two Loop". Each can be entered from any state by
            // its TalkOne or TalkTwo trigger and returns to Idle on TalkDone.
            foreach (string name in new[] { "One", "Two" })
            {
                AnimatorState loop = talk.AddState("Talk " + name + " Loop", 1f, true);
                talk.AddAnyStateTransition(loop, new AnimatorCondition(AnimatorConditionMode.If, "Talk" + name));
                loop.AddTransition(idle, new AnimatorCondition(AnimatorConditionMode.If, "TalkDone"));
            }
            // Override keys are the state names built in the loop above, so they must stay in step
            // with the "Talk " + name + " Loop" pattern.
            AnimatorOverrideController polypa = new AnimatorOverrideController(talk) { name = "Polypa Talk" };
            polypa["Talk One Loop"] = new AnimationClip { name = "Polypa Talk One Loop", isLooping = true };
            polypa["Talk Two Loop"] = new AnimationClip { name = "Polypa Talk Two Loop", isLooping = true };
            sprite.AddComponent<Animator>().runtimeAnimatorController = polypa;
            // The brain controller sits on the root object, separate from the sprite child's talk
            // controller, so movement logic and talk animation run on different animators.
            go.AddComponent<Animator>().runtimeAnimatorController = BrainController("Polypa Brain");
            go.AddComponent<PolyNavAgent>();
            Interactable interactable = Kit.Hotspot(go, true, Kit.Verb("Use", ConversationData.TalkToPolypa));
            // Puts the interaction point 1.5 units to Polypa's left; for the parlor position (3,
            // -1) it is given (1.5, -1).
            interactable.InteractionPosition = Kit.Point("Polypa Interaction Position", go.transform, position.x - 1.5f, position.y).transform;
            // The speaker's name-learned counter, colour and voice sound all come from
            // ConversationData. POLYPA here is the id the refresher listener in BuildParlor
            // matches on.
            Kit.Add<ConversationSpeaker>(go, "SpeakerId", ConversationSpeaker.SpeakerIdTypes.POLYPA, "SpeakerColor", ConversationSpeaker.BloodTypeTextColor.JADE,
                "NameLearnedCounter", ConversationData.PolypaNameLearned, "CharacterDisplaySound", ConversationData.PolypaVoice);
            // RegisterWithNPCManager is false.
            return Kit.Add<NPC>(go, "SpriteTransform", sprite.transform, "RegisterWithNPCManager", false);
        }

        /// <summary>
        /// Gives a hero a ConversationSpeaker only when its upper-cased name parses as a
        /// SpeakerIdTypes member. A hero named "Xefros" becomes XEFROS, while a name with no
        /// matching member leaves the hero without a speaker.
        /// </summary>
        static void DressHeroSpeaker(Hero hero)
        {
            if (System.Enum.TryParse(hero.name.ToUpperInvariant(), out ConversationSpeaker.SpeakerIdTypes id))
            {
                // The result of this second parse is not checked; when the name has no matching
                // colour, the out value is the enum's default (zero) value.
                System.Enum.TryParse(hero.name.ToUpperInvariant(), out ConversationSpeaker.BloodTypeTextColor colour);
                Kit.Add<ConversationSpeaker>(hero.gameObject, "SpeakerId", id, "SpeakerColor", colour, "TextColor", new Color32(255, 255, 255, 255));
            }
        }

        /// <summary>
        /// Configures the Hud's conversation side: it installs the default conversation window,
        /// adds two message-box links, then fills the Chittr manager with post templates,
        /// unlockable history, conticks and profiles, and finally adds a button that makes one
        /// fixed chirp on demand.
        /// </summary>
        static void BuildConversationHud(Hud hud)
        {
            hud.DefaultConversationUI = BuildDefaultConversationUi();
            MessageBox messageBox = Kit.Get<MessageBox>(hud, "_messageBox");
            // A link with id "smallprint" in a message shows one follow-up line with a rustle;
            // "sign" shows no follow-up text and only plays the quill sound.
            messageBox.LinkMappings.Add(new MessageBox.LinkIdMapping { LinkID = "smallprint", FollowupMessages = new[] { "Small print: winders wind at their own risk." }, FollowupSound = ConversationData.PaperRustle });
            messageBox.LinkMappings.Add(new MessageBox.LinkIdMapping { LinkID = "sign", FollowupMessages = new string[0], FollowupSound = ConversationData.QuillScratch });

            ChittrHandler chittr = hud.ChittrHandle;
            ChittrConversationManager manager = chittr.ChittrConvoManager;
            manager.MessageSendSFX = ConversationData.ChirpSend;
            manager.MessageRecieveSFX = ConversationData.ChirpReceive;
            // One post template per speaker who can post: Xefros, Trizza and Charun.
            manager.ChittrPostPrefabs.Add(ChittrPostTemplate(ConversationSpeaker.SpeakerIdTypes.XEFROS, "XEFROS", "@xefros", ConversationSpeaker.BloodTypeTextColor.VIOLET));
            manager.ChittrPostPrefabs.Add(ChittrPostTemplate(ConversationSpeaker.SpeakerIdTypes.TRIZZA, "TRIZZA", "@TRIZZA", ConversationSpeaker.BloodTypeTextColor.FUCHSIA));
            manager.ChittrPostPrefabs.Add(ChittrPostTemplate(ConversationSpeaker.SpeakerIdTypes.CHARUN, "CHARUN", "@CHUN", ConversationSpeaker.BloodTypeTextColor.BRONZE));
            // Each history entry is tied to an unlock counter. Both Trizza conversations are filed
            // under the XEFROS speaker id, and the rant under CHARUN.
            manager.ConvoHistory.Add(new ChittrConversationManager.ChittrHistoryEntry { ConvoUnlockCounter = ConversationData.BroadcastUnlock, ChittrConvo = ConversationData.TrizzaBroadcast, SpeakerId = ConversationSpeaker.SpeakerIdTypes.XEFROS });
            manager.ConvoHistory.Add(new ChittrConversationManager.ChittrHistoryEntry { ConvoUnlockCounter = ConversationData.ReminderUnlock, ChittrConvo = ConversationData.TrizzaReminder, SpeakerId = ConversationSpeaker.SpeakerIdTypes.XEFROS });
            manager.ConvoHistory.Add(new ChittrConversationManager.ChittrHistoryEntry { ConvoUnlockCounter = ConversationData.RantUnlock, ChittrConvo = ConversationData.CharunRant, SpeakerId = ConversationSpeaker.SpeakerIdTypes.CHARUN });
            // BroadcastUnlock and RantUnlock each gate a history entry above and a contick here.
            // ReminderUnlock gates only its history entry.
            manager.ConticksCounters.Add(new ChittrConversationManager.ChittrContickEntry { ConvoUnlockCounter = ConversationData.BroadcastUnlock, ChittrContick = ChittrContick("Xefros Contick", ConversationSpeaker.SpeakerIdTypes.XEFROS) });
            manager.ConticksCounters.Add(new ChittrConversationManager.ChittrContickEntry { ConvoUnlockCounter = ConversationData.RantUnlock, ChittrContick = ChittrContick("Charun Contick", ConversationSpeaker.SpeakerIdTypes.CHARUN) });
            // Profiles exist for Xefros and Charun only, matching the two conticks that can select
            // them.
            chittr.ChittrProfileShower.ProfileEntries.Add(ChittrProfile(ConversationSpeaker.SpeakerIdTypes.XEFROS, "XEFROS", "@xefros", "just a guy with a lusus"));
            chittr.ChittrProfileShower.ProfileEntries.Add(ChittrProfile(ConversationSpeaker.SpeakerIdTypes.CHARUN, "CHARUN", "@CHUN", "the clocks are TOO LOUD"));

            Transform screen = chittr.chittrCanvas.transform;
            GameObject makerGo = Kit.Ui("Chirp Maker", screen);
            // The maker is preset for one Charun chirp with fixed text and counts. It uses a blank
            // template as its prefab and parents new posts under the profile shower's ChirpParent,
            // so they appear on the profile view.
            ChittrPostMaker maker = Kit.Add<ChittrPostMaker>(makerGo,
                "NpcName", Kit.Text("Chirp Maker Name", makerGo.transform),
                "handle", Kit.Text("Chirp Maker Handle", makerGo.transform),
                "currentIcon", Kit.Image("Chirp Maker Icon", makerGo.transform),
                "bloodTab", Kit.Image("Chirp Maker Tab", makerGo.transform),
                "ChittrPostPrefab", ChittrPostTemplate(ConversationSpeaker.SpeakerIdTypes.None, "", "", ConversationSpeaker.BloodTypeTextColor.None).gameObject,
                "ChittrPostParent", chittr.ChittrProfileShower.ChirpParent.gameObject,
                "Character_ID", ConversationSpeaker.SpeakerIdTypes.CHARUN,
                "BloodColor", ChittrPostMaker.BloodHeaderColor.BRONZE,
                "makeIntoFIF", true,
                "chirpText", "ok which of you set the clocks FAST",
                "heartCount", 413,
                "diamondCount", 8,
                "spadeCount", 2);
            // Each press of the button calls ChittrPost on this single maker.
            Kit.Button("Make Chirp", screen, "Make Chirp", maker.ChittrPost);
        }

        /// <summary>
        /// Builds the conversation window inside an asset bracket. It creates a dialog panel driven
        /// by a four-state animator, a full-size advance button that holds the player line, NPC
        /// line, nameplate and footnote, and four option buttons, then wires all of them into one
        /// ConversationUi.
        /// </summary>
        public static ConversationUi BuildDefaultConversationUi()
        {
            Engine.BeginAssets();
            GameObject root = Kit.Ui("Conversation Window", null);
            GameObject dialog = Kit.Ui("Dialog", root.transform);
            ((RectTransform)dialog.transform).sizeDelta = new Vector2(1200f, 200f);
            dialog.AddComponent<Image>();
            RuntimeAnimatorController controller = new RuntimeAnimatorController { name = "Conversation Window" };
            foreach (string parameter in new[] { "IsTalking", "IsTalkingFast", "ShowChoices" })
            {
                controller.AddParameter(parameter, AnimatorControllerParameterType.Bool);
            }
            // Only "Choices Down" has a finite length (0.25); the others are looping states.
            AnimatorState hidden = controller.AddState("Hidden", 1f, true);
            AnimatorState shown = controller.AddState("Shown", 1f, true);
            AnimatorState up = controller.AddState("Choices Up", 1f, true);
            AnimatorState down = controller.AddState("Choices Down", 0.25f);
            // The event time equals the clip length, so OnChoicesDownFinished fires as the clip
            // ends.
            down.clip.events = new[] { new AnimationEvent { time = 0.25f, functionName = "OnChoicesDownFinished" } };
            // Flow: Hidden to Shown while IsTalking is set, back to Hidden when it clears, Shown
            // to Choices Up on ShowChoices, Choices Up to Choices Down when ShowChoices clears,
            // then back to Shown.
            hidden.AddTransition(shown, new AnimatorCondition(AnimatorConditionMode.If, "IsTalking"));
            shown.AddTransition(hidden, new AnimatorCondition(AnimatorConditionMode.IfNot, "IsTalking"));
            shown.AddTransition(up, new AnimatorCondition(AnimatorConditionMode.If, "ShowChoices"));
            up.AddTransition(down, new AnimatorCondition(AnimatorConditionMode.IfNot, "ShowChoices"));
            down.AddTransition(shown, true, 1f);
            Animator animator = dialog.AddComponent<Animator>();
            animator.runtimeAnimatorController = controller;
            dialog.AddComponent<ConversationUIAnimHelper>();

            Button advance = Kit.Button("Advance Line", dialog.transform, null);
            // A zero size delta makes the button fill the 1200 by 200 dialog, so a click anywhere
            // on the dialog reaches OnAdvanceLineClick.
            Stretch(advance.transform, Vector2.zero);
            GameObject footnote = Kit.Ui("Footnote", advance.transform, false);
            ConversationUi ui = root.AddComponent<ConversationUi>();
            Transform options = Kit.Ui("Options", root.transform).transform;
            // Builds exactly four option buttons, each with its own ConversationUiOption that
            // receives the button's clicks.
            for (int i = 1; i <= 4; i++)
            {
                Button button = Kit.Button("Option " + i, options, null);
                ConversationUiOption option = Kit.Add<ConversationUiOption>(button.gameObject, "Cue", Kit.Text("Option " + i + " Text", button.transform), "BackgroundImage", button.GetComponent<Image>());
                button.onClick.AddListener(option.OnChoiceClick);
            }
            Kit.Set(ui,
                "PlayerUILine", UiLine("Player Line", advance.transform),
                "NPCUILine", UiLine("NPC Line", advance.transform),
                "Nameplate", UiLine("Nameplate", advance.transform),
                "FootnoteUI", Kit.Add<ConversationUIFootnote>(footnote, "Content", Kit.Text("Footnote Text", footnote.transform), "BackgroundImage", footnote.AddComponent<Image>()),
                "OptionsParent", options.gameObject,
                "DialogParent", dialog,
                "ConversationAnimator", animator,
                "AdvanceLineButton", advance,
                "DefaultCharacterTextSound", AudioClip.Create("Text Blip", 1102, 1, 44100, false));
            advance.onClick.AddListener(ui.OnAdvanceLineClick);
            Engine.EndAssets();
            return ui;
        }

        /// <summary>
        /// Creates a full-size line panel with a background image and an inset text box, and
        /// returns the ConversationUiLine that holds both.
        /// </summary>
        static ConversationUiLine UiLine(string name, Transform parent)
        {
            GameObject go = Kit.Ui(name, parent);
            Stretch(go.transform, Vector2.zero);
            TextMeshProUGUI text = Kit.Text(name + " Text", go.transform);
            // With stretched anchors the size delta shrinks the text relative to the panel; inside
            // the 1200 by 200 dialog it comes out 800 by 100.
            Stretch(text.transform, new Vector2(-400f, -100f));
            return Kit.Add<ConversationUiLine>(go, "Content", text, "BackgroundImage", go.AddComponent<Image>());
        }

        /// <summary>
        /// Anchors the rect to its parent's full area, so sizeDelta becomes an offset from the
        /// parent's size rather than an absolute size: zero fills the parent, and negative values
        /// inset it.
        /// </summary>
        static void Stretch(Transform transform, Vector2 sizeDelta)
        {
            RectTransform rect = (RectTransform)transform;
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = new Vector2(1f, 1f);
            rect.sizeDelta = sizeDelta;
        }

        /// <summary>
        /// Builds one chirp layout inside its own asset bracket. An empty name gives a "Blank
        /// Chirp" object, and the reaction counters start at "0".
        /// </summary>
        static ChittrPostAttributes ChittrPostTemplate(ConversationSpeaker.SpeakerIdTypes speaker, string name, string handle, ConversationSpeaker.BloodTypeTextColor blood)
        {
            Engine.BeginAssets();
            GameObject go = Kit.Ui((name == "" ? "Blank" : name) + " Chirp", null);
            ChittrPostAttributes post = Kit.Add<ChittrPostAttributes>(go,
                "bloodType", Kit.Image("Blood Tab", go.transform),
                "profileIcon", Kit.Image("Profile Icon", go.transform),
                "fifImage", Kit.Image("FIF Picture", go.transform, false).gameObject,
                "tmpText", Kit.Text("Chirp Text", go.transform),
                "NpcName", Kit.Text("Chirp Name", go.transform, name),
                "handle", Kit.Text("Chirp Handle", go.transform, handle),
                "heart", Kit.Text("Hearts", go.transform, "0"),
                "spade", Kit.Text("Spades", go.transform, "0"),
                "diamond", Kit.Text("Diamonds", go.transform, "0"),
                "SpeakerId", speaker);
            // The blood tab's tint comes from the blood type through GetBloodColor, so the None
            // template used by the maker and the profiles is also tinted through that call.
            post.bloodType.color = ConversationSpeaker.GetBloodColor(blood);
            Engine.EndAssets();
            return post;
        }

        /// <summary>
        /// Makes a button labelled with the speaker enum's name. Clicking it triggers an outcome
        /// sequence whose only action sets the Chittr active profile to that speaker.
        /// </summary>
        static GameObject ChittrContick(string name, ConversationSpeaker.SpeakerIdTypes speaker)
        {
            Engine.BeginAssets();
            Button button = Kit.Button(name, null, speaker.ToString());
            EventTrigger trigger = Kit.Add<EventTrigger>(button.gameObject, "ThingToTrigger", new OutcomeSequence { Sequence = Kit.OutcomeCanvas(name, false,
                Kit.OutcomeNode(name, 0f, null, Kit.Asset<OutcomeActionChittr>("Chittr", "SetActiveProfile", speaker))) });
            button.onClick.AddListener(trigger.Trigger);
            Engine.EndAssets();
            return button.gameObject;
        }

        /// <summary>
        /// Builds a profile panel with name, handle and bio, plus one pinned chirp reading "pinned:
        /// " followed by the bio.
        /// </summary>
        static ChittrProfileShower.ChittrProfileEntry ChittrProfile(ConversationSpeaker.SpeakerIdTypes speaker, string name, string handle, string bio)
        {
            Engine.BeginAssets();
            GameObject profile = Kit.Ui(name + " Profile", null);
            Kit.Text("Profile Name", profile.transform, name);
            Kit.Text("Profile Handle", profile.transform, handle);
            Kit.Text("Profile Bio", profile.transform, bio);
            // The bracket is closed before ChittrPostTemplate opens its own, so the two Begin/End
            // pairs follow each other instead of nesting.
            Engine.EndAssets();
            ChittrPostAttributes chirp = ChittrPostTemplate(speaker, name, handle, ConversationSpeaker.BloodTypeTextColor.None);
            chirp.tmpText.text = "pinned: " + bio;
            return new ChittrProfileShower.ChittrProfileEntry { speakerId = speaker, Profile = profile, ProfileChirps = new System.Collections.Generic.List<GameObject> { chirp.gameObject } };
        }
    }
}
