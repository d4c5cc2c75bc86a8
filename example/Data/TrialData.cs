// The trial area's static data (J1-J4): Charun's testimony, the court record's evidence and suspects, Tyzias' hint data, and the conversations and outcomes they run.
using System.Collections.Generic;
using AdventureCore;
using UnityEngine;
using Speaker = ConversationSpeaker.SpeakerIdTypes;

namespace AdventureHost
{
    /// <summary>
    /// Builds the courtroom data. The order of the steps in Build matters: counters first, then the
    /// trial items that read them, then the testimony and statements that refer to both. Outcomes
    /// link them by changing counters.
    /// </summary>
    public static class TrialData
    {
        public static CounterData TestimonyActive;
        public static CounterData FirstPass;
        public static CounterData IncorrectEvidence;
        public static CounterData LampMentioned;
        public static CounterData LampDoubted;
        public static CounterData AlibiPressed;
        public static CounterData BootsExamined;
        public static CounterData LampBlocked;
        public static CounterData FinalPhase;
        public static CounterData FinalProofs;
        public static TrialItemData HiveKey;
        public static TrialItemData CrackedLamp;
        public static TrialItemData MuddyBoots;
        public static TrialItemData WindowLatch;
        public static TrialItemData Charun;
        public static TrialItemData Marsti;
        public static TrialItemData Hint;
        public static TestimonySequence Testimony;
        public static OutcomeSequence Arrival;

