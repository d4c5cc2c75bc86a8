/*
 * Shows one conversation line in a TextMeshPro field and reveals it character by character in a
 * coroutine. ShowLine resets state and starts DisplayTextAnim. DisplayTextAnim strips [[...]]
 * markers from the line, fixes the font size once, then rebuilds the text tag by tag while hiding
 * everything after the current character with an alpha tag. FinishLineDisplay stops the reveal and
 * shows the whole line at once, and IsTextDisplayAnimActive reports whether the coroutine is still
 * running. Markers containing FLASH are never displayed; they trigger a screen flash when the
 * reveal reaches them or when the line is finished early.
 */
using UnityEngine;
using TMPro;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Text.RegularExpressions;

namespace AdventureCore
{
    public class ConversationUiLine : MonoBehaviour
    {
        public TextMeshProUGUI Content;
        public Image BackgroundImage;
        /// <summary>
        /// When true, ShowLine disables BackgroundImage; otherwise ShowLine enables it.
        /// </summary>
        public bool HideBGImage;
        /// <summary>
        /// One piece of markup taken out of the line: a [[...]] marker (stored uppercased, plus one
        /// following space if there was one), a &lt;color=...&gt; opening tag, or a &lt;br&gt; tag.
        /// </summary>
        [Serializable]
        private class StoredColorTag
        {
            public string Tag;
            /// <summary>
            /// Set the first time the reveal loop reaches the tag, so its text is inserted or its
            /// flash fired only once.
            /// </summary>
            public bool TagInserted;
            /// <summary>
            /// Position in _currLineText after the [[...]] markers have been removed; the reveal
            /// loop acts on the tag once the current character index reaches it.
            /// </summary>
            public int TagStartIndex = -1;
            /// <summary>
            /// Index of the matching &lt;/color&gt; in _currLineText, or -1 for tags with no
            /// closing part, which the loop drops as soon as it reaches them.
            /// </summary>
            public int TagEndIndex = -1;
        }

        /// <summary>
        /// If autosizing the full line picks a font size below this, the conversation window is
        /// expanded before the size is fixed.
        /// </summary>
        private const float cAutoResizeFontSizeMinimum = 21f;

        /// <summary>
        /// Base reveal rate, scaled by the baseTextSpeed argument and the speed multiplier; at base
        /// 1 and Normal speed this gives 1/30 s per character.
        /// </summary>
        private float cDefaultCharactersPerSecond = 30f;

        /// <summary>
        /// Tags collected for the current line; the reveal loop removes them as it passes them, so
        /// FinishLineDisplay only sees tags not yet reached.
        /// </summary>
        private List<StoredColorTag> _savedColorTags = new List<StoredColorTag> ();

        private Image _portrait;
        private string _currLineText;
        private Coroutine _textDisplayCoroutine;

        /// <summary>
        /// One-shot wait before the next reveal starts; DisplayTextAnim resets it to 0 after
        /// waiting.
        /// </summary>
        private float _lineDisplayDelay;

        /// <summary>
        /// False until DisplayTextAnim has stripped the [[...]] markers, so FinishLineDisplay knows
        /// whether it must strip them itself.
        /// </summary>
        private bool _tagsParsedForLine;

        /// <summary>
        /// When true, DisplayTextAnim replaces every non-Immediate speed with _debugSpeed and
        /// advances _debugSpeed one step, so successive lines cycle through the speeds.
        /// </summary>
        private static bool _debugConvoSpeeds;
        private static ConversationLine.TextSpeed _debugSpeed;

        /// <summary>
        /// Stopping the previous coroutine first keeps two reveals from writing to Content at the
        /// same time.
        /// </summary>
        public void ShowLine(string lineText, Sprite portrait, Color textColor, ConversationLine.TextSpeed textSpeed, float baseTextSpeed, AudioClip characterSoundClip)
        {
            Content.text = "";
            this.gameObject.SetActive(true);
            // The single ellipsis character becomes three periods before any parsing, so all tag
            // indexes refer to the replaced text.
            _currLineText = lineText.Replace("…","...");
            if (_textDisplayCoroutine != null)
            {
                StopCoroutine(_textDisplayCoroutine);
                _textDisplayCoroutine = null;
            }

            _tagsParsedForLine = false;
            // StartCoroutine runs DisplayTextAnim up to its first yield right away, so with no
            // delay the markers are already stripped when this call returns.
            _textDisplayCoroutine = StartCoroutine(DisplayTextAnim(textSpeed, baseTextSpeed, characterSoundClip));

            // The portrait is updated only when a portrait Image is assigned; otherwise the sprite
            // argument is ignored.
            if (_portrait != null)
            {
                _portrait.sprite = portrait;
            }

            Content.color = textColor;             
            if (!HideBGImage)
            {
                BackgroundImage.enabled = true;
            }
            else
            {
                BackgroundImage.enabled = false;
            }
            Content.enabled = true;
        }

