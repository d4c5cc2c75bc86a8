// Jobs F1-F5 played in the host's "301 Joey Parlor": Polypa's conversation, footnotes, the notice board and guest book messages, Chittr, and the conversation listeners.
using System.Linq;
using AdventureHost;
using TMPro;
using UnityEngine;
using Xunit;

namespace AdventureCore.Tests
{
    /// <summary>
    /// Each test drives the running host through clicks, keys and waits on game time, reads the
    /// resulting UI and counters, and ends by checking that the engine logged no exceptions.
    /// </summary>
    public class ConversationTests : HostTest
    {
        private static Hud Hud
        {
            get { return GameManager.instance.Hud; }
        }

        private static ConversationUi Window
        {
            // This is null whenever no conversation window is open, and tests wait for that to
            // confirm a conversation has ended.
            get { return Hud.GetActiveConversationUI(); }
        }

        private static ChittrConversationManager Chittr
        {
            get { return Hud.ChittrHandle.ChittrConvoManager; }
        }

        private static Animator PolypaTalk
        {
            get { return GameObject.Find("Polypa Sprite").GetComponent<Animator>(); }
        }

        private static Animator JoeyTalk
        {
            get { return SceneManager.instance.CurrentHero.SpriteTransform.GetComponent<Animator>(); }
        }

        // New game, then through the first scene's parlor door.
        private static void EnterParlor()
        {
            NewGame();
            Host.Click("Parlor Door");
            Host.Wait(3f);
        }

        private static string State(Animator animator)
        {
            // Lists the state names on the controller's first layer and returns the first one that
            // the current layer 0 state matches; First throws when none matches, so an unknown
            // state fails the test.
            return animator.runtimeAnimatorController.layers[0].states.Select(s => s.name).First(n => animator.GetCurrentAnimatorStateInfo(0).IsName(n));
        }

        private static bool StepUntil(System.Func<bool> condition, float seconds = 20f)
        {
            // Steps one frame at a time until the condition holds or the game time runs out, then
            // checks once more so that a condition met on the last frame still counts.
            for (float end = Time.time + seconds; Time.time < end; Engine.Step())
            {
                if (condition())
                {
                    return true;
                }
            }
            return condition();
        }

        // The line box that shows this text typed out in full (null while none does).
        private static ConversationUiLine Showing(string text)
        {
            // Both line boxes are checked; a box that is still typing is passed over, and the text
            // must match exactly, markup included.
            return new[] { Window.NPCUILine, Window.PlayerUILine }.FirstOrDefault(l => l.isActiveAndEnabled && !l.IsTextDisplayAnimActive() && l.Content.text == text);
        }

        // Waits until a line box shows the text in full.
        private static ConversationUiLine Shown(string text)
        {
            // Window is checked first because Showing reads its line boxes; on failure the message
            // names the missing text.
            Assert.True(StepUntil(() => Window != null && Showing(text) != null), "never shown: " + text);
            return Showing(text);
        }

        // Enter, once the line may be advanced.
        private static void Next()
        {
            Host.Wait(0.3f);
            Host.Key(KeyCode.Return);
        }

        private static void Say(string text)
        {
            Shown(text);
            Next();
        }

        // The typed part of a line while it is being typed (the rest is transparent).
        private static string Typed(ConversationUiLine line)
        {
            // While typing, the untyped rest follows an "<alpha=#00>" tag, so the part before it
            // is what shows; a line with no tag comes back whole.
            return line.Content.text.Split(new[] { "<alpha=#00>" }, System.StringSplitOptions.None)[0];
        }

        // Game time per character while the line box types its text out.
        private static float TypingTimePerCharacter(System.Func<ConversationUiLine> line, int characters)
        {
            // Timing starts only once typing runs and at least one character shows, so the span
            // covers the remaining characters, hence the division by characters - 1: a
            // 14-character line typed in 1.3 seconds gives 0.1 seconds a character.
            Assert.True(StepUntil(() => Window != null && line().IsTextDisplayAnimActive() && Typed(line()).Length > 0));
            float start = Time.time;
            Assert.True(StepUntil(() => !line().IsTextDisplayAnimActive()));
            return (Time.time - start) / (characters - 1);
        }