        public static void Build()
        {
            // Ranges: Testimony Active 0..99, Incorrect Evidence and Alibi Pressed 0..9, Final
            // Phase and Final Proofs 0..2. Lamp Blocked alone starts at 1. Final Phase moves from
            // 0 to 1 on the alibi breakthrough and from 1 to 2 in FinalProof.
            TestimonyActive = GameData.Counter("Trial Testimony Active", 0, 99);
            FirstPass = GameData.Counter("Trial Testimony First Pass");
            IncorrectEvidence = GameData.Counter("Trial Incorrect Evidence", 0, 9);
            LampMentioned = GameData.Counter("Trial Lamp Mentioned");
            LampDoubted = GameData.Counter("Trial Lamp Doubted");
            AlibiPressed = GameData.Counter("Trial Alibi Pressed", 0, 9);
            BootsExamined = GameData.Counter("Trial Boots Examined");
            LampBlocked = GameData.Counter("Trial Lamp Blocked", 0, 1, 1);
            FinalPhase = GameData.Counter("Trial Final Phase", 0, 2);
            FinalProofs = GameData.Counter("Trial Final Proofs", 0, 2);

            // The Cracked Lamp is tied to Lamp Blocked, which starts at 1. Muddy Boots has two
            // descriptions, selected by Boots Examined, which pressing the alibi sets to 1.
            HiveKey = Item("Hive Key", TrialItemData.TrialItemType.Evidence, null, null, "The key to Charun's hive, found on the east garden path.");
            CrackedLamp = Item("Cracked Lamp", TrialItemData.TrialItemType.Evidence, null, LampBlocked, "An oil lamp with a cracked chimney. Its reservoir is bone dry.");
            MuddyBoots = Item("Muddy Boots", TrialItemData.TrialItemType.Evidence, BootsExamined, null, "Charun's boots, caked in mud.", "Charun's boots, caked in the red mud of the east garden.");
            WindowLatch = Item("Window Latch", TrialItemData.TrialItemType.Evidence, null, null, "The latch of the east window, opened from the inside.");
            Charun = Item("Charun", TrialItemData.TrialItemType.Suspect, null, null, "The witness. Says she watched from her hive all night.");
            Marsti = Item("Marsti", TrialItemData.TrialItemType.Suspect, null, null, "Charun's neighbour. Saw a light moving in the garden.");
            // Each FinalProof() call builds a separate canvas. The boots and the latch each carry
            // their own proof outcome for the Final Phase state.
            MuddyBoots.PresentOutcomes.Add(new TrialItemData.PresentOutcomeData { TrialStateCounter = FinalPhase, Outcome = FinalProof() });
            WindowLatch.PresentOutcomes.Add(new TrialItemData.PresentOutcomeData { TrialStateCounter = FinalPhase, Outcome = FinalProof() });

            // The GUID uses the same "TypeName/name" scheme as GameData.Register. The sequence is
            // added to the catalog by hand because no find-or-register helper covers
            // TestimonySequences.
            Testimony = Kit.Asset<TestimonySequence>("Charun's Testimony", "TestimonyActiveCounter", TestimonyActive, "TestimonyFirstPassCounter", FirstPass, "IncorrectEvidenceTries", 3,
                "LoopConversation", Convo("Testimony Loop", null, Line(Speaker.ZEBEDE, "You heard the witness. Defense, your cross-examination!")));
            Testimony.Guid = GameData.Guid("TestimonySequence/" + Testimony.name);
            GameData.Catalog.TestimonySequences.Add(Testimony);
            // A wrong present first shows the item and Zebede's objection together. A second node
            // then hides the image again.
            Testimony.IncorrectEvidenceDefaultOutcome = new OutcomeSequence { Sequence = Kit.OutcomeCanvas("Trial Steps", true,
                Kit.OutcomeNode("Step", 0f, null, Trial("ShowLastItemPresented", true), Talk(Convo("Wrong Evidence", null,
                    Line(Speaker.ZEBEDE, "Objection! That has nothing to do with the testimony!", ConversationLine.LineVFXTypes.Objection)))),
                Kit.OutcomeNode("Step", 0f, null, Trial("HideConvoImage", true))) };
            // After the guilty conversation, the second node changes the scene to
            // Scenes.FirstScene.
            Testimony.GameOverOutcome = new OutcomeSequence { Sequence = Kit.OutcomeCanvas("Trial Steps", true,
                Kit.OutcomeNode("Step", 0f, null, Talk(Convo("Guilty", null, Line(Speaker.DIEMEN, "Enough! The defense has tried this court's patience. Guilty!")))),
                Kit.OutcomeNode("Step", 0f, null, Kit.Asset<OutcomeActionChangeScene>("Change Scene", "GoToScene", Scenes.FirstScene))) };

            // A null condition is swapped for an empty one in Statement. The press conversation's
            // final outcome hides the conversation image.
            TestimonySequence.TestimonyStatement window = Statement(null, Convo("Statement Window", null, Line(Speaker.CHARUN, "I was at my window all night long.")));
            window.PressConversation = Convo("Press Window", new OutcomeSequence { Sequence = Kit.OutcomeCanvas("Trial Steps", true,
                Kit.OutcomeNode("Step", 0f, null, Trial("HideConvoImage", true))) },
                Line(Speaker.JOEY, "Hold it! Which window, exactly?"),
                Line(Speaker.CHARUN, "The east one. A lamp was burning in the hive, so I saw everything."),
                Line(Speaker.JOEY, "(The hive key was lying on the east garden path... I'll keep it in mind.)"));
            // Pressing the window adds the Hive Key to the trial inventory, sets Lamp Mentioned to
            // 1 and shows the key centered. The key is never handed out in Arrival, so this is the
            // only way to get it.
            window.PressOutcome = new OutcomeSequence { Sequence = Kit.OutcomeCanvas("Trial Steps", true,
                Kit.OutcomeNode("Step", 0f, null, OutcomeData.Inventory(HeroNum.None, null, null, null, null, new[] { HiveKey }),
                    OutcomeData.Counters(OutcomeData.Change(LampMentioned, CounterChangeType.Equals, 1)), Trial("CenteredConvoImageToShow", HiveKey))) };

            // This statement has the condition Lamp Mentioned > 0, tying it to pressing the window
            // statement first.
            TestimonySequence.TestimonyStatement lamp = Statement(Kit.Condition(new CounterTest(LampMentioned, ComparisonOp.GreaterThan, 0)),
                Convo("Statement Lamp", null, Line(Speaker.CHARUN, "The lamp burned the whole night. I'd have seen anyone leave.")));
            lamp.PressConversation = Convo("Press Lamp", null, Line(Speaker.JOEY, "Hold it! The whole night?"), Line(Speaker.CHARUN, "Every single hour of it."));
            lamp.HasSpecialPresentButtonOutcome = true;
            // The objection node is guarded by Lamp Doubted == 0. The second node sets Lamp
            // Doubted to 1 and Lamp Blocked to 0, which clears the counter the Cracked Lamp was
            // tied to, then passes Testimony to the trial action again.
            lamp.SpecialPresentButtonOutcome = new OutcomeSequence { Sequence = Kit.OutcomeCanvas("Trial Steps", true,
                Kit.OutcomeNode("Step", 0f, Kit.Condition(new CounterTest(LampDoubted, ComparisonOp.Equals, 0)), Talk(Convo("Lamp Objection", null,
                    Line(Speaker.JOEY, "Objection! That lamp's reservoir was bone dry!", ConversationLine.LineVFXTypes.Objection),
                    Line(Speaker.CHARUN, "...Fine. Maybe it went out early.")))),
                Kit.OutcomeNode("Step", 0f, null, OutcomeData.Counters(OutcomeData.Change(LampDoubted, CounterChangeType.Equals, 1), OutcomeData.Change(LampBlocked, CounterChangeType.Equals, 0)), Trial("Testimony", Testimony))) };

            // Alibi Pressed selects the alternate statement. Each press increments it and sets
            // Boots Examined to 1, which switches the boots to their second description. Success
            // needs both the alternate statement and the Muddy Boots.
            TestimonySequence.TestimonyStatement alibi = Statement(null, Convo("Statement Alibi", null, Line(Speaker.CHARUN, "And I never once left my hive.")));
            alibi.AlternateStatement = Convo("Statement Alibi Revised", null, Line(Speaker.CHARUN, "All right, I stepped out. Once. Only as far as the garden."));
            alibi.AlternateStatementCounter = AlibiPressed;
            alibi.PressConversation = Convo("Press Alibi", null, Line(Speaker.JOEY, "Hold it! Never? Not even once?"), Line(Speaker.CHARUN, "W-well..."));
            alibi.PressOutcome = new OutcomeSequence { Sequence = Kit.OutcomeCanvas("Trial Steps", true,
                Kit.OutcomeNode("Step", 0f, null, OutcomeData.Counters(OutcomeData.Change(AlibiPressed, CounterChangeType.Increment), OutcomeData.Change(BootsExamined, CounterChangeType.Equals, 1)))) };
            alibi.AlternatePressConversation = Convo("Press Garden", null, Line(Speaker.JOEY, "Hold it! Which part of the garden?"), Line(Speaker.CHARUN, "Just... the near part."));
            alibi.SuccessEvidence = MuddyBoots;
            alibi.SuccessRequiresAlternateStatement = true;
            // The breakthrough sets Final Phase to 1. It then ends the testimony and reopens the
            // court record on the evidence view with a forced present and multiple presents
            // allowed, which is the state where the proof outcomes apply.
            alibi.SuccessOutcome = new OutcomeSequence { Sequence = Kit.OutcomeCanvas("Trial Steps", true,
                Kit.OutcomeNode("Step", 0f, null, Trial("ShowLastItemPresented", true), Talk(Convo("Boots Breakthrough", null,
                    Line(Speaker.JOEY, "Red mud from the east garden, all over your boots!"),
                    Line(Speaker.CHARUN, "Nngh!"),
                    Line(Speaker.DIEMEN, "Defense, show the court the two pieces of evidence that prove she went out.")))),
                Kit.OutcomeNode("Step", 0f, null, OutcomeData.Counters(OutcomeData.Change(FinalPhase, CounterChangeType.Equals, 1)),
                    Trial("HideConvoImage", true, "EndTestimony", true, "ShowCourtHintButton", true, "ShowCourtRecord", true, "CourtRecordView", TrialWindow.TrialWindowViews.Evidence,
                        "ForcePresentOnCourtRecordView", true, "AllowMultiplePresent", true))) };

            TestimonySequence.TestimonyStatement sleep = Statement(null, Convo("Statement Sleep", null, Line(Speaker.CHARUN, "Then I went to bed, and that is all I know.")));
            sleep.PressConversation = Convo("Press Sleep", null, Line(Speaker.JOEY, "Hold it! When did you go to bed?"), Line(Speaker.CHARUN, "At dawn, like everyone."));
            // The statements run in this list order: window, lamp, alibi, sleep.
            Testimony.Statements = new List<TestimonySequence.TestimonyStatement> { window, lamp, alibi, sleep };

            // By default, presenting Tyzias shows a testimony hint pointing at the Muddy Boots. In
            // the Final Phase state, a second outcome gives the final hint and restores the court
            // record.
            Hint = Kit.Asset<TrialItemData>("Tyzias Hint", "TitleText", "Tyzias", "DefaultPresentOutcome", new OutcomeSequence { Sequence = Kit.OutcomeCanvas("Trial Steps", true,
                Kit.OutcomeNode("Step", 0f, null, Trial("ShowTyziasTestimonyHint", true, "TyziasTrialItemHints", new List<TrialItemData> { MuddyBoots }),
                    Talk(Convo("Tyzias Testimony Hint", null, Line(Speaker.TYZIAS, "Psst! That alibi won't hold. Press it, then show her the boots."))))) });
            Hint.PresentOutcomes.Add(new TrialItemData.PresentOutcomeData { TrialStateCounter = FinalPhase, Outcome = new OutcomeSequence { Sequence = Kit.OutcomeCanvas("Trial Steps", true,
                Kit.OutcomeNode("Step", 0f, null, Talk(Convo("Tyzias Final Hint", null, Line(Speaker.TYZIAS, "Muddy boots, and a latch opened from inside. Put them together!")))),
                Kit.OutcomeNode("Step", 0f, null, Trial("RestoreCourtRecord", true))) } });

            // Arrival gives five trial items, everything except the Hive Key, and then starts the
            // testimony.
            Arrival = new OutcomeSequence { Sequence = Kit.OutcomeCanvas("Trial Steps", true,
                Kit.OutcomeNode("Step", 0f, null, OutcomeData.Inventory(HeroNum.None, null, null, null, null, new[] { CrackedLamp, MuddyBoots, WindowLatch, Charun, Marsti }),
                    Trial("Testimony", Testimony))) };
        }

