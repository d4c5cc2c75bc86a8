using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace AdventureCore
{
    public class UIHeader : MonoBehaviour
    {
        private enum Phase
        {
            Delay,
            Showing,
            Exiting
        }

        // Fill text of the three lines, and the stroke text drawn behind each of them
        [SerializeField] private Text[] _lines;
        [SerializeField] private Text[] _strokeLines;
        [SerializeField] private RectTransform _textRoot;
        [SerializeField] private Animator _animator;
        [SerializeField] private string _enterTrigger = "Enter";
        [SerializeField] private float _exitTime = 0.5f;

        // Set by whoever waits for the queued messages; triggered once they are all gone
        public Animator animatorCallback;
        public string animatorCallbackTrigger;

        private readonly Queue<HeaderMessage> _queue = new Queue<HeaderMessage>();
        private HeaderMessage _current;
        private Phase _phase;
        private float _timer;
        private int _strokeStep;
        private string[] _currentText = new string[0];
        private Vector2 _defaultPosition;

        void Awake()
        {
            if (_textRoot != null)
            {
                _defaultPosition = _textRoot.anchoredPosition;
            }

            SetLines(_lines, new string[0]);
            SetLines(_strokeLines, new string[0]);
        }

        public void AddNewMessage(HeaderMessage message)
        {
            if (message.clearAll)
            {
                _queue.Clear();

                if (_current != null && _phase == Phase.Delay)
                {
                    _current = null;
                }
                else if (_current != null && _phase == Phase.Showing)
                {
                    BeginExit();
                }
            }

            _queue.Enqueue(message);
        }

        void Update()
        {
            if (_current == null)
            {
                if (_queue.Count > 0)
                {
                    _current = _queue.Dequeue();
                    _phase = Phase.Delay;
                    _timer = 0f;
                }
                else
                {
                    if (animatorCallback != null)
                    {
                        Animator callback = animatorCallback;
                        animatorCallback = null;
                        callback.SetTrigger(animatorCallbackTrigger);
                    }

                    return;
                }
            }

            _timer += Time.deltaTime;

            switch (_phase)
            {
                case Phase.Delay:
                    if (_timer >= _current.delay)
                    {
                        Show(_current);
                    }
                    break;
                case Phase.Showing:
                    int step = _current.strokeCycleTime > 0f ? (int)(_timer / _current.strokeCycleTime) : 0;
                    if (step != _strokeStep)
                    {
                        _strokeStep = step;
                        ColorLetters(_current);
                    }

                    if (_timer >= _current.time)
                    {
                        BeginExit();
                    }
                    break;
                case Phase.Exiting:
                    if (_timer >= _exitTime)
                    {
                        SetLines(_lines, new string[0]);
                        SetLines(_strokeLines, new string[0]);
                        _current = null;
                    }
                    break;
            }
        }

        private void Show(HeaderMessage message)
        {
            _phase = Phase.Showing;
            _timer = 0f;
            _strokeStep = 0;

            int fontSize = message.positionData != null ? message.positionData.fontSize : message.fontSize;
            SetFontSize(_lines, fontSize);
            SetFontSize(_strokeLines, fontSize);

            if (_textRoot != null)
            {
                if (message.positionData != null)
                {
                    _textRoot.anchoredPosition = new Vector2(message.positionData.xPosition, message.positionData.yPosition);
                }
                else if (message.overwritePosition)
                {
                    _textRoot.anchoredPosition = message.overwritePositionValue;
                }
                else
                {
                    _textRoot.anchoredPosition = _defaultPosition;
                }
            }

            _currentText = new string[] { message.DisplayText ?? "", message.DisplayTextLine2 ?? "", message.DisplayTextLine3 ?? "" };
            if (message.forceAllCaps)
            {
                for (int i = 0; i < _currentText.Length; ++i)
                {
                    _currentText[i] = _currentText[i].ToUpper();
                }
            }

            ColorLetters(message);

            if (_animator != null)
            {
                _animator.SetTrigger(_enterTrigger);
            }

            if (message.sfxToPlay != null && GameManager.instance != null)
            {
                GameManager.instance.PlayWorldSound(message.sfxToPlay);
            }
        }

        private void BeginExit()
        {
            _phase = Phase.Exiting;
            _timer = 0f;

            if (_animator != null)
            {
                _animator.SetTrigger(_current.exitAnim.ToString());
            }
        }

        // Letters alternate between (fontColor, strokeColor1) and (fontColor2, strokeColor2);
        // every strokeCycleTime each letter switches to the other pair
        private void ColorLetters(HeaderMessage message)
        {
            Color fill1 = message.colorData != null ? message.colorData.fontColor : message.fontColor;
            Color fill2 = message.colorData != null ? message.colorData.fontColor2 : message.fontColor2;
            Color stroke1 = message.colorData != null ? message.colorData.strokeColor : message.strokeColor1;
            Color stroke2 = message.colorData != null ? message.colorData.strokeColor2 : message.strokeColor2;

            string[] fills = new string[_currentText.Length];
            string[] strokes = new string[_currentText.Length];
            for (int i = 0; i < _currentText.Length; ++i)
            {
                fills[i] = ColorText(_currentText[i], fill1, fill2);
                strokes[i] = ColorText(_currentText[i], stroke1, stroke2);
            }

            SetLines(_lines, fills);
            SetLines(_strokeLines, strokes);
        }

        private string ColorText(string text, Color color1, Color color2)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < text.Length; ++i)
            {
                Color32 color = (i + _strokeStep) % 2 == 0 ? color1 : color2;
                builder.AppendFormat("<color=#{0:X2}{1:X2}{2:X2}{3:X2}>{4}</color>", color.r, color.g, color.b, color.a, text[i]);
            }

            return builder.ToString();
        }

        private static void SetLines(Text[] lines, string[] texts)
        {
            if (lines == null)
            {
                return;
            }

            for (int i = 0; i < lines.Length; ++i)
            {
                lines[i].text = i < texts.Length ? texts[i] : "";
            }
        }

        private static void SetFontSize(Text[] lines, int fontSize)
        {
            if (lines == null)
            {
                return;
            }

            for (int i = 0; i < lines.Length; ++i)
            {
                lines[i].fontSize = fontSize;
            }
        }
    }
}
