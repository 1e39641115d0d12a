/*
 * Plays Dialog assets line by line in a UI Text element with a typewriter effect, voice blips and
 * an optional animated avatar. StartDialog or Play starts PlayDialog. For each line it applies the
 * actor's look and voice, has ProcessText insert word-wrap newlines and type characters through
 * TypeCharacter, then holds with Wait. The shared skip flag, set by Skip, cuts typing short and
 * ends waits unless the line is unskippable; it is cleared before each line and each wait.
 * Rich-text tags are emitted whole, and the openTags stack closes still-open tags after the
 * partial text so the markup stays balanced while typing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[System.Serializable]
public class DialogLine
{
    public DialogActor actor;
    public bool unskippable;

    /// <summary>
    /// Animator trigger fired as the line starts; empty fires none, and it is used only when the
    /// actor has a controller.
    /// </summary>
    public string trigger = string.Empty;

    [TextArea(4, 10)]
    public string text = string.Empty;

    /// <summary>
    /// Seconds to hold after typing ends; -1 holds until Skip is called on a skippable line.
    /// </summary>
    public float waitBeforeNext = 3f;
}

[RequireComponent(typeof(AudioSource))]
public class DialogController : MonoBehaviour
{
    public bool mute = false;
    public GameObject dialogBox;
    public Animator avatarAnimator;
    public Text textElement;
    public float textSpeed = 20;
    private Font font;

    private AudioSource audioSource;
    /// <summary>
    /// voiceCount cycles modulo this value, so the voice plays on every second letter or digit.
    /// </summary>
    private int maxVoiceCount = 2;

    private Dialog currentDialog = null;
    private string output;
    /// <summary>
    /// Appends a closing tag for every name still on openTags, e.g. output "&lt;b&gt;He" with "b"
    /// open renders as "&lt;b&gt;He&lt;/b&gt;". Stack enumeration runs newest first, so nested tags
    /// close in the right order.
    /// </summary>
    private string Output {
        get { return output; }
        set {
            output = value;
            if (!textElement)
                return;
            textElement.text = output;
            foreach (string openTag in openTags)
                textElement.text += "</" + openTag + ">";
        }
    }

    private float timeBetweenChars;
    private Stack<string> openTags;

    /// <summary>
    /// Set by Skip, cleared by PlayDialog before each line and each wait, and read by ProcessText
    /// and Wait.
    /// </summary>
    private bool skip;
    /// <summary>
    /// The previous typed character; pitch is re-rolled only when the character changes.
    /// </summary>
    private char lastChar;
    private int voiceCount;
    private float randomPitch;

    /// <summary>
    /// openTags is created here, and the Output setter enumerates it, so Output must not be
    /// assigned before Awake runs.
    /// </summary>
    private void Awake() {
        Hide();
        if (textElement) {
            font = textElement.font;
            textElement.text = string.Empty;
        }
        SetTextSpeed(textSpeed);
        openTags = new Stack<string>();

        audioSource = GetComponent<AudioSource>();
    }

    public void Skip() {
        skip = true;
    }

    /// <summary>
    /// Does nothing when mute; otherwise stops any running coroutine on this component so only one
    /// dialog plays at a time.
    /// </summary>
    public void StartDialog(Dialog dialog) {
        if (mute)
            return;
        StopAllCoroutines();
        StartCoroutine(Play(dialog));
    }

    /// <summary>
    /// Yieldable entry that finishes only when the whole dialog has played; it first stops other
    /// coroutines on this component.
    /// </summary>
    public IEnumerator Play(Dialog dialog) {
        StopAllCoroutines();
        yield return StartCoroutine(PlayDialog(dialog));
    }

    private IEnumerator PlayDialog(Dialog dialog) {
        openTags.Clear();

        Show();

        currentDialog = dialog;

        DialogLine line;
        for (int lineNumber = 0; lineNumber < dialog.lines.Length; ++lineNumber) {
            line = dialog.lines[lineNumber];
            // A line without an actor keeps the previous line's avatar, colour, voice and pitch
            // spread.
            if (line.actor) {
                if (avatarAnimator) {
                    if (line.actor.controller) {
                        avatarAnimator.gameObject.SetActive(true);
                        avatarAnimator.runtimeAnimatorController = line.actor.controller;
                        if (line.trigger != string.Empty) {
                            avatarAnimator.SetTrigger(line.trigger);
                        }
                    } else {
                        avatarAnimator.gameObject.SetActive(false);
                    }
                }

                if (textElement)
                    textElement.color = line.actor.textColor;
                audioSource.clip = line.actor.voice;
                randomPitch = line.actor.randomPitch;
            }
            // With lastChar a space, the first letter always gets a fresh pitch. With voiceCount
            // at 0, the first letter moves it to 1 and stays silent, and the second letter wraps
            // it to 0 and plays the voice.
            lastChar = ' ';
            voiceCount = 0;

            // Prevent players from accidentally skipping unskippable dialog
            bool unskippableLine = line.unskippable;
            // Cleared so a press made during the previous wait does not cut this line short.
            skip = false;
            yield return ProcessText(line.text, unskippableLine);

            // Lines with a short wait that were skipped still get a quarter-second pause that
            // cannot itself be skipped; a line that waits until skipped waits for a new skip.
            if (!line.unskippable && skip && line.waitBeforeNext != -1f && line.waitBeforeNext < .25f) {
                // Insert brief pause to weed out accidental key presses 
                // from skipping lines too quickly
                skip = false;
                yield return Wait(0.25f, false);
            } else {
                // Cleared again so the press that ended typing does not also end this wait; a
                // 3-second wait then needs a second press.
                skip = false;
                yield return Wait(line.waitBeforeNext, !unskippableLine);
            }
        }
        // Reached only after the last line's wait; StopDialog does the same cleanup when playback
        // is cut short.
        currentDialog = null;
        Hide();
    }

    public void StopDialog() {
        StopAllCoroutines();
        currentDialog = null;
        Hide();
    }

    public Dialog GetCurrentDialog() {
        return currentDialog;
    }

    /// <summary>
    /// Counts scaled frame time, so a zero timeScale stalls timed waits; a time of -1 loops until
    /// skip is set on a skippable wait.
    /// </summary>
    private IEnumerator Wait(float time, bool skippable) {
        float t = 0f;
        while ((time == -1f || t < time) && !(skippable && skip)) {
            t += Time.deltaTime;
            yield return null;
        }
    }

    private IEnumerator TypeCharacter(char c) {
        yield return TypeCharacter(c, timeBetweenChars);
    }

    private IEnumerator TypeCharacter(char c, float wait) {
        // Only letters and digits sound. Pitch is 1 ± randomPitch, e.g. 0.2 gives a value between
        // 0.8 and 1.2.
        if (audioSource.clip != null && char.IsLetterOrDigit(c)) {
            if (lastChar != c) {
                audioSource.pitch = 1f + (2f * Random.value - 1f) * randomPitch;
            }
            voiceCount = (voiceCount + 1) % maxVoiceCount;
            if (audioSource.clip != null && voiceCount == 0) {
                audioSource.Play();
            }
        }

        Output += c;

        // Whitespace costs one frame instead of the full delay, so spaces and newlines appear
        // almost at once.
        if (char.IsWhiteSpace(c)) {
            yield return null;
        } else {
            yield return new WaitForSeconds(wait);
        }

        lastChar = c;
    }

    // Helper function for word-wrapping
    private IEnumerator ProcessText(string text, bool unskippable) {
        Output = string.Empty;

        // Sum of glyph advances since the last break; the first pass turns a space into a newline
        // when the following word would overflow maxWidth.
        float lineLength = 0;

        // Glyphs must be in the font texture before GetCharacterInfo can report their advance.
        if (font)
            font.RequestCharactersInTexture(text, textElement.fontSize, textElement.fontStyle);

        float maxWidth = 0;
        // A missing text element leaves maxWidth at 0, and with no font every width counts as 0.
        if (textElement)
            maxWidth = textElement.rectTransform.rect.width;

        char[] chars = text.ToCharArray();
        CharacterInfo charInfo = new CharacterInfo();

        // Process newlines
        string processedText = string.Empty;
        char c;
        for (int i = 0; i < chars.Length; ++i) {
            c = chars[i];

            if (font)
                font.GetCharacterInfo(c, out charInfo, textElement.fontSize, textElement.fontStyle);
            // The advance is added before tag handling, so a '<' counts toward lineLength while
            // the rest of its tag does not.
            lineLength += charInfo.advance;

            if (c == '\n') {
                lineLength = 0;
            }

            if (c == '<') {
                processedText += c;
                // Copies the tag through its '>' without measuring it; continue skips the append
                // below because the tag was already written.
                while (i < chars.Length - 2 && c != '>') {
                    c = chars[++i];
                    processedText += c;
                }
                continue;
            }

            // At whitespace, measures the next word up to the following whitespace, leaving out
            // tag contents. For example, lineLength 180 plus a 40-wide word against maxWidth 200
            // turns this space into '\n' and restarts the line at 0.
            if (char.IsWhiteSpace(c)) {
                float wordLength = 0;
                int j = i + 1;
                bool isInTag = false;

                for (; j < chars.Length; ++j) {
                    char other = chars[j];
                    // To ensure consistent float values, need to use GetCharacterInfo() each time.

                    if (!isInTag && other == '<') {
                        // Ignore stuff inside tags, they don't get rendered 
                        // and mess up the string length.
                        isInTag = true;
                    }

                    if (!isInTag) {
                        isInTag = other == '<';
                        if (font)
                            font.GetCharacterInfo(other, out charInfo, textElement.fontSize, textElement.fontStyle);
                        wordLength += charInfo.advance;
                    } else {
                        if (other == '>') {
                            isInTag = false;
                        }
                    }

                    // The whitespace that ends the word is added to wordLength before the loop
                    // stops.
                    if (char.IsWhiteSpace(other))
                        break; // Stop checking length of token if newline or space
                }

                if (lineLength + wordLength > maxWidth) {
                    c = '\n';
                    lineLength = 0;
                }
            }

            processedText += c;
        }

        // Process text (undo stuff  done by UI explicitly)
        chars = processedText.ToCharArray();
        // Second pass: types the wrapped text, emitting whole tags at once and tracking open ones
        // on openTags.
        for (int i = 0; i < chars.Length; ++i) {
            c = chars[i];

            if (c == '<') {
                string tag = string.Empty;
                bool isEndTag = i < chars.Length - 1 && chars[i + 1] == '/';

                // For an end tag, scanning starts past the '/' so tag holds only the name.
                int j = isEndTag ? i + 1 : i;
                for (; j < chars.Length - 1; ) {
                    j += 1;
                    char other = chars[j];
                    if (other == '>' && tag != string.Empty) {
                        // End of tag
                        if (!isEndTag) {
                            // Only the name before '=' is stacked, e.g. "size=20" pushes "size" so
                            // that "</size>" matches it.
                            string tagName = tag.IndexOf("=") == -1 ? tag : tag.Split('=')[0];
                            openTags.Push(tagName);
                        } else if (openTags.Count > 0 && openTags.Peek() == tag) {
                            openTags.Pop();
                        }

                        Output += (isEndTag ? "</" : "<") + tag + ">";
                        i = j;
                        break;
                    }

                    // A '<' that forms no tag before whitespace or another bracket is typed as a
                    // plain character, and scanning resumes right after it.
                    if (char.IsWhiteSpace(other) || other == '<' || other == '>') {
                        // Hit whitespace without an end tag, need to process text as
                        // usual
                        yield return TypeCharacter(c);
                        break;
                    }
                    tag += other;
                }
            } else {
                yield return TypeCharacter(c);

                // On a skip the whole processed text is shown at once; it carries its own tags, so
                // the stack is emptied to add no extra closers.
                if (!unskippable && skip) {
                    openTags.Clear();
                    Output = processedText;
                    break;
                }
            }
        }
    }

    public void SetTextSpeed(float speed) {
        // Speed is characters per second, e.g. 20 gives a 0.05 s delay; a speed of 0 gives an
        // infinite delay.
        timeBetweenChars = 1f / speed;
    }

    /// <summary>
    /// Show and Hide tolerate an unassigned dialogBox and toggle it only when its state differs.
    /// </summary>
    private void Show() {
        if (dialogBox)
            if (!dialogBox.activeInHierarchy)
                dialogBox.SetActive(true);
    }

    private void Hide() {
        if (dialogBox)
            if (dialogBox.activeInHierarchy)
                dialogBox.SetActive(false);
    }
}