        /// <summary>
        /// Every trial item gets its own "&lt;name&gt; Unlock Order" counter with range 0..20,
        /// ProvesNothing as its default present, and a "TrialItemData/" GUID. There is no name
        /// lookup before it is added, so a repeated name would add a second item.
        /// </summary>
        private static TrialItemData Item(string name, TrialItemData.TrialItemType type, CounterData descriptionCounter, CounterData blocked, params string[] descriptions)
        {
            TrialItemData item = Kit.Asset<TrialItemData>(name, "ItemType", type, "UnlockOrderCounter", GameData.Counter(name + " Unlock Order", 0, 20), "IconSprite", Kit.Sprite(name),
                "TitleText", name, "DescriptionCounter", descriptionCounter, "Descriptions", descriptions, "DefaultPresentOutcome", ProvesNothing(), "BlockPresentCounter", blocked);
            item.Guid = GameData.Guid("TrialItemData/" + name);
            GameData.Catalog.TrialItems.Add(item);
            return item;
        }

        // Final phase: each right proof counts; the second one brings the verdict.
        private static OutcomeSequence FinalProof()
        {
            return new OutcomeSequence { Sequence = Kit.OutcomeCanvas("Trial Steps", true,
                Kit.OutcomeNode("Step", 0f, null, OutcomeData.Counters(OutcomeData.Change(FinalProofs, CounterChangeType.Increment))),
                Kit.OutcomeNode("Step", 0f, Kit.Condition(new CounterTest(FinalProofs, ComparisonOp.GreaterThan, 1)), Talk(Convo("Verdict", null,
                    Line(Speaker.DIEMEN, "The witness left her hive that night. This court finds the defendant... not guilty!")))),
                Kit.OutcomeNode("Step", 0f, null, OutcomeData.Counters(OutcomeData.Change(FinalPhase, CounterChangeType.Equals, 2)), Trial("EndTestimony", true, "HideConvoImage", true, "EndTrialZoom", true))) };
        }

