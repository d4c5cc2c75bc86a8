using System.Collections.Generic;
using UnityEngine;
using AdvancedInspector;

namespace AdventureCore
{
    /// <summary>
    /// One testimony: its statements in order, the loop conversation played between passes, and the
    /// outcomes for wrong evidence and for game over.
    /// </summary>
    public class TestimonySequence : StaticDataObj
    {
        [DontAllowSceneObject]
        public CounterData TestimonyActiveCounter;
        /// <summary>
        /// While this counter is zero the first pass is unfinished, and TrialManager shows no
        /// arrows or hint button.
        /// </summary>
        [DontAllowSceneObject]
        public CounterData TestimonyFirstPassCounter;

        [System.Serializable]
        public class TestimonyStatement
        {
            /// <summary>
            /// A statement whose condition is unmet is skipped when stepping and left out of the
            /// indicator dots.
            /// </summary>
            public Condition ActivationCondition;

            [Header("Default Statements")]
            [DontAllowSceneObject]
            public Conversation Statement;
            [DontAllowSceneObject]
            public Conversation PressConversation;
            public OutcomeSequence PressOutcome;

            [Header("Alternate Statements")]
            [DontAllowSceneObject]
            public Conversation AlternateStatement;
            [DontAllowSceneObject]
            public CounterData AlternateStatementCounter;    // How many times the player has presented the alternate evidence

            public Conversation AlternatePressConversation;
            public OutcomeSequence AlternatePressOutcome;

            [Header("Success")]
            public TrialItemData SuccessEvidence;
            public OutcomeSequence SuccessOutcome;
            
            // Only trigger the success outcome if the alternate statement was being used
            public bool SuccessRequiresAlternateStatement;

            // Some statements may also have a special conversation to run if the present button is pressed
            public bool HasSpecialPresentButtonOutcome;
            public OutcomeSequence SpecialPresentButtonOutcome;

            // returns true if the alternate statement should be used for this testimony
            public bool ShouldUseAlternateStatement()
            {
                // Both the alternate conversation and its counter must be set. If either is
                // missing, the default statement is used.
                if (AlternateStatement != null && AlternateStatementCounter != null && AlternateStatementCounter.GetValue() > 0)
                    return true;

                return false;
            }
        }

        [Header("Testimony")]
        public List<TestimonyStatement> Statements;
        [DontAllowSceneObject]
        public Conversation LoopConversation;
        public bool ShowMenuButtonDuringLoop = true;    // whether to show the pause button during the loop conversation

        [Header("Incorrect Evidence")]
        public OutcomeSequence IncorrectEvidenceDefaultOutcome;
        /// <summary>
        /// Game over runs once the wrong-evidence counter reaches this value. With 3, the third
        /// wrong item ends the trial; with 0, the first one does.
        /// </summary>
        public int IncorrectEvidenceTries;

        public OutcomeSequence GameOverOutcome;     // outcome to run when the player loses the trial unrecoverably
    }
}
