/*
 * When its menu opens, shows its dialogue on the shared DialogueText box. Once that box closes, or
 * at once if there is no box or no data, it advances the parent TutorialUI and fires OnComplete.
 */
using UnityEngine;
using UnityEngine.Events;
using WelbeVel.UI;

namespace WelbeVel.UI
{
    public class TutorialDialogue : MonoBehaviour, IMenuOpen
    {
        public DialogueData Dialogue;

        public UnityEvent OnComplete;

        protected TutorialUI _tutorialUI;

        public virtual void MenuOpen()
        {
            DialogueText.ShowDialogue(Dialogue, null, OnDialogueComplete);
        }

        protected virtual void OnDialogueComplete()
        {
            // The parent TutorialUI is found on first use and cached. If none is found, the lookup
            // is tried again next time and only OnComplete runs.
            if (_tutorialUI == null)
            {
                _tutorialUI = GetComponentInParent<TutorialUI>();
            }
            if (_tutorialUI != null)
            {
                _tutorialUI.Next();
            }

            if (OnComplete != null)
            {
                OnComplete.Invoke();
            }
        }
    }
}