        /// <summary>
        /// Objects, clears Final Proofs so earlier correct presents no longer count, hides the
        /// court record, and reopens it with the final-phase present settings.
        /// </summary>
        private static OutcomeSequence ProvesNothing()
        {
            return new OutcomeSequence { Sequence = Kit.OutcomeCanvas("Trial Steps", true,
                Kit.OutcomeNode("Step", 0f, null, Talk(Convo("Proves Nothing", null, Line(Speaker.ZEBEDE, "Objection! That proves nothing!")))),
                Kit.OutcomeNode("Step", 0f, null, OutcomeData.Counters(OutcomeData.Change(FinalProofs, CounterChangeType.Equals, 0)), Trial("HideCourtRecord", true)),
                Kit.OutcomeNode("Step", 0f, null, Trial("ShowCourtHintButton", true, "ShowCourtRecord", true, "CourtRecordView", TrialWindow.TrialWindowViews.Evidence, "ForcePresentOnCourtRecordView", true, "AllowMultiplePresent", true))) };
        }

        /// <summary>
        /// Swaps a null condition for an empty one, so every statement carries an
        /// ActivationCondition.
        /// </summary>
        private static TestimonySequence.TestimonyStatement Statement(Condition condition, Conversation statement)
        {
            return new TestimonySequence.TestimonyStatement { ActivationCondition = condition ?? Kit.Condition(), Statement = statement };
        }

