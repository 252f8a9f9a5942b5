/*
 * A typewriter-style dialogue box. Entries of a DialogueSequence are shown one at a time, and a
 * coroutine that restarts itself after each tick reveals one more character every TextRate seconds
 * of real time, or TextCommaRate before a comma. Each redraw writes the revealed part followed by
 * the rest of the entry inside a color tag. For rich text, tags still open at the cut point are
 * closed using RichTextReader elements. OnClick first skips to the end of the entry, then moves to
 * the next entry, then closes. A static Instance lets the static ShowDialogue be called from
 * anywhere, and CloseDialogue hands control back through OnDialogueComplete.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace WelbeVel.UI
{
    public class DialogueText : MonoBehaviour
    {
        // =======================================  INSTANCE ============================================
        public static DialogueText Instance;

        // ======================================  EVENTS  ===========================================
        public Action OnDialogueComplete;

        // =================================  SERIALIZED FIELDS (PROTECTED) ===========================
        [SerializeField]
        protected Text Name;

        [SerializeField]
        protected Text Text;

        [SerializeField]
        protected Image characterImage;

        [SerializeField]
        protected float TextRate = 0.02f;

        [SerializeField]
        protected GameObject TextboxPanel;

        [SerializeField]
        protected GameObject textCompleteIcon;

        [SerializeField]
        protected GameObject NameObject;

        // -------------------------------------  PROTECTED VARIABLES -----------------------------------

        protected DialogueSequence currentDialogue;

        protected int currentIndex;

        /// <summary>
        /// currentIndex counts characters of the tagged Text and jumps over tags in
        /// FindRichTextElement. This index counts characters of NoRichText one per tick, so the two
        /// differ once a tag has been passed.
        /// </summary>
        protected int currenNoRichTextIndex;

        protected int currentDialogueIndex;

        /// <summary>
        /// Set when an entry that is not the last has fully appeared; the next OnClick moves to the
        /// next entry.
        /// </summary>
        protected bool newDialogueAvailable;

        /// <summary>
        /// Set when the last entry has fully appeared; the next OnClick closes the dialogue.
        /// </summary>
        protected bool textComplete;

        protected bool dialogueActive;

        protected bool hasComma;

        protected float TextCommaRate = 0.3f;

        /// <summary>
        /// Elements whose opening tag has been revealed and whose span still covers the reveal
        /// position. Their closing tags are appended after the visible text.
        /// </summary>
        protected List<RichTextReader.Element> _activeElements = new List<RichTextReader.Element>();

        // -------------------------------------  PUBLIC STATIC METHODS ---------------------------------

        public static void ShowDialogue(DialogueData dialogueData, DialogueData.WordReplace[] wordReplace = null, Action onDialogueComplete = null)
        {
            // With no data or no instance, the callback runs at once instead of waiting for a
            // close.
            if (dialogueData != null && Instance != null)
            {
                Instance.ShowDialogue(dialogueData.ToDialogueSequence(wordReplace));
                if (onDialogueComplete != null)
                {
                    // ShowDialogue does not clear OnDialogueComplete, so callbacks from an earlier
                    // dialogue that this one replaced stay attached and run together at the next
                    // close.
                    Instance.OnDialogueComplete += onDialogueComplete;
                }
            }
            else if (onDialogueComplete != null)
            {
                onDialogueComplete();
            }
        }

        // -------------------------------------   PUBLIC METHODS  -------------------------------------
        public virtual void ShowDialogue(DialogueSequence newDialogue)
        {
            // Stops the reveal coroutine of any previous dialogue before its indices are reset.
            StopAllCoroutines();
            currentDialogue = newDialogue;
            currentDialogueIndex = 0;
            currentIndex = 0;
            if (TextboxPanel != null)
            {
                TextboxPanel.SetActive(true);
            }

            StartDialogueSequence();

            // CloseDialogue unregisters with the same number, 10.
            EscapeHandler.Instance.Register(10, CloseDialogue);
        }

        // ===============================  PROTECTED METHODS  ========================================
        protected virtual void Awake()
        {
            // A second instance destroys its own object and returns, so the first one stays
            // Instance.
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            TextboxPanel.SetActive(false);
        }

        protected virtual void OnEnable()
        {
            // Coroutines stop when the GameObject is deactivated, so re-enabling it resumes an
            // unfinished reveal from the current position. A reveal that already finished is left
            // alone.
            if (dialogueActive && !textComplete && !newDialogueAvailable)
            {
                StartCoroutine(AnimateTextCoroutine());
            }
        }

        protected virtual void StartDialogueSequence()
        {
            dialogueActive = false;
            currentDialogueIndex = 0;
            textComplete = false;
            if (textCompleteIcon != null)
            {
                textCompleteIcon.SetActive(false);
            }

            if (characterImage != null)
            {
                // Reads entry 0, so Dialogues needs at least one entry. SetDialogue below sets the
                // same fields again for currentDialogueIndex, which is 0 at this point.
                characterImage.enabled = currentDialogue.Dialogues[0].Sprite != null;
                characterImage.sprite = currentDialogue.Dialogues[0].Sprite;
            }

            Text.text = string.Empty;
            if (Name != null)
            {
                Name.text = currentDialogue.Dialogues[0].Name;
            }

            if (NameObject != null)
            {
                NameObject.SetActive(Name.text != string.Empty);
            }

            dialogueActive = true;

            SetDialogue();
        }

        protected virtual void SetDialogue()
        {
            if (textCompleteIcon != null)
            {
                textCompleteIcon.SetActive(false);
            }

            // Per-entry reveal state starts over, so each entry begins hidden and no comma pause
            // is carried over.
            hasComma = false;
            currentIndex = 0;
            currenNoRichTextIndex = 0;
            newDialogueAvailable = false;
            if (characterImage != null)
            {
                characterImage.sprite = currentDialogue.Dialogues[currentDialogueIndex].Sprite;
                characterImage.enabled = characterImage.sprite != null;
            }

            if (Name != null)
            {
                Name.text = currentDialogue.Dialogues[currentDialogueIndex].Name;
            }

            if (NameObject != null && Name != null)
            {
                NameObject.SetActive(Name.text != string.Empty);
            }

            // Draws the entry with nothing revealed yet; the first character appears only after
            // the coroutine's first wait.
            UpdateText();
            StartCoroutine(AnimateTextCoroutine());
        }

        /// <summary>
        /// Moves currentIndex past tag characters and keeps _activeElements in step. For Text
        /// "&lt;b&gt;Hi&lt;/b&gt;" at index 0, the &lt;b&gt; element covers 0 but is not active, so
        /// it is added and the search repeats at 3, just past its '&gt;'. When the index reaches 5,
        /// the closing tag covers it, so the search jumps to 9. There the element no longer covers
        /// the index and is removed.
        /// </summary>
        protected virtual void FindRichTextElement(Dialogue dialogue, int index)
        {
            currentIndex = index;
            var endElement = dialogue.RichTextElement.Find(a => a.InRange(currentIndex));
            bool inList = endElement != null;
            for (int i = 0; i < _activeElements.Count; i++)
            {
                var el = _activeElements[i];
                if (el.End.InRange(index))
                {
                    FindRichTextElement(dialogue, el.End.EndIndex + 1);
                    return;
                }
                else
                {
                    if (endElement != null && endElement == el)
                    {
                        inList = false;
                    }

                    // After RemoveAt the index steps back so the element moved into slot i is checked.
                    if (!el.InRange(index)) _activeElements.RemoveAt(i--);
                }
            }

            if (inList)
            {
                _activeElements.Add(endElement);
                FindRichTextElement(dialogue, endElement.Start.EndIndex + 1);
            }
        }

        protected virtual string TextEndElements()
        {
            string textt = string.Empty;
            // Active tags are closed in reverse order of opening, so [b, i] yields "</i></b>" and
            // nested tags close innermost first.
            for (int i = _activeElements.Count - 1; i >= 0; i--)
            {
                textt += _activeElements[i].EndElementName;
            }
            return textt;
        }

        protected virtual void UpdateText()
        {
            var dialogue = currentDialogue.Dialogues[currentDialogueIndex];
            if (dialogue.RichTextElement != null)
            {
                FindRichTextElement(dialogue, currentIndex);
                // The hidden remainder comes from NoRichText at its own index instead of from
                // Text. The clamps keep both substrings in bounds when an index has passed the end
                // of its string.
                Text.text = dialogue.Text.Substring(0, Mathf.Clamp(currentIndex, 0, dialogue.Text.Length)) + TextEndElements() + "<color=#0000>" + dialogue.NoRichText.Substring(Mathf.Clamp(currenNoRichTextIndex, 0, dialogue.NoRichText.Length)) + "</color>";
            }
            else
            {
                // Without rich-text elements, one index splits Text into its shown and hidden
                // parts, and it must stay within 0..Text.Length because it is not clamped.
                Text.text = dialogue.Text.Substring(0, currentIndex) + "<color=#0000>" + dialogue.Text.Substring(currentIndex) + "</color>";
            }
        }

        protected virtual void TextComplete()
        {
            if (textCompleteIcon != null)
            {
                textCompleteIcon.SetActive(true);
            }

            // If more entries remain, a click moves on; on the last entry the dialogue counts as
            // complete and a click closes it.
            if (currentDialogueIndex < currentDialogue.Dialogues.Length - 1)
            {
                newDialogueAvailable = true;
            }
            else
            {
                textComplete = true;
            }
        }

        protected IEnumerator AnimateTextCoroutine()
        {
            // The wait uses real time, so text keeps appearing while Time.timeScale is zero.
            // hasComma describes the character about to be revealed, so for "a,b" the 0.3 s pause
            // comes just before the comma appears.
            yield return new WaitForSecondsRealtime(hasComma ? TextCommaRate : TextRate);
            currentIndex++;
            currenNoRichTextIndex++;
            UpdateText();
            // After OnClick sets currentIndex to Length - 1, this tick raises it to Length, draws
            // the whole entry and completes it.
            if (currentIndex < currentDialogue.Dialogues[currentDialogueIndex].Text.Length)
            {
                var dialogue = currentDialogue.Dialogues[currentDialogueIndex];
                if (dialogue.RichTextElement != null)
                {
                    hasComma = dialogue.NoRichText[Mathf.Clamp(currenNoRichTextIndex, 0, dialogue.NoRichText.Length)] == ',';
                }
                else
                {
                    hasComma = dialogue.Text[Mathf.Clamp(currenNoRichTextIndex, 0, dialogue.Text.Length)] == ',';
                }
                StartCoroutine(AnimateTextCoroutine());
            }
            else
            {
                TextComplete();
            }
        }

        // ===============================  PUBLIC METHODS  ============================================

        /// <summary>
        /// Called by button Click or by Event.
        /// </summary>
        public virtual void OnClick()
        {
            // Clicks are ignored until StartDialogueSequence has prepared an entry and again after
            // CloseDialogue.
            if (!dialogueActive)
            {
                return;
            }
            if (newDialogueAvailable)
            {
                currentDialogueIndex++;
                SetDialogue();
            }
            else if (textComplete)
            {
                CloseDialogue();
            }
            else
            {
                // Nothing is redrawn here; the running coroutine's next tick adds one and draws
                // the full entry.
                currentIndex = currentDialogue.Dialogues[currentDialogueIndex].Text.Length - 1;
                currenNoRichTextIndex = currentDialogue.Dialogues[currentDialogueIndex].NoRichText.Length - 1;
            }
        }

        /// <summary>
        /// Close the dialogue text out of order.
        /// </summary>
        public virtual void CloseDialogue()
        {
            // Stops the reveal so no later tick writes into the hidden box.
            StopAllCoroutines();
            currentDialogueIndex = 0;
            currentIndex = 0;
            hasComma = false;
            textComplete = false;
            dialogueActive = false;
            TextboxPanel.SetActive(false);

            var onComplete = OnDialogueComplete;
            // Cleared before invoking so each callback runs once per close.
            OnDialogueComplete = null;

            EscapeHandler.Instance.UnRegister(10, false);

            if (onComplete != null)
            {
                // Invoked last, so a callback may open a new dialogue on this box without its
                // state being reset afterwards.
                onComplete();
            }
        }
    }
}