        public void HideLine()
        {
            if (_textDisplayCoroutine != null)
            {
                StopCoroutine(_textDisplayCoroutine);
                _textDisplayCoroutine = null;
            }

            Content.text = "";
            BackgroundImage.enabled = false;
            Content.enabled = false;
            this.gameObject.SetActive(false);
        }

        public void SetLineDisplayDelay(float delay)
        {
            _lineDisplayDelay = delay;
        }

        /// <summary>
        /// Stops the reveal and shows the whole line. If the coroutine was stopped during its
        /// delay, before it stripped the markers, this method strips them itself with the same
        /// rules so the shown text has them removed.
        /// </summary>
        public void FinishLineDisplay()
        {
            if (_textDisplayCoroutine != null)
            {
                StopCoroutine(_textDisplayCoroutine);
                _textDisplayCoroutine = null;
            }

            if (!_tagsParsedForLine)
            {
                _savedColorTags.Clear();
                MatchCollection matchCollection = Regex.Matches(_currLineText, "\\[\\[(.*?)\\]\\]");
                if ((matchCollection != null) && matchCollection.Count > 0)
                {
                    for (int i = 0; i < matchCollection.Count; ++i)
                    {
                        StoredColorTag tempTag = new StoredColorTag();
                        tempTag.Tag = matchCollection[i].Value.ToUpper();
                        // IndexOf searches the text that earlier removals already shortened, so
                        // the index is where the following text begins once earlier markers are
                        // gone.
                        tempTag.TagStartIndex = _currLineText.IndexOf(matchCollection[i].Value);
                        int nextCharIndex = tempTag.TagStartIndex + tempTag.Tag.Length;
                        if (_currLineText.Length > nextCharIndex && _currLineText[nextCharIndex] == ' ')
                        {
                            tempTag.Tag += " ";
                        }

                        tempTag.TagEndIndex = -1;
                        _savedColorTags.Add(tempTag);
                        // Example: "[[flash]] Boom" gives tag "[[FLASH]] " at index 0, and
                        // removing its 10 characters leaves "Boom".
                        _currLineText = _currLineText.Remove(tempTag.TagStartIndex, tempTag.Tag.Length);
                    } 
                }
            }

            Content.text = _currLineText;

            // Only unreached markers remain in the list; a plain FLASH marker wins over FLASH N,
            // and at most one flash fires here.
            bool flashN = false;
            bool flash = false;
            foreach (StoredColorTag tag in _savedColorTags)
            {
                // FLASH N is checked first because it also contains FLASH.
                if (tag.Tag.Contains("FLASH N"))
                {
                    flashN = true;
                }
                else if (tag.Tag.Contains("FLASH"))
                {
                    flash = true;
                }
            }

            if (flash)
            {
                GameManager.instance.Hud.ScreenVFX.TriggerMajorFlashVFX();
            }
            else if (flashN)
            {
                GameManager.instance.Hud.ScreenVFX.TriggerMinorFlashVFX();
            }
        }

        public bool IsTextDisplayAnimActive()
        {
            return (_textDisplayCoroutine != null);
        }

