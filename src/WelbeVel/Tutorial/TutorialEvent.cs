/*
 * Maps one configured action onto TutorialMenuManager: open or close a tutorial by ID, continue
 * the tutorial, or close the current menu. TriggerEvent runs the action when the hotkey is
 * pressed, which Update checks every frame, and subclasses also call it from other input.
 */
using DG.Tweening;
using UnityEngine;

namespace WelbeVel.Tutorial
{
    public class TutorialEvent : MonoBehaviour
    {
        [TutorialNameAttribute]
        public string TutorialID;
        public EventType eventType;
        public KeyCode hotkey;
        /// <summary>
        /// Passed to OpenMenu along with saveMenuToHistory; both flags are read only for
        /// OpenTutorial.
        /// </summary>
        public bool closeParentMenu = true;
        public bool saveMenuToHistory = true;

        public enum EventType
        {
            OpenTutorial,
            ContinueTutorial,
            CloseTutorial,
            CloseCurrentTutorial,
        }

        protected virtual void TriggerEvent()
        {
            switch (eventType)
            {
                case EventType.OpenTutorial:
                    TutorialMenuManager.Instance.OpenMenu(TutorialID, closeParentMenu, saveMenuToHistory);
                    break;
                case EventType.ContinueTutorial:
                    TutorialMenuManager.Instance.ContinueTutorial();
                    break;
                case EventType.CloseTutorial:
                    TutorialMenuManager.Instance.CloseMenu(TutorialID);
                    break;
                case EventType.CloseCurrentTutorial:
                    TutorialMenuManager.Instance.CloseCurrentMenu();
                    break;
                default:
                    break;
            }
        }

        public void Update()
        {
            if (Input.GetKeyDown(hotkey))
            {
                TriggerEvent();
            }
        }
    }
}
