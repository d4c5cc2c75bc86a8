/*
 * Shows queued HeaderMessages one at a time on a banner of text lines. When nothing is shown,
 * Update dequeues a message, writes its three texts and fires the enter trigger. It then waits the
 * message's time, fires the exit trigger named by its exitAnim, waits _exitTime, clears the lines
 * and goes idle. When the queue is empty and nothing is shown, it fires animatorCallbackTrigger on
 * animatorCallback once and clears the callback. This also happens if no message was ever queued.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace AdventureCore
{
    public class UIHeader : MonoBehaviour
    {
        // The three lines of the banner
        [SerializeField] private Text[] _lines;
        [SerializeField] private Animator _animator;
        [SerializeField] private string _enterTrigger = "Enter";
        [SerializeField] private float _exitTime = 0.5f;

        // Set by whoever waits for the queued messages; triggered once they are all gone
        public Animator animatorCallback;
        public string animatorCallbackTrigger;

        private readonly Queue<HeaderMessage> _queue = new Queue<HeaderMessage>();
        private HeaderMessage _current;
        private bool _exiting;
        private float _timer;

        public void AddNewMessage(HeaderMessage message)
        {
            _queue.Enqueue(message);
        }

        void Update()
        {
            if (_current == null)
            {
                if (_queue.Count > 0)
                {
                    // Update returns right after Show, so the message's timer starts counting on
                    // the next frame.
                    Show(_queue.Dequeue());
                }
                else if (animatorCallback != null)
                {
                    // The callback is cleared before the trigger fires, so it fires only once; a
                    // waiter must set it again to be told about later messages.
                    Animator callback = animatorCallback;
                    animatorCallback = null;
                    callback.SetTrigger(animatorCallbackTrigger);
                }

                return;
            }

            _timer += Time.deltaTime;

            // For example, with time 2 and _exitTime 0.5, the exit trigger fires after about 2 s
            // and the lines clear about 0.5 s later.
            if (!_exiting && _timer >= _current.time)
            {
                // the message's animation type is the animator's exit trigger
                _exiting = true;
                // Resetting the timer makes the exit phase count from zero.
                _timer = 0f;
                // Without an animator the timing still runs; only the triggers are skipped.
                if (_animator != null)
                {
                    _animator.SetTrigger(_current.exitAnim.ToString());
                }
            }
            else if (_exiting && _timer >= _exitTime)
            {
                SetLines(new string[0]);
                _current = null;
            }
        }

        private void Show(HeaderMessage message)
        {
            _current = message;
            _exiting = false;
            _timer = 0f;

            SetLines(new string[] { message.DisplayText, message.DisplayTextLine2, message.DisplayTextLine3 });

            if (_animator != null)
            {
                _animator.SetTrigger(_enterTrigger);
            }
        }

        private void SetLines(string[] texts)
        {
            for (int i = 0; i < _lines.Length; ++i)
            {
                // Lines beyond the given texts, or with a null text, are emptied, so an empty
                // array clears every line; texts beyond the line count are ignored.
                _lines[i].text = i < texts.Length && texts[i] != null ? texts[i] : "";
            }
        }
    }
}