        /// <summary>
        /// The lines are copied into a new list. The GUID hashes "Conversation/" plus the name, so
        /// two conversations with the same name would share a GUID. The conversation is not added
        /// to the catalog.
        /// </summary>
        public static Conversation Convo(string name, OutcomeSequence finalOutcome, params ConversationLine[] lines)
        {
            Conversation convo = Kit.Asset<Conversation>(name, "Lines", new List<ConversationLine>(lines), "FinalOutcome", finalOutcome);
            convo.Guid = GameData.Guid("Conversation/" + name);
            return convo;
        }

        /// <summary>
        /// Every line uses emotion 0 and fast text. The visual effect defaults to none.
        /// </summary>
        private static ConversationLine Line(Speaker speaker, string text, ConversationLine.LineVFXTypes vfx = ConversationLine.LineVFXTypes.None)
        {
            return new ConversationLine { SpeakerId = speaker, LineText = text, EmotionIndex = 0, DisplaySpeed = ConversationLine.TextSpeed.Fast, LineVFX = vfx };
        }

        /// <summary>
        /// The fields are passed on as name/value pairs, for example Trial("HideConvoImage", true).
        /// </summary>
        private static OutcomeActionTrial Trial(params object[] fields)
        {
            return Kit.Asset<OutcomeActionTrial>("Trial", fields);
        }

        private static OutcomeActionConversation Talk(Conversation conversation)
        {
            return Kit.Asset<OutcomeActionConversation>("Conversation", "ConversationToTrigger", conversation);
        }
    }
}
