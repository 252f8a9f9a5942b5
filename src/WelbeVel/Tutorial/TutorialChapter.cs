using System;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

namespace WelbeVel.Tutorial
{
    /// <summary>
    /// One tutorial step: helpers to show, an optional start delay, whether Escape may skip it, and
    /// the time scale to use while it is up.
    /// </summary>
    [Serializable]
    public class Chapter
    {
        public string ID;
        public float Delay;
        public GameObject UIHelper;
        public GameObject WorldHelper;
        public bool Skippable;
        public UnityEvent OnActivate;
        public string[] TurnOffByName;
        public string[] TurnOnByName;
        public float TimeScale = 1;
    }

    public class TutorialChapter : MonoBehaviour
    {
        public bool CanPressEscapeToPause = true;
        public bool CompleteMissionOnChapterComplete;
        public Chapter[] chapters;
        public System.Action OnComplete;

        /// <summary>
        /// -1 means no page shown yet; NextPage raises it to 0.
        /// </summary>
        private int curIndex = -1;
        private bool registered = false;
        /// <summary>
        /// -1 never equals a real scale, so the first page always sets Time.timeScale.
        /// </summary>
        private float curTimeScale = -1f;

        public bool TutorialIsActive { get; private set; }

        void OnEnable()
        {
            // Starts again from the first chapter each time the object is enabled.
            curIndex = -1;
            NextPage();
            TutorialManager.OnNextChapter += NextPage;
            TutorialIsActive = true;

            // Escape is taken over from the start so it cannot pause the game during this
            // tutorial.
            if (!CanPressEscapeToPause)
            {
                RegisterEscape();
            }
        }

        /// <summary>
        /// Runs every chapter's activation and UI toggles in order, so the end state matches
        /// finishing the tutorial.
        /// </summary>
        public void Skip()
        {
            foreach (var item in chapters)
            {
                if (item.OnActivate != null) item.OnActivate.Invoke();
                ToggleUI(item);
            }
           
            gameObject.SetActive(false);
        }

        void OnDisable()
        {
            TutorialManager.OnNextChapter -= NextPage;
            TutorialIsActive = false;
            UnRegisterEscape();
        }

        public void NextPage()
        {
            // Hides the current page before moving on.
            if (curIndex >= 0)
                SetPage(false);
            curIndex++;
            if (curIndex < chapters.Length)
            {
                if (chapters[curIndex].Delay == 0)
                {
                    SetPage(true);
                }
                else
                {
                    // A delayed page is shown later through the parameterless SetPage, since
                    // Invoke cannot pass arguments.
                    Invoke("SetPage", chapters[curIndex].Delay);
                    return;
                }
            }
            else
            {
                if (OnComplete != null)
                    OnComplete();
                else
                {
                    TutorialIsActive = false;
                    Debug.LogError("No next page to show and callback is null!");
                }


                if (CompleteMissionOnChapterComplete)
                {
                    // Mission completion waits 1.5 s after the last chapter.
                    DOVirtual.DelayedCall(1.5f, () => { MissionEvents.MissionComplete(); });
                }
            }
        }

        public void OnEscape()
        {
            // Escape on a page that cannot be skipped does nothing; the handler is only released
            // when Escape should go back to pausing.
            if (curIndex < chapters.Length && !chapters[curIndex].Skippable)
            {
                if (CanPressEscapeToPause)
                    UnRegisterEscape();
                return;
            }

            SetPage(false);

            Chapter chp = chapters[curIndex];

            // Skips over each following skippable chapter, applying only its UI toggles and not
            // its OnActivate.
            while (curIndex < chapters.Length && chp.Skippable)
            {
                curIndex++;
                if (curIndex != chapters.Length)
                {
                    chp = chapters[curIndex];
                    ToggleUI(chp);
                }
            }

            if (curIndex == chapters.Length)
            {
                if (OnComplete != null)
                    OnComplete();
                else
                    TutorialIsActive = false;
            }
            else
                SetPage(true);
        }

        void SetPage()
        {
            SetPage(true);
        }

        void SetPage(bool state)
        {
            // Guards the delayed Invoke and calls made after the last chapter.
            if (curIndex >= chapters.Length) return;

            Chapter chp = chapters[curIndex];
            GameObject go = chp.UIHelper;
            GameObject obj = chp.WorldHelper;

            if (go != null)
                    go.SetActive(state);
            if (obj != null)
                    obj.SetActive(state);

            if (chp.Skippable)
            {
                // The handler is released on hide only when Escape may pause; otherwise it stays
                // registered for the whole tutorial.
                if (state) 
                    RegisterEscape();
                else if(CanPressEscapeToPause)
                    UnRegisterEscape();
            }

            if (!state) return;

            // Time.timeScale is written only when the chapter's scale differs from the last one
            // set.
            if (curTimeScale != chp.TimeScale)
            {
                curTimeScale = chp.TimeScale;
                Time.timeScale = curTimeScale;
            }

            if (chp.OnActivate != null) chp.OnActivate.Invoke();
            ToggleUI(chp);
        }

        void ToggleUI(Chapter curChapter)
        {
            if (curChapter == null) return;

            // TurnOffByName and TurnOnByName must not be null; an empty array is fine.
            int count = curChapter.TurnOffByName.Length;
            if (count > 0)
            {
                if (GUIInputController.Instance != null)
                {
                    for (int i = 0; i < count; i++)
                    {
                        GUIInputController.Instance.TurnOffByName(curChapter.TurnOffByName[i]);
                    }
                }
            }

            count = curChapter.TurnOnByName.Length;
            if (count > 0)
            {
                if (GUIInputController.Instance != null)
                {
                    for (int i = 0; i < count; i++)
                    {
                        GUIInputController.Instance.TurnOnByName(curChapter.TurnOnByName[i]);
                    }
                }
            }
        }

        void RegisterEscape()
        {
            // The flag keeps the handler from being registered twice or removed when it was never
            // added.
            if (registered) return;

            Singleton<EscapeHandler>.Instance.Register(EscapeHandler.Type.Chapter, OnEscape);
            registered = true;
        }

        void UnRegisterEscape()
        {
            if (!registered) return;

            Singleton<EscapeHandler>.Instance.UnRegister(EscapeHandler.Type.Chapter, false);
            registered = false;
        }
    }
}
