/*
 * A dialogue box that runs its own DialogueData, in Start or on every OnEnable depending on
 * dialogueType, and reports through UnityEvents. TextComplete also fires OnTextCompleteEvent once
 * the last entry has fully appeared. CloseDialogue is replaced completely: it only fires
 * OnDialogueCompleteEvent, and the panel, coroutines, flags and escape registration stay as they
 * are. Awake skips the base version, so this box never becomes DialogueText.Instance.
 */
using UnityEngine;
using UnityEngine.Events;

namespace WelbeVel.UI
{
    /// <summary>
    /// Display dialogue text or Dialogue sequence
    /// </summary>
    public class DisplayDialogueText : DialogueText
    {
        [Header("Display Dialogue Text")]
        [SerializeField]
        private DialogueType dialogueType;

        public enum DialogueType
        {
            OnEnable,
            OnStart
        }

        // ===============================  PUBLIC VARIABLES  ===========================================
        public DialogueData Dialogue;

        public UnityEvent OnDialogueCompleteEvent;
        public UnityEvent OnTextCompleteEvent;

        // ===============================  PROTECTED METHODS  ==========================================
        protected override void TextComplete()
        {
            if (textCompleteIcon != null)
            {
                textCompleteIcon.SetActive(true);
            }
            if (currentDialogueIndex < currentDialogue.Dialogues.Length - 1)
            {
                newDialogueAvailable = true;
            }
            else
            {
                if (OnTextCompleteEvent != null)
                {
                    OnTextCompleteEvent.Invoke();
                }
                textComplete = true;
            }
        }

        protected override void Awake()
        {
            if (TextboxPanel != null)
            {
                TextboxPanel.SetActive(false);
            }
        }

        protected virtual void Start()
        {
            if (dialogueType == DialogueType.OnStart)
            {
                // Dialogue must be assigned when dialogueType is OnStart; no word replacements are
                // passed.
                ShowDialogue(Dialogue.ToDialogueSequence(null));
            }
        }

        protected override void OnEnable()
        {
            // base.OnEnable may resume an unfinished reveal, but in OnEnable mode ShowDialogue
            // then stops it and restarts from the first entry.
            base.OnEnable();

            if (dialogueType == DialogueType.OnEnable)
            {
                ShowDialogue(Dialogue.ToDialogueSequence(null));
            }
        }

        // ===============================  PUBLIC METHODS  ============================================
        public override void CloseDialogue()
        {
            if (OnDialogueCompleteEvent != null)
            {
                OnDialogueCompleteEvent.Invoke();
            }
        }
    }
}