        private IEnumerator DisplayTextAnim(ConversationLine.TextSpeed textSpeed, float baseTextSpeed, AudioClip characterSound)
        {
            // Immediate lines are exempt from the debug override so they still finish in a single
            // step.
            if (_debugConvoSpeeds && textSpeed != ConversationLine.TextSpeed.Immediate)
            {
                textSpeed = _debugSpeed;
            }

            if (_lineDisplayDelay > 0)
            {
                yield return new WaitForSeconds(_lineDisplayDelay);
                _lineDisplayDelay = 0;
            }

            Content.text = "";
            // The list is cleared here as well, so tags left by an interrupted earlier line are
            // dropped before the new ones are added.
            _savedColorTags.Clear();

            // Same stripping rule as FinishLineDisplay: each [[...]] marker, plus one following
            // space, is cut from _currLineText and kept with TagEndIndex -1.
            MatchCollection matchCollection = Regex.Matches(_currLineText, "\\[\\[(.*?)\\]\\]");
            if((matchCollection != null) && matchCollection.Count > 0)
            {
                for(int i = 0; i < matchCollection.Count; ++i)
                {
                    StoredColorTag tempTag = new StoredColorTag();
                    tempTag.Tag = matchCollection[i].Value.ToUpper();
                    tempTag.TagStartIndex = _currLineText.IndexOf(matchCollection[i].Value);
                    int nextCharIndex = tempTag.TagStartIndex + tempTag.Tag.Length;
                    if (_currLineText.Length > nextCharIndex && _currLineText[nextCharIndex] == ' ')
                    {
                        tempTag.Tag += " ";
                    }


                    tempTag.TagEndIndex = -1;
                    _savedColorTags.Add(tempTag);
                    _currLineText = _currLineText.Remove(tempTag.TagStartIndex, tempTag.Tag.Length);
                }
            }

            // From here on FinishLineDisplay must not strip again, because _currLineText no longer
            // holds the markers.
            _tagsParsedForLine = true;

            if (textSpeed != ConversationLine.TextSpeed.Immediate)
            {
                //We do this little workaround to determine if we need to 'expand' our dialog box for a large amount of text
                //we can't just check the length of the tags stripped out text because it wouldn't account for the whitespace which increases the size of the text
                //asking the tmp_text mesh to calculate the text info will force it to tell us if it would add another 'line'
                yield return null; //wait one frame for the text component to update
                // The full line is laid out once with autosizing to read the size TextMeshPro
                // would choose; a size under cAutoResizeFontSizeMinimum means the text is too long
                // for the current window.
                Content.enableAutoSizing = true;
                Content.text = _currLineText;
                Content.ForceMeshUpdate();
                float autoSizeFontSize = Content.fontSize;
                if (autoSizeFontSize < cAutoResizeFontSizeMinimum)
                {
                    GameManager.instance.Hud.GetActiveConversationUI().ExpandConversationWindow();

                    Content.text = "";
                    // A frame passes after expanding so the text is laid out at the new window
                    // size before it is measured again.
                    yield return null;
                    Content.text = _currLineText;
                    Content.ForceMeshUpdate(); //we don't need this check to use the tag info for line expansion, just font size
                    autoSizeFontSize = Content.fontSize;
                }
                // Autosizing is turned off and the measured size pinned so the font does not
                // change while characters appear one by one.
                Content.enableAutoSizing = false;
                Content.fontSize = autoSizeFontSize;

                Content.text = "";
            }

            float timeBetweenCharSounds = 0.06f;
            float timeBetweenChars = 1;
            float speedMultiplier = 1f;
            switch (textSpeed)
            {
                // In debug mode each case sets the speed the next line will use: Normal to Fast,
                // Fast to Fastest, Fastest to Slowest, Slowest to Slow, Slow to Normal.
                case ConversationLine.TextSpeed.Normal:
                    timeBetweenCharSounds = 0.06f;
                    speedMultiplier = 1f;
                    if (_debugConvoSpeeds) {
                        _debugSpeed = ConversationLine.TextSpeed.Fast;
                        Debug.LogWarning("NORM");
                    }
                    break;
                
                case ConversationLine.TextSpeed.Slowest:
                    timeBetweenCharSounds = 0.11f;
                    speedMultiplier = 0.33f;
                    if (_debugConvoSpeeds)
                    {
                        _debugSpeed = ConversationLine.TextSpeed.Slow;
                        Debug.LogWarning("SLOWEST");
                    }
                    break;

                case ConversationLine.TextSpeed.Slow:
                    timeBetweenCharSounds = 0.09f;
                    speedMultiplier = 0.66f;
                    if (_debugConvoSpeeds)
                    {
                        _debugSpeed = ConversationLine.TextSpeed.Normal;
                        Debug.LogWarning("SLOW");
                    }
                    break;

                case ConversationLine.TextSpeed.Fast:
                    timeBetweenCharSounds = 0.045f;
                    speedMultiplier = 2.5f;
                    if (_debugConvoSpeeds)
                    {
                        _debugSpeed = ConversationLine.TextSpeed.Fastest;
                        Debug.LogWarning("FAST");
                    }
                    break;

                case ConversationLine.TextSpeed.Fastest:
                    timeBetweenCharSounds = 0.01f;
                    speedMultiplier = 5f;
                    if (_debugConvoSpeeds)
                    {
                        _debugSpeed = ConversationLine.TextSpeed.Slowest;
                        Debug.LogWarning("FASTEST");
                    }
                    break;

                case ConversationLine.TextSpeed.Immediate:
                    // Immediate skips the reveal entirely; FinishLineDisplay shows the stripped
                    // line and fires any flash.
                    FinishLineDisplay();
                    _textDisplayCoroutine = null;
                    yield break;
            }

            //get the character indexes after we've removed our own tags
            List<int> rawCharIndexes = new List<int>();
            // characterInfo[i].index is each visible character's position in the source string, so
            // rich text tags are skipped and the loop below steps over visible characters while
            // indexing into the tagged text.
            TMP_TextInfo textInfo = Content.GetTextInfo(_currLineText);
            for (int i = 0; i < textInfo.characterCount; ++i)
            {
                rawCharIndexes.Add(textInfo.characterInfo[i].index);
            }

            //find all color changes after character indexes
            MatchCollection tmpTextColorRegexMatch = Regex.Matches(_currLineText, "(<color=.*?>)");
            if ((tmpTextColorRegexMatch != null) && tmpTextColorRegexMatch.Count > 0)
            {
                for (int i = 0; i < tmpTextColorRegexMatch.Count; ++i)
                {
                    StoredColorTag tempTag = new StoredColorTag();
                    tempTag.Tag = tmpTextColorRegexMatch[i].Value;
                    tempTag.TagStartIndex = tmpTextColorRegexMatch[i].Index;
                    // TagEndIndex is the first </color> after the opening tag; if there is none,
                    // IndexOf gives -1 and the tag is handled like a self-closing one.
                    tempTag.TagEndIndex = _currLineText.IndexOf("</color>", tempTag.TagStartIndex);
                    _savedColorTags.Add(tempTag);
                }
            }

            //Find all breaks
            MatchCollection tmpTextLineBreakMatch = Regex.Matches(_currLineText, "(<br>)");
            if ((tmpTextLineBreakMatch != null) && tmpTextLineBreakMatch.Count > 0)
            {
                for(int i = 0; i < tmpTextLineBreakMatch.Count; ++i)
                {
                    StoredColorTag tempTag = new StoredColorTag();
                    tempTag.Tag = tmpTextLineBreakMatch[i].Value;
                    tempTag.TagStartIndex = tmpTextLineBreakMatch[i].Index;
                    tempTag.TagEndIndex = -1;
                    _savedColorTags.Add(tempTag);
                }
            }

            // All color and <br> tags are removed up front; the loop reinserts each at its stored
            // index when reached, rebuilding _currLineText from the start so charIndex keeps
            // pointing at the same character.
            string strippedLineText = _currLineText.Replace("</color>", "");

            foreach (StoredColorTag tag in _savedColorTags)
            {
                strippedLineText = strippedLineText.Replace(tag.Tag, "");
            }

            // Example: baseTextSpeed 1 and Fast give 30 * 1 * 2.5 = 75 characters per second, so
            // about 0.013 s between characters.
            timeBetweenChars = cDefaultCharactersPerSecond * baseTextSpeed * speedMultiplier;
            timeBetweenChars = 1f / timeBetweenChars;
            // The whole text is laid out but fully transparent, so words keep their final
            // positions and line wrapping while they are revealed.
            Content.text = "<alpha=#00>" + strippedLineText;
            bool colorTagActive = false;
            float timeInLoop = 0;
            bool playedCharacterSound = false;
            float characterSoundTimeout = 0;
            for (int i = 0; i < rawCharIndexes.Count; ++i)
            {
                int charIndex = rawCharIndexes[i];
                // Tags to drop are gathered here and removed after the foreach, since the list
                // cannot change while it is being enumerated.
                List<StoredColorTag> removalTags = new List<StoredColorTag>();

                //color our characters when we come to a color tag
                foreach (StoredColorTag tag in _savedColorTags)
                {
                    // Every tag at or before the current character is handled, so several tags at
                    // the same index are all applied in one step.
                    if (tag.TagStartIndex <= charIndex)
                    {
                        //for scripted flashes when the tmp_text/binding is an inline rich text field, we must use the text color hack by doing this...
                        if (!tag.TagInserted)
                        {
                            tag.TagInserted = true;
                            bool doInsert = true;
                            if (tag.Tag.Contains("FLASH N"))
                            {
                                GameManager.instance.Hud.ScreenVFX.TriggerMinorFlashVFX();
                                doInsert = false;
                            }
                            else if (tag.Tag.Contains("FLASH"))
                            {
                                GameManager.instance.Hud.ScreenVFX.TriggerMajorFlashVFX();
                                doInsert = false;
                            }

                            if (doInsert)
                            {
                                strippedLineText = strippedLineText.Insert(tag.TagStartIndex, tag.Tag);
                                colorTagActive = true;
                            }
                        }

                        if (tag.TagEndIndex == -1)
                        {
                            //self closing tag (we assume it's a line break), turn off color right now
                            colorTagActive = false;
                            removalTags.Add(tag);

                            //also if it's a line break, skip the appropriate amount of characters (a flash is not in the text)
                            if (!tag.Tag.Contains("FLASH"))
                            {
                                i += tag.Tag.Length;
                            }
                        }
                        else if (tag.TagEndIndex <= charIndex)
                        {
                            //close our open color tag right at this moment
                            strippedLineText = strippedLineText.Insert(tag.TagEndIndex, "</color>");
                            colorTagActive = false;
                            removalTags.Add(tag);
                        }
                    }
                }

                foreach (StoredColorTag removalTag in removalTags)
                {
                    _savedColorTags.Remove(removalTag);
                }

                //if we still have an active color tag, generate our text mesh wrapped in a color tag and then set alpha on the indexes at the end. otherwise just set index at current char
                if (colorTagActive)
                {
                    // Example: with a color open and charIndex 10, the string becomes the first 10
                    // characters, then </color><alpha=#00>, then the rest, so the visible part
                    // stays colored and the remainder stays hidden.
                    Content.text = strippedLineText.Insert(charIndex, "</color><alpha=#00>");
                }
                else
                {
                    // Past the end of the rebuilt text nothing more can be revealed, so the loop
                    // stops early.
                    if (strippedLineText.Length > charIndex)
                    {
                        Content.text = strippedLineText.Insert(charIndex, "<alpha=#00>");
                    }
                    else
                    {
                        break;
                    }
                }
                
                // The voice clip plays at most once per wait and no sooner than
                // timeBetweenCharSounds after the last play, for example every 0.06 s at Normal.
                if (characterSound != null && !playedCharacterSound && characterSoundTimeout <= Time.time)
                {
                    playedCharacterSound = true;
                    GameManager.instance.PlayWorldSound(characterSound, "Talk");
                    characterSoundTimeout = Time.time + timeBetweenCharSounds;
                }
                
                // Slow rates wait the full interval for each character; fast rates show several
                // characters per frame. Example: Fastest at base 1 gives about 0.0067 s; at 60 fps
                // (deltaTime about 0.0167) the sum passes one frame after three characters, so
                // about three appear per frame.
                if (timeBetweenChars > Time.deltaTime)
                {
                    yield return new WaitForSeconds(timeBetweenChars);
                    timeInLoop = 0;
                    playedCharacterSound = false;
                }
                else
                {
                    timeInLoop += timeBetweenChars;
                    if (timeInLoop > Time.deltaTime)
                    {
                        timeInLoop = 0;
                        playedCharacterSound = false;
                        yield return null;
                    }
                }
            }

            // Restores the full tagged line so any characters the loop skipped or stopped before
            // become visible.
            Content.text = _currLineText;
            
            // Clearing the handle makes IsTextDisplayAnimActive return false.
            _textDisplayCoroutine = null;
        }
    }
}
