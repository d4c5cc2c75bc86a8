/*
 * Wraps a serialized outcome canvas and runs a cloned working copy, so the asset itself is never
 * executed, and allows only one copy to run at a time. RunSequence registers this sequence with
 * GameManager and passes OnSequenceComplete as the completion callback. That callback destroys the
 * copy, unregisters the sequence and clears the active verb. The Has and WillActivate queries read
 * the template canvas, not the running copy.
 */
using UnityEngine;
using NodeEditorFramework;
using NodeEditorFramework.Utilities;
using NodeEditorFramework.IO;

namespace AdventureCore
{
    // responsibilities here are:
    //  -encompassing the loading and running of an outcome sequence via the outcome node network interface

    [System.Serializable]
    public class OutcomeSequence : ISerializationCallbackReceiver
    {
        /// <summary>
        /// This is the template canvas. If it is null, RunSequence does nothing and the queries
        /// return false.
        /// </summary>
        public OutcomeCanvas Sequence;
        /// <summary>
        /// Not serialized, so a running copy is never saved with the owning object.
        /// </summary>
        [System.NonSerialized]
        private OutcomeCanvas _runningCanvas;

        #region Serialization overrides

        public void OnBeforeSerialize()
        {
        }

        public void OnAfterDeserialize()
        {
        }

        #endregion

        public void RunSequence()
        {
            if (Sequence != null)
            {
                // A second call while a copy is running is rejected with a warning rather than
                // queued.
                if (_runningCanvas)
                {
                    Debug.LogWarning("Trying to run outcome canvas while canvas still running, aborting run!");
                    return;
                }

                _runningCanvas = NodeEditorSaveManager.CreateWorkingCopy(Sequence, false) as OutcomeCanvas;

                // register this outcome as acive:
                GameManager.instance.AddActiveOutcomeSequence(this);

                // Registration happens before the run starts, so if the canvas completes during
                // this call, OnSequenceComplete still finds the sequence registered.
                _runningCanvas.RunOutcomeCanvas(OnSequenceComplete);
            }
        }

        public void OnSequenceComplete()
        {
            Object.Destroy(_runningCanvas);
            GameManager.instance.RemoveActiveOutcomeSequence(this);
            // Clearing the field lets RunSequence and IsSequenceRunning treat the sequence as idle
            // again.
            _runningCanvas = null;
            Verb.clearActive();
        }

        public void ForceStopSequence()
        {
            // This acts on the working copy, which exists only while a sequence is running.
            _runningCanvas.AbortCanvasRun();
        }

        public bool HasExitOutcome()
        {
            return (Sequence != null && Sequence.HasExitOutcome());
        }

        public bool HasCloseupOutcome()
        {
            return (Sequence != null && Sequence.HasCloseupOutcome());
        }

        public bool HasConversation()
        {
            return (Sequence != null && Sequence.HasConversation());
        }

        public bool IsSequenceRunning()
        {
            if (_runningCanvas != null)
            {
                return(true);
            }
            return(false);
        }

        public bool WillActivate()
        {
            return (Sequence != null && Sequence.WillActivate());
        }

    }
}
