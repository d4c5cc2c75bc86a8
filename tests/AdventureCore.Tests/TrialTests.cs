// Trial jobs J1-J4 played in the host's "007 Trial Minigame" scene (Charun's testimony, the court record, presenting, trial items and trial buttons).
using System.Collections.Generic;
using System.Linq;
using AdventureHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace AdventureCore.Tests
{
    /// <summary>
    /// Plays the court trial through the host's input (Return to advance, clicks on named objects)
    /// and checks the conversations, counters and court UI after each step. Most tests start a new
    /// game, sometimes set trial counters first to choose which statements or phases appear, and
    /// then walk through the courthouse door. Shared helpers read the trial's testimony statements,
    /// the HUD buttons and the court record on demand. The helpers also encode the input sequences
    /// the tests rely on: the four steps of the first testimony pass, and selecting an evidence
    /// item by its place on a page.
    /// </summary>
    public class TrialTests : HostTest
    {
        /// <summary>
        /// These accessors resolve on every read, so they follow whichever manager and HUD
        /// instances exist after a scene load. Record is null until the court record has been
        /// created, which J3 relies on.
        /// </summary>
        private static TrialManager Trial => AdventureCore.SceneManager.instance.TrialManager;
        private static TrialButtons Buttons => GameManager.instance.Hud.CourtTrialButtons;
        private static TrialWindow Record => GameManager.instance.Hud.GetCourtRecord();
        private static Conversation Talking => GameManager.instance.Hud.GetActiveConversation();
        /// <summary>
        /// Statement indexes 0 to 3 follow the testimony's order. The lamp (1) is skipped on the
        /// first pass unless LampMentioned is set, which is why only three dots show in most tests.
        /// </summary>
        private static TestimonySequence.TestimonyStatement Window => TrialData.Testimony.Statements[0];
        private static TestimonySequence.TestimonyStatement Lamp => TrialData.Testimony.Statements[1];
        private static TestimonySequence.TestimonyStatement Alibi => TrialData.Testimony.Statements[2];
        private static TestimonySequence.TestimonyStatement Sleep => TrialData.Testimony.Statements[3];

        /// <summary>
        /// Walking through the door is not asserted here. Instead, the four-second wait lets the
        /// trial scene load and the first statement start.
        /// </summary>
        private static void EnterTrial()
        {
            Host.Click("Courthouse Door");
            Host.Wait(4f);
        }

        /// <summary>
        /// Return advances the active conversation one step; the wait lets the next one become
        /// active before the caller checks it.
        /// </summary>
        private static void Next(float seconds = 2f)
        {
            Host.Key(KeyCode.Return);
            Host.Wait(seconds);
        }

        private static void Click(string name, float seconds = 2f)
        {
            // The object's name is the failure message, so a missing button shows which click
            // failed.
            Assert.True(Host.Click(name), name);
            Host.Wait(seconds);
        }

        // The first pass (window, alibi, sleep), the loop conversation, then the cross-examination starts on the window.
        private static void PassFirstTestimony()
        {
            // In J1 the same four steps run window, alibi, sleep, loop conversation and back to
            // the window. The last step is the one that sets FirstPass to 1 and writes a
            // checkpoint save.
            Next();
            Next();
            Next();
            Next();
        }

        // Opens the court record to present and selects the evidence shown at that place (0: first of the page).
        private static void OpenRecordAndSelect(int place)
        {
            // Present opens the record in presenting mode. Clicking the first item clone selects
            // it, and each Next Item moves the selection one place. With the first page showing
            // Cracked Lamp, Muddy Boots and Window Latch, place 1 selects Muddy Boots.
            Click("Present", 0.5f);
            Click("Evidence Item(Clone)", 0.2f);
            for (int i = 0; i < place; i++)
            {
                Click("Next Item", 0.2f);
            }
        }

        // Each dot of the testimony: A active, o other, T with Tyzias' head.
        private static string Dots()
        {
            // The indicator list is a private field read through Kit.Get. "A,oT,o" means the first
            // dot is active and the second carries the hint head.
            return string.Join(",", Kit.Get<List<Image>>(Buttons, "_testimonyIndicators").Select(d => (d.sprite == Buttons.ActiveTestimonyDotSprite ? "A" : "o") + (d.transform.GetChild(0).gameObject.activeSelf ? "T" : "")));
        }

        private static string[] Shown(TrialWindowView page)
        {
            // Names come in the order the item views sit under the page's grid.
            return page.ViewGrid.GetComponentsInChildren<TrialItemView>().Select(v => v.ItemData.name).ToArray();
        }

        [Fact]
        public void J1_TestimonyPlaysStatementsLoopsPressesAndSteps()
        {
            NewGame();
            EnterTrial();

            Assert.Same(Window.Statement, Talking);
            Assert.Contains("I was at my window all night long.", Host.Screen());
            Assert.True(Buttons.CourtDefenseButtons.activeSelf);
            Assert.False(Buttons.CourtTestimonyButtons.activeSelf);
            Click("Stand");
            Assert.Same(Alibi.Statement, Talking);
            Next();
            Assert.Same(Sleep.Statement, Talking);
            Next();
            Assert.Same(TrialData.Testimony.LoopConversation, Talking);
            // During the loop conversation the first pass is not yet counted and no checkpoint
            // exists; advancing past it does both.
            Assert.Equal(0, TrialData.FirstPass.GetValue());
            Assert.False(GameManager.instance._saveManager.HasCheckpointSave());
            Next();
            Assert.Same(Window.Statement, Talking);
            Assert.Equal(1, TrialData.FirstPass.GetValue());
            Assert.True(GameManager.instance._saveManager.HasCheckpointSave());
            Assert.True(Buttons.CourtTestimonyButtons.activeSelf && Buttons.CourtArrowButtons.activeSelf);
            // Three dots with the first one active; the left arrow is disabled because no
            // statement comes before the first.
            Assert.Equal("A,o,o", Dots());
            Assert.False(Buttons.CourtLeftArrowButton.interactable);
            Click("Next Statement");
            Assert.Same(Alibi.Statement, Talking);
            Assert.Equal("o,A,o", Dots());
            Click("Previous Statement");
            Assert.Same(Window.Statement, Talking);
            Assert.Equal(-36f, ((RectTransform)Buttons.TestimonyIndicatorParent.transform).anchoredPosition.x);

            Click("Press", 0.2f);
            // After 0.2 seconds the Hold It effect is on screen but the press conversation has not
            // begun; it is active after a further 2 seconds.
            Assert.Contains("screen vfx: Hold It", Host.Screen());
            Host.Wait(2f);
            Assert.Same(Window.PressConversation, Talking);
            Assert.False(Buttons.CourtTestimonyButtons.activeSelf || Buttons.CourtArrowButtons.activeSelf);
            // Three Returns finish the window's press conversation. It leads to the lamp
            // statement, which the testimony now includes, giving four dots with the second
            // active.
            Next();
            Next();
            Next();
            Assert.Same(Lamp.Statement, Talking);
            Assert.Equal("o,A,o,o", Dots());
            Click("Previous Statement");
            Assert.Same(Window.Statement, Talking);
            // Back on the window statement, Press is no longer available.
            Assert.False(Buttons.CourtPressButton.interactable);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void J1_StatementsFollowTheirConditionsAndAlternateCounters()
        {
            NewGame();
            // Both counters are set before entering, so this run's first pass includes the lamp
            // and uses the alibi's alternate statement.
            TrialData.LampMentioned.Set(1);
            TrialData.AlibiPressed.Set(1);
            EnterTrial();

            Assert.Same(Window.Statement, Talking);
            Next();
            Assert.Same(Lamp.Statement, Talking);
            Next();
            Assert.Same(Alibi.AlternateStatement, Talking);
            Next();
            Assert.Same(Sleep.Statement, Talking);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void J2_CourtRecordPagesSelectsPresentsTwoAndRestores()
        {
            NewGame();
            EnterTrial();

            Click("Court Record", 0.2f);
            Assert.True(Record.EvidenceView.gameObject.activeSelf);
            // The page holds three items, so with exactly three unlocked there is no right arrow.
            Assert.Equal(new[] { "Cracked Lamp", "Muddy Boots", "Window Latch" }, Shown(Record.EvidenceView));
            Assert.False(Record.EvidenceView.RightArrowButton.activeSelf);
            Click("Suspects Tab", 0.2f);
            Assert.Equal(new[] { "Charun", "Marsti" }, Shown(Record.SuspectsView));
            Click("Close Record", 0.2f);
            Assert.False(Record.gameObject.activeSelf);
            // Unlocking a fourth item while the record is closed shows up when it reopens, and the
            // record reopens on the suspects view it was last left in.
            TrialData.HiveKey.UnlockTrialItem();
            Click("Court Record", 0.2f);
            Assert.True(Record.SuspectsView.gameObject.activeSelf);
            Click("Evidence Tab", 0.2f);
            Click("Evidence Page Right", 0.2f);
            // Paging right moves by one item, dropping Cracked Lamp and adding Hive Key.
            Assert.Equal(new[] { "Muddy Boots", "Window Latch", "Hive Key" }, Shown(Record.EvidenceView));
            Click("Evidence Page Left", 0.2f);
            Click("Evidence Item(Clone)", 0.2f);
            Click("Next Item", 0.2f);
            Assert.Equal("Muddy Boots", Record.SelectItemTitle.text);
            Assert.Equal("Charun's boots, caked in mud.", Record.SelectItemText.text);
            Assert.Same(TrialData.MuddyBoots.IconSprite, Record.SelectItemViewEvidenceImage.sprite);
            // Opened from the Court Record button rather than Present, a selected item's details
            // show but it cannot be presented.
            Assert.False(Record.PresentButton.interactable);
            // The first Close only leaves the detail view; the second closes the record.
            Click("Close Record", 0.2f);
            Assert.True(Record.gameObject.activeSelf);
            Assert.False(Record.SelectItemView.activeSelf);
            Click("Close Record", 0.2f);
            Assert.False(Record.gameObject.activeSelf);

            Trial.EndTestimonySequence();
            Host.Wait(0.5f);
            TrialData.FinalPhase.Set(1);
            Buttons.ShowCourtHintButton();
            // Opened this way in the final phase, the record asks for two items and cannot be
            // closed.
            GameManager.instance.Hud.ShowCourtRecord(TrialWindow.TrialWindowViews.Evidence, true, true, true);
            Host.Wait(0.2f);
            Assert.Equal("Select Two", Record.MultiSelectPrompt.text);
            Assert.False(Record.CloseButton.gameObject.activeSelf);
            Click("Evidence Item(Clone)", 0.2f);
            Click("Next Item", 0.2f);
            Click("Present Evidence", 0.5f);
            Assert.Equal("Select Another!", Record.MultiSelectPrompt.text);
            Assert.Equal(1, TrialData.FinalProofs.GetValue());
            // The hint closes the record and plays its conversation. Afterward, the record reopens
            // still waiting for a second item and keeps the boots already presented.
            Click("Record Hint", 2.5f);
            Assert.False(Record.gameObject.activeSelf);
            Assert.Equal("Tyzias Final Hint", Talking.name);
            Next(1f);
            Assert.True(Record.gameObject.activeSelf);
            Assert.Equal("Select Another!", Record.MultiSelectPrompt.text);
            Assert.Equal(new[] { "Muddy Boots" }, Record.PresentedItems.Select(v => v.ItemData.name));
            Click("Evidence Item(Clone)", 0.2f);
            Click("Next Item", 0.2f);
            // Two Next Item clicks select the third item on the page, Window Latch. Presenting it
            // as the second proof closes the record and starts the verdict.
            Click("Next Item", 0.2f);
            Click("Present Evidence", 3f);
            Assert.False(Record.gameObject.activeSelf);
            Assert.Equal("Verdict", Talking.name);
            Assert.Equal(2, TrialData.FinalProofs.GetValue());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void J2_RestoreOpensTheRecordInTheViewAndModeItIsGiven()
        {
            NewGame();
            EnterTrial();

            // The presented list is empty; the checks are the view that opens and the visible
            // prompt.
            GameManager.instance.Hud.RestoreCourtRecord(TrialWindow.TrialWindowViews.Suspects, false, true, true, new List<TrialItemView>());
            Host.Wait(0.2f);
            Assert.True(Record.SuspectsView.gameObject.activeSelf);
            Assert.True(Record.MultiSelectPrompt.gameObject.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void J3_WrongEvidenceCountsATryAndThePressedStatementsEvidenceSucceeds()
        {
            NewGame();
            EnterTrial();
            PassFirstTestimony();

            Click("Next Statement");
            Assert.Same(Alibi.Statement, Talking);
            // Muddy Boots shown against the alibi statement is wrong evidence: it counts one try
            // and shows the boots icon until the statement returns.
            OpenRecordAndSelect(1);
            Click("Present Evidence", 0.3f);
            Assert.Contains("screen vfx: Take That", Host.Screen());
            Host.Wait(3f);
            Assert.Equal("Wrong Evidence", Talking.name);
            Assert.Equal(1, TrialData.IncorrectEvidence.GetValue());
            Assert.True(Buttons.CourtConvoImage.activeSelf);
            Assert.Same(TrialData.MuddyBoots.IconSprite, Buttons.CourtConvoIcon.sprite);
            Next(3f);
            Assert.Same(Alibi.Statement, Talking);
            Assert.False(Buttons.CourtConvoImage.activeSelf);

            // Pressing the alibi and advancing twice switches to its alternate statement, against
            // which the same boots succeed.
            Click("Press", 3f);
            Next();
            Next();
            Assert.Same(Alibi.AlternateStatement, Talking);
            OpenRecordAndSelect(1);
            Click("Present Evidence", 2f);
            Assert.Equal("Boots Breakthrough", Talking.name);
            Next();
            Next();
            Next();
            // Three Returns after the breakthrough enter the final phase. There, the two-item
            // record is open, the testimony buttons are gone, and the earlier wrong try is still
            // the only one counted.
            Assert.Equal(1, TrialData.FinalPhase.GetValue());
            Assert.True(Record.gameObject.activeSelf);
            Assert.Equal("Select Two", Record.MultiSelectPrompt.text);
            Assert.False(Buttons.CourtTestimonyButtons.activeSelf);
            Assert.Equal(1, TrialData.IncorrectEvidence.GetValue());

            // With LampBlocked at 0 the first item, Cracked Lamp, can be presented; in this phase
            // it gives "Proves Nothing" and the record comes back with the hint button.
            TrialData.LampBlocked.Set(0);
            Click("Evidence Item(Clone)", 0.2f);
            Click("Present Evidence", 3f);
            Assert.Equal("Proves Nothing", Talking.name);
            Next();
            Assert.True(Record.gameObject.activeSelf);
            Assert.True(Buttons.CourtHintButton.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void J3_AfterTheAllowedTriesWrongEvidenceEndsInGameOver()
        {
            NewGame();
            EnterTrial();
            PassFirstTestimony();

            // The same wrong present on the window is repeated. Tries 1 and 2 give "Wrong
            // Evidence", and try 3 gives "Guilty", after which the game returns to the first
            // scene.
            for (int tries = 1; tries <= 3; tries++)
            {
                Assert.Same(Window.Statement, Talking);
                OpenRecordAndSelect(1);
                Click("Present Evidence", 3.5f);
                Assert.Equal(tries, TrialData.IncorrectEvidence.GetValue());
                Assert.Equal(tries < 3 ? "Wrong Evidence" : "Guilty", Talking.name);
                Next(3f);
            }
            Host.Wait(3f);
            Assert.Equal(Scenes.FirstScene, SceneWrangler.instance.ActiveScene);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void J3_PresentButtonRunsTheSpecialOutcomeOnlyWhileItWillActivate()
        {
            NewGame();
            // With FirstPass and LampMentioned set, the trial opens in cross-examination and Next
            // Statement reaches the lamp.
            TrialData.FirstPass.Set(1);
            TrialData.LampMentioned.Set(1);
            EnterTrial();

            Click("Next Statement");
            Assert.Same(Lamp.Statement, Talking);
            // This Present never creates the record and runs the lamp objection straight away. The
            // objection clears LampBlocked, so the next Present on the lamp opens the evidence
            // view as usual.
            Click("Present", 3f);
            Assert.Null(Record);
            Assert.Equal("Lamp Objection", Talking.name);
            Next();
            Next();
            Assert.Same(Window.Statement, Talking);
            Assert.Equal(0, TrialData.LampBlocked.GetValue());
            Next();
            Assert.Same(Lamp.Statement, Talking);
            Click("Present", 0.5f);
            Assert.True(Record.gameObject.activeSelf);
            Assert.True(Record.EvidenceView.gameObject.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void J3_TyziasHintMarksTheDotOfTheAvailableStatementAndTheRightItems()
        {
            NewGame();
            TrialData.FirstPass.Set(1);
            EnterTrial();

            Assert.Equal("A,o,o", Dots());
            // The hint marks the second dot (the alibi, as the lamp is absent) and, in the
            // evidence view, only Muddy Boots, the pair J3 shows succeeding.
            Click("Trial Hint", 2.5f);
            Assert.Equal("Tyzias Testimony Hint", Talking.name);
            Next();
            Assert.Same(Window.Statement, Talking);
            Assert.Equal("A,oT,o", Dots());
            Click("Present", 0.5f);
            Assert.Equal(new[] { "Muddy Boots" }, Record.EvidenceView.ViewGrid.GetComponentsInChildren<TrialItemView>().Where(v => v.TyziasHint.activeSelf).Select(v => v.ItemData.name));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void J4_PressUnlocksTheHiveKeyAfterTheOthersAndTrialButtonsShowItsImage()
        {
            NewGame();
            EnterTrial();
            PassFirstTestimony();

            // Pressing the window unlocks Hive Key with order 6, which follows the five items
            // shown in the record in J2. While its conversation runs, the centered image shows the
            // key and the trial buttons are hidden.
            Click("Press", 3f);
            Assert.Equal(6, TrialData.HiveKey.UnlockOrderCounter.GetValue());
            Assert.True(Buttons.CourtCenteredConvoImage.activeSelf);
            Assert.Same(TrialData.HiveKey.IconSprite, Buttons.CourtCenteredConvoIcon.sprite);
            Assert.False(Buttons.CourtTestimonyButtons.activeSelf || Buttons.CourtArrowButtons.activeSelf || Buttons.CourtHintButton.activeSelf);
            Next();
            Next();
            Next();
            Assert.False(Buttons.CourtCenteredConvoImage.activeSelf);
            Assert.True(Buttons.CourtTestimonyButtons.activeSelf && Buttons.CourtArrowButtons.activeSelf && Buttons.CourtHintButton.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void J4_TrialItemUnlockOrderDescriptionsPresentingAndOutcomes()
        {
            NewGame();

            // Unlocking an item again keeps its first place: the boots stay at 1 and Charun,
            // unlocked in between, is 2.
            TrialData.MuddyBoots.UnlockTrialItem();
            TrialData.Charun.UnlockTrialItem();
            TrialData.MuddyBoots.UnlockTrialItem();
            Assert.Equal(1, TrialData.MuddyBoots.UnlockOrderCounter.GetValue());
            Assert.Equal(2, TrialData.Charun.UnlockOrderCounter.GetValue());
            Assert.Equal("Charun's boots, caked in mud.", TrialData.MuddyBoots.GetDescriptionText());
            // BootsExamined switches the boots to their longer description.
            TrialData.BootsExamined.Set(1);
            Assert.Equal("Charun's boots, caked in the red mud of the east garden.", TrialData.MuddyBoots.GetDescriptionText());
            // While LampBlocked keeps its starting value, the lamp cannot be presented and has no
            // outcome; at 0 it uses its default outcome.
            Assert.False(TrialData.CrackedLamp.CanBePresented());
            Assert.Null(TrialData.CrackedLamp.GetPresentOutcome());
            TrialData.LampBlocked.Set(0);
            Assert.Same(TrialData.CrackedLamp.DefaultPresentOutcome, TrialData.CrackedLamp.GetPresentOutcome());
            Assert.Same(TrialData.MuddyBoots.DefaultPresentOutcome, TrialData.MuddyBoots.GetPresentOutcome());
            // The boots use their default outcome until FinalPhase is 1, when their first
            // conditional outcome is chosen instead.
            TrialData.FinalPhase.Set(1);
            Assert.Same(TrialData.MuddyBoots.PresentOutcomes[0].Outcome, TrialData.MuddyBoots.GetPresentOutcome());
            Assert.Empty(Engine.Exceptions);
        }
    }
}