        // Picks an option once options may be chosen.
        private static void Choose(int option)
        {
            // Options are clicked by object name, "Option 1" being the first listed; the 0.1
            // second wait runs a few frames before the caller checks.
            Host.Wait(0.3f);
            Host.Click("Option " + option);
            Host.Wait(0.1f);
        }

        private static string[] Options()
        {
            return Window.OptionsParent.GetComponentsInChildren<ConversationUiOption>().Select(o => o.Cue.text).ToArray();
        }

        // Talks to Polypa up to her option block, the skipped line left out.
        private static void TalkUpToTheOptions()
        {
            Host.Click("Polypa");
            Say("Oh! A visitor.");
            Say("Hi! Who are you?");
            // This line's text comes from the conversation data rather than being written out, and
            // it must match the box exactly.
            Say(ConversationData.PolypaChat.Lines[2].LineText);
            Say("Tick, tock, and when the big hand finally reaches twelve, the hour strikes!");
            Assert.True(StepUntil(() => Options().Length == 3));
        }

        private static int Playing(AudioClip clip)
        {
            // Counts the sources that are playing the clip right now, so an expected 1 means the
            // sound started once.
            return Object.FindObjectsOfType<AudioSource>().Count(s => s.isPlaying && s.clip == clip);
        }

        private static bool Flashing(Animator vfx)
        {
            return vfx.GetCurrentAnimatorStateInfo(0).IsName("Play");
        }

        private static string[] Posts()
        {
            return Chittr.ChittrConversationParent.GetComponentsInChildren<ChittrPostAttributes>(true).Select(p => p.NpcName.text + ": " + p.tmpText.text).ToArray();
        }

        [Fact]
        public void F1_TalkingToPolypaRunsHerLinesAndOptionsToTheFinalOutcome()
        {
            EnterParlor();
            Host.Click("Polypa");

            // Clicking Polypa opens the conversation at once and sets PolypaChatPlayed to 1.
            Assert.Equal(HudState.Conversation, Hud.State);
            Assert.Equal(1, ConversationData.PolypaChatPlayed.GetValue());
            // "Oh! A visitor." has 14 characters; its time per character is kept for comparison
            // with Joey's normal-speed line.
            float slow = TypingTimePerCharacter(() => Window.NPCUILine, 14);
            ConversationUiLine first = Shown("Oh! A visitor.");
            // During the conversation the camera size is 3 to two decimal places; near the end the
            // test waits for it to pass 5.3 again.
            Assert.Equal(3f, Camera.main.orthographicSize, 2);
            // The nameplate shows "?????" here and "POLYPA" from the third line on, although
            // PolypaNameLearned is still 0 when that line starts.
            Assert.Equal("?????", Window.Nameplate.Content.text);
            Assert.Equal((Color)ConversationSpeaker.GetBloodColor(ConversationSpeaker.BloodTypeTextColor.JADE), first.Content.color);
            // While Polypa speaks her animator is in "Talk One Loop"; on Joey's line his animator
            // is in "Talk" and hers is back in "Idle".
            Assert.Equal("Talk One Loop", State(PolypaTalk));
            Next();
            float normal = TypingTimePerCharacter(() => Window.PlayerUILine, 16);
            // The slow line must take more than 1.3 times as long per character as the normal one.
            Assert.True(slow > normal * 1.3f, slow + " s a character for the slow line, " + normal + " for the normal one");
            ConversationUiLine joey = Shown("Hi! Who are you?");
            Assert.Same(Window.PlayerUILine, joey);
            Assert.Equal("JOEY", Window.Nameplate.Content.text);
            Assert.Equal((Color)ConversationSpeaker.GetBloodColor(ConversationSpeaker.BloodTypeTextColor.JOEY), joey.Content.color);
            Assert.Equal("Talk", State(JoeyTalk));
            Assert.Equal("Idle", State(PolypaTalk));
            Next();
            // Once Joey's line is passed, the NPC box stays hidden for 0.8 seconds before Polypa's
            // next line appears.
            Host.Wait(0.8f);
            Assert.False(Window.NPCUILine.isActiveAndEnabled);
            Assert.Equal(0, ConversationData.PolypaNameLearned.GetValue());
            Shown(ConversationData.PolypaChat.Lines[2].LineText);
            Assert.Equal("POLYPA", Window.Nameplate.Content.text);
            Next();
            // With NoticeSigned at 0 the conditional line is skipped, and the tick-tock line
            // follows straight on.
            Say("Tick, tock, and when the big hand finally reaches twelve, the hour strikes!");
            Assert.True(StepUntil(() => Options().Length == 3));
            Assert.Equal(new[] { "What do the clocks do?", "Can I wind one?", "I have to go." }, Options());

            Choose(2);
            Assert.Equal(1, ConversationData.ClocksWound.GetValue());
            Assert.Equal((Color)ConversationSpeaker.GetBloodColor(ConversationSpeaker.BloodTypeTextColor.RUST), Shown("Careful, they bite.").Content.color);
            Next();
            Assert.True(StepUntil(() => Options().Length == 2));
            Assert.Equal(new[] { "What do the clocks do?", "I have to go." }, Options());
            Choose(1);
            // After these two lines the conversation is over: PolypaChatDone is 1, and the HUD is
            // back in Explore within two seconds.
            Say(ConversationData.PolypaChat.Lines[8].LineText);
            Say("That's all I know about clocks.");

            Assert.Equal(1, ConversationData.PolypaChatDone.GetValue());
            Assert.True(StepUntil(() => Hud.State == HudState.Explore && Window == null, 2f));
            Assert.True(StepUntil(() => Camera.main.orthographicSize > 5.3f, 3f));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void F1_FlashTagsFireWhenTheTypingReachesThemEvenWhenRepeated()
        {
            EnterParlor();
            Host.Click("Polypa");
            Say("Oh! A visitor.");
            Say("Hi! Who are you?");
            Say(ConversationData.PolypaChat.Lines[2].LineText);
            ConversationUiLine line = Window.NPCUILine;
            Animator minor = Hud.ScreenVFX.MinorFlashVFX;
            Animator major = Hud.ScreenVFX.WhiteFlashVFX;

            // The minor flash starts just as "Tick, " is fully typed, and typing goes on without
            // the major flash.
            Assert.True(StepUntil(() => Flashing(minor)));
            Assert.Equal("Tick, ", Typed(line));
            Assert.True(StepUntil(() => Typed(line) != "Tick, "));
            Assert.Equal("Tick, t", Typed(line));
            Assert.False(Flashing(major));
            // The same minor tag fires again after the first flash ends, once "Tick, tock, and
            // when the big hand " is typed, and the major flash comes after "twelve, ".
            Assert.True(StepUntil(() => !Flashing(minor)));
            Assert.True(StepUntil(() => Flashing(minor)));
            Assert.Equal("Tick, tock, and when the big hand ", Typed(line));
            Assert.True(StepUntil(() => Flashing(major)));
            Assert.Equal("Tick, tock, and when the big hand finally reaches twelve, ", Typed(line));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void F1_AClickWhileTypingCompletesTheLineAndFiresTheFlashNotReachedYet()
        {
            EnterParlor();
            Host.Click("Polypa");
            Say("Oh! A visitor.");
            Say("Hi! Who are you?");
            Say(ConversationData.PolypaChat.Lines[2].LineText);
            // The click comes while the line is still typing, after the first minor flash and
            // before the major one.
            Assert.True(StepUntil(() => Flashing(Hud.ScreenVFX.MinorFlashVFX)));
            Host.Wait(0.1f);
            Assert.True(Window.NPCUILine.IsTextDisplayAnimActive());

            Host.Click("Advance Line");
            Host.Wait(0.05f);

            // The click completes the line instead of advancing it: the full text shows with no
            // transparent tail, the major flash that was not yet reached fires, and the options
            // wait for another advance.
            Assert.False(Window.NPCUILine.IsTextDisplayAnimActive());
            Assert.Equal("Tick, tock, and when the big hand finally reaches twelve, the hour strikes!", Window.NPCUILine.Content.text);
            Assert.True(Flashing(Hud.ScreenVFX.WhiteFlashVFX));
            Assert.Empty(Options());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void F1_ALineWhoseConditionHoldsIsShownAndAnEndingOptionEndsAtOnce()
        {
            EnterParlor();
            // With NoticeSigned set beforehand, the conditional line shows between the third line
            // and the tick-tock line.
            ConversationData.NoticeSigned.Set(1);
            Host.Click("Polypa");
            Say("Oh! A visitor.");
            Say("Hi! Who are you?");
            Say(ConversationData.PolypaChat.Lines[2].LineText);
            Say("You signed up for winding duty! Splendid.");
            Say("Tick, tock, and when the big hand finally reaches twelve, the hour strikes!");
            Assert.True(StepUntil(() => Options().Length == 3));

            Choose(3);

            Assert.Equal(1, ConversationData.PolypaChatDone.GetValue());
            Assert.True(StepUntil(() => Hud.State == HudState.Explore && Window == null, 2f));
            Assert.Equal(0, ConversationData.ClocksWound.GetValue());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void F1_AnOptionBlockThatEndsTheListEndsOnceAllAreChosenAndAColourBeforeABreakClosesOnce()
        {
            EnterParlor();
            Conversation clocks = ConversationData.Import("Which Clock", "PG: Wind which clock?\nPG: The <color=#FF0000>big</color><br>one, then.\nPG: The small one, then.\n"
                + "Choice 1: The big one.\nChoice 2: The small one.", null);
            // The question leads to the block at 3, each choice leads to its reply, and each reply
            // loops back to the block, with 5, one past the last line, as its next line.
            clocks.Lines[0].NextLineIndex = 3;
            clocks.Lines[3].NextLineIndex = 1;
            clocks.Lines[4].NextLineIndex = 2;
            foreach (ConversationLine reply in clocks.Lines.GetRange(1, 2))
            {
                reply.LoopLineIndex = 3;
                reply.NextLineIndex = 5;
            }
            Hud.ShowConversation(clocks);
            Say("Wind which clock?");
            Assert.True(StepUntil(() => Options().Length == 2));

            Choose(1);
            bool closedTwice = false;
            // The |= remembers any frame on which the NPC text held a doubled closing colour tag
            // while the big reply typed out, so that single frame fails the check below.
            Assert.True(StepUntil(() => (closedTwice |= Window.NPCUILine.Content.text.Contains("</color></color>")) || Showing(clocks.Lines[1].LineText) != null));
            Assert.False(closedTwice);
            Next();
            // Only the small choice is left, now as "Option 1"; after its reply the block is used
            // up and the conversation ends.
            Assert.True(StepUntil(() => Options().Length == 1));
            Choose(1);
            Say("The small one, then.");

            Assert.True(StepUntil(() => Hud.State == HudState.Explore && Window == null, 2f));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void F2_AFootnoteLinkOpensItsTextANestedLinkTheNextLevelAndClicksCloseThem()
        {
            EnterParlor();
            Host.Click("Polypa");
            Say("Oh! A visitor.");
            Say("Hi! Who are you?");
            Assert.True(StepUntil(() => Showing(ConversationData.PolypaChat.Lines[2].LineText) != null));
            Host.Wait(0.3f);
            TMP_Text footnote = Window.FootnoteUI.Content;

            // The first link in the line opens the footnote; a link in the footnote replaces it
            // with the nested note, and a click on the nested note brings the first note back.
            Assert.True(Host.ClickLink("NPC Line Text", 0));
            Assert.True(footnote.isActiveAndEnabled);
            Assert.StartsWith("Seven clocks, all of them a little fast", footnote.text);
            Assert.True(Host.ClickLink("Footnote Text", 0));
            Assert.Equal("Nobody has wound them in years.", footnote.text);
            Assert.True(Host.ClickLink("Footnote Text", 3));
            Assert.StartsWith("Seven clocks", footnote.text);
            // The first Advance Line click only closes the footnote and leaves the same line
            // shown; the second moves on to the tick-tock line.
            Host.Click("Advance Line");
            Assert.False(footnote.isActiveAndEnabled);
            Assert.NotNull(Showing(ConversationData.PolypaChat.Lines[2].LineText));

            Host.Click("Advance Line");
            Assert.True(StepUntil(() => Typed(Window.NPCUILine).StartsWith("Tick")));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void F3_NoticeBoardMessagesFollowTheirLinksAndTheSequenceGoesOnAfterTheLast()
        {
            EnterParlor();
            Host.Click("Notice Board");
            Host.Wait(0.2f);
            MessageBox box = Kit.Get<MessageBox>(Hud, "_messageBox");

            Assert.Equal(HudState.Message, Hud.State);
            Assert.StartsWith("The parlor notice board.", box.Text);
            // The first link sets SmallPrintRead, plays the paper rustle once and moves to the
            // sign-up question without signing.
            Assert.True(Host.ClickLink("Message", 0));
            Assert.Equal(1, ConversationData.SmallPrintRead.GetValue());
            Assert.Equal(1, Playing(ConversationData.PaperRustle));
            Assert.StartsWith("Sign up to wind the clocks?", box.Text);
            Assert.Equal(0, ConversationData.NoticeSigned.GetValue());
            // The second link signs up and shows the small print; Space then shows the
            // confirmation and Return closes the board, with SmallPrintRead still at 1.
            Assert.True(Host.ClickLink("Message", 0));
            Host.Wait(0.1f);
            Assert.Equal("Small print: winders wind at their own risk.", box.Text);
            Assert.Equal(1, ConversationData.NoticeSigned.GetValue());
            Host.Key(KeyCode.Space);
            Assert.Equal("You sign up for winding duty.", box.Text);
            Host.Key(KeyCode.Return);

            Assert.Equal(HudState.Explore, Hud.State);
            Assert.Equal(1, ConversationData.SmallPrintRead.GetValue());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void F3_ALinkOnTheLastMessageIsHandledOnceAndKeysWaitForTheFirstFrames()
        {
            EnterParlor();
            Host.Click("Guest Book");
            Assert.Equal(HudState.Message, Hud.State);
            // Space pressed on the frame the guest book opens does nothing, so the test waits 0.1
            // seconds before acting.
            Host.Key(KeyCode.Space);
            Assert.Equal(HudState.Message, Hud.State);
            Host.Wait(0.1f);

            // A link on the last message closes it and runs its effect once, giving one signature
            // and one quill sound.
            Assert.True(Host.ClickLink("Message", 0));

            Assert.Equal(HudState.Explore, Hud.State);
            Assert.Equal(1, ConversationData.GuestBookSignatures.GetValue());
            Assert.Equal(1, Playing(ConversationData.QuillScratch));
            Assert.Empty(Engine.Exceptions);
        }

        // An outcome that queues two messages as the message it waits for is passed (generic, so the node editor does not list it).
        private class QueueTwoOnFinish<T> : OutcomeActionBase
        {
            public override string ActionName { get { return "Queue Two"; } }
            public override OutcomeActionBase Create() { return null; }
            public override void RunAction() { }

            /// <summary>
            /// The base method runs first, and then two more messages are queued while "First." is
            /// finishing; Create and RunAction do nothing here.
            /// </summary>
            public override void OnActionFinished()
            {
                base.OnActionFinished();
                Hud.QueueMessages(new[] { "Second.", "Third." }, null);
            }
        }

        [Fact]
        public void F3_MessagesQueuedAsTheLastMessageFinishesShowInTurn()
        {
            NewGame();
            // Because the outcome is attached to "First.", the pair is queued from inside its
            // finish, and each Space after a short wait shows the next message.
            Hud.QueueMessages(new[] { "First." }, ScriptableObject.CreateInstance<QueueTwoOnFinish<int>>());
            Host.Wait(0.2f);
            Host.Key(KeyCode.Space);
            Assert.Equal("Second.", MessageText);
            Host.Wait(0.2f);
            Host.Key(KeyCode.Space);
            Assert.Equal("Third.", MessageText);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void F3_CancelTakesTheCancelBranch()
        {
            EnterParlor();
            Host.Click("Notice Board");
            Host.Wait(0.2f);
            MessageBox box = Kit.Get<MessageBox>(Hud, "_messageBox");
            // Return on the opening message moves on to the question without following a link, so
            // SmallPrintRead stays 0.
            Host.Key(KeyCode.Return);
            Assert.StartsWith("Sign up to wind the clocks?", box.Text);

            // Link 1 is the cancel branch: it shows "Maybe another time." and signs nothing.
            Assert.True(Host.ClickLink("Message", 1));
            Host.Wait(0.1f);

            Assert.Equal("Maybe another time.", box.Text);
            Assert.Equal(0, ConversationData.NoticeSigned.GetValue());
            Assert.Equal(0, ConversationData.SmallPrintRead.GetValue());
            Host.Key(KeyCode.Return);
            Assert.Equal(HudState.Explore, Hud.State);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void F4_AChittrConversationPostsALinePerAdvanceWithItsSoundsThenRunsItsFinalOutcome()
        {
            EnterParlor();
            // With RantUnlock at 4, the ping posts the opening line with one receive sound and
            // leaves BroadcastUnlock at 5.
            ConversationData.RantUnlock.Set(4);
            Host.Click("Trizza Ping");
            Host.Wait(0.1f);

            Assert.True(Hud.ChittrHandle.chittrCanvas.activeSelf);
            Assert.Equal(new[] { "TRIZZA: Citizens of Alternia! Chittr is the finest network." }, Posts());
            Assert.Equal(1, Playing(ConversationData.ChirpReceive));
            Assert.Equal(5, ConversationData.BroadcastUnlock.GetValue());
            // Closing is refused while the conversation runs; Return posts Xefros's reply with the
            // send sound.
            Host.Click("Close Chittr");
            Assert.True(Hud.ChittrHandle.chittrCanvas.activeSelf);
            Host.Key(KeyCode.Return);
            Assert.Equal("XEFROS: um ok", Posts().Last());
            Assert.Equal(1, Playing(ConversationData.ChirpSend));
            // Two Next Chirp clicks bring the feed to three posts and run the final outcome,
            // leaving no active conversation; only then does Close Chittr hide the canvas.
            Host.Click("Next Chirp");
            Host.Click("Next Chirp");
            Host.Wait(0.1f);

            Assert.Equal(3, Posts().Length);
            Assert.Null(Chittr.GetActiveChittrConvo());
            Assert.Equal(1, ConversationData.ChittrChatsFinished.GetValue());
            Host.Click("Close Chittr");
            Assert.False(Hud.ChittrHandle.chittrCanvas.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void F4_TheHistoryReloadsAfterALoadWithTheNewestUnlockLast()
        {
            EnterParlor();
            Host.Click("Reminder Ping");
            // Two Returns run through the reminder and three run through the broadcast, leaving
            // ReminderUnlock at 1 and BroadcastUnlock at 2.
            Host.Key(KeyCode.Return);
            Host.Key(KeyCode.Return);
            Host.Click("Trizza Ping");
            for (int i = 0; i < 3; i++)
            {
                Host.Key(KeyCode.Return);
            }
            Host.Click("Close Chittr");
            Assert.Equal(1, ConversationData.ReminderUnlock.GetValue());
            Assert.Equal(2, ConversationData.BroadcastUnlock.GetValue());
            // ReminderUnlock is set to 0 between F2 and F9; after the load the canvas is closed
            // and the feed holds both conversations, with the broadcast, the newer unlock, last.
            Host.Key(KeyCode.F2);
            Host.Wait(0.5f);
            ConversationData.ReminderUnlock.Set(0);

            Host.Key(KeyCode.F9);
            Host.Wait(3f);

            Assert.False(Hud.ChittrHandle.chittrCanvas.activeSelf);
            Assert.Equal(new[]
            {
                "TRIZZA: Reminder: the hour strikes at twelve.", "XEFROS: noted",
                "TRIZZA: Citizens of Alternia! Chittr is the finest network.", "XEFROS: um ok", "TRIZZA: Chirp responsibly."
            }, Posts());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void F4_ContactsShowTheUnlockedConversationsAndSwitchFeedAndProfile()
        {
            EnterParlor();
            // Charun's conversation posts three lines at once with no chirp sounds, and one Return
            // after 0.6 seconds ends it.
            Host.Click("Charun Ping");
            Host.Wait(0.1f);
            Assert.Equal(3, Posts().Length);
            Assert.Equal(0, Playing(ConversationData.ChirpReceive) + Playing(ConversationData.ChirpSend));
            Host.Wait(0.6f);
            Host.Key(KeyCode.Return);
            Assert.Null(Chittr.GetActiveChittrConvo());
            Host.Click("Close Chittr");
            Host.Click("Tablet");
            Host.Wait(0.1f);

            // The Tablet shows one contick and an empty feed; clicking the contick loads Charun's
            // three posts and fills the profile.
            Assert.Equal(new[] { "Charun Contick(Clone)" }, Chittr.ChittrContickParent.Cast<Transform>().Select(t => t.name).ToArray());
            Assert.Empty(Posts());
            Host.Click("Charun Contick(Clone)");
            Host.Wait(0.1f);

            Assert.Equal(new[] { "CHARUN: who keeps winding the clocks", "XEFROS: not me", "CHARUN: SOMEBODY is" }, Posts());
            Assert.Contains("Profile Name: CHARUN", Host.Screen());
            Assert.Contains("Chirp Text: pinned: the clocks are TOO LOUD", Host.Screen());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void F4_AContickClickedWhileAConversationRunsKeepsTheHistoryItLoads()
        {
            EnterParlor();
            ConversationData.RantUnlock.Set(4);
            Host.Click("Trizza Ping");
            Host.Wait(0.1f);
            Assert.Single(Posts());

            // Clicking the contick while Trizza's conversation runs drops that conversation and
            // replaces the feed with Charun's history.
            Host.Click("Charun Contick(Clone)");
            Host.Wait(0.2f);

            Assert.Null(Chittr.GetActiveChittrConvo());
            Assert.Equal(new[] { "CHARUN: who keeps winding the clocks", "XEFROS: not me", "CHARUN: SOMEBODY is" }, Posts());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void F4_ThePostMakerBuildsAPostFromTheSpeakersNameHandleAndBloodColour()
        {
            EnterParlor();
            Host.Click("Tablet");
            Host.Wait(0.1f);

            Assert.True(Host.Click("Make Chirp"));

            // The newest post is child 0, and its name counts up with each post made, from
            // CHARUN_Post_0 to CHARUN_Post_1.
            ChittrPostAttributes post = Hud.ChittrHandle.ChittrProfileShower.ChirpParent.GetChild(0).GetComponent<ChittrPostAttributes>();
            Color32 bronze = new Color32(205, 127, 50, 255);
            Assert.Equal("CHARUN_Post_0", post.name);
            Assert.Equal(new[] { "CHARUN", "@CHUN", "ok which of you set the clocks FAST", "413", "2", "8" }, new[] { post.NpcName.text, post.handle.text, post.tmpText.text, post.heart.text, post.spade.text, post.diamond.text });
            Assert.Equal((Color)bronze, post.bloodType.color);
            Assert.Equal((Color)bronze, post.tmpText.color);
            Assert.True(post.fifImage.activeSelf);
            ChittrPostMaker maker = GameObject.Find("Chirp Maker").GetComponent<ChittrPostMaker>();
            // Switching the maker to JUDE turns both the blood-type mark and the text white.
            maker.BloodColor = ChittrPostMaker.BloodHeaderColor.JUDE;
            Host.Click("Make Chirp");
            post = Hud.ChittrHandle.ChittrProfileShower.ChirpParent.GetChild(0).GetComponent<ChittrPostAttributes>();
            Assert.Equal("CHARUN_Post_1", post.name);
            Assert.Equal(Color.white, post.bloodType.color);
            Assert.Equal(Color.white, post.tmpText.color);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void F5_ListenersChangeCountersOnStartAndEndAndARefresherRunsItsOutcome()
        {
            EnterParlor();
            TalkUpToTheOptions();
            Assert.Equal(1, ConversationData.ParlorHush.GetValue());
            Choose(3);
            Assert.True(StepUntil(() => Window == null, 3f));
            Assert.Equal(0, ConversationData.ParlorHush.GetValue());
            Assert.Equal(0, ConversationData.PolypaRefreshed.GetValue());
            // Each listener object is deactivated and activated again before Polypa is clicked a
            // second time.
            foreach (string name in new[] { "Parlor Hush Listener", "Polypa Refresher Listener" })
            {
                GameObject listener = GameObject.Find(name);
                listener.SetActive(false);
                listener.SetActive(true);
            }

            Host.Click("Polypa");

            // The second click starts PolypaRefresher instead of her chat and sets PolypaRefreshed
            // and ParlorHush to 1, and the camera is past 5.3 within one second.
            Assert.Same(ConversationData.PolypaRefresher, Hud.GetActiveConversation());
            Assert.Equal(1, ConversationData.PolypaRefreshed.GetValue());
            Assert.Equal(1, ConversationData.ParlorHush.GetValue());
            Assert.True(StepUntil(() => Camera.main.orthographicSize > 5.3f, 1f));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void F5_ALongLineExpandsTheWindowAndTheNextLineShrinksIt()
        {
            EnterParlor();
            TalkUpToTheOptions();
            RectTransform dialog = (RectTransform)Window.DialogParent.transform;
            ConversationUIAnimHelper helper = dialog.GetComponent<ConversationUIAnimHelper>();
            float height = dialog.sizeDelta.y;

            Choose(1);
            Assert.True(StepUntil(() => Window.NPCUILine.IsTextDisplayAnimActive() && Typed(Window.NPCUILine) != ""));

            // As soon as the long line starts typing, the dialog is 250 taller and HeightOffset is
            // 250; that height holds while the options return.
            Assert.Equal(height + 250f, dialog.sizeDelta.y);
            Assert.Equal(250f, helper.HeightOffset);
            Say(ConversationData.PolypaChat.Lines[8].LineText);
            Assert.True(StepUntil(() => Options().Length == 2));
            Assert.Equal(height + 250f, dialog.sizeDelta.y);
            // The next reply brings the height back to the value noted before and HeightOffset
            // back to 0 once it starts typing.
            Choose(1);
            Assert.True(StepUntil(() => Window.NPCUILine.IsTextDisplayAnimActive()));

            Assert.Equal(height, dialog.sizeDelta.y);
            Assert.Equal(0f, helper.HeightOffset);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
