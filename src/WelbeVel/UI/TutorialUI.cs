using UnityEngine;

namespace WelbeVel.UI
{
    /// <summary>
    /// A screen's own short tutorial: its Steps are shown one at a time, each opened as a menu (so
    /// a TutorialDialogue on it starts), the first time the screen is shown; Next moves on and
    /// after the last step the tutorial counts as seen (PlayerPrefs "TutorialUI_" + TutorialId).
    /// </summary>
    public class TutorialUI : MonoBehaviour
    {
        /// <summary>
        /// Set while the main tutorial runs: no screen tutorial starts meanwhile.
        /// </summary>
        public static bool HideAllTutorials;

        private const string Prefix = "TutorialUI_";
        private const string SkipAllKey = Prefix + "SkipAll";

        public string TutorialId;
        public GameObject[] Steps;

        protected int _step = -1;

        /// <summary>
        /// Marks every screen tutorial as seen.
        /// </summary>
        public static void SkipAllTutorials()
        {
            PlayerPrefs.SetInt(SkipAllKey, 1);
            PlayerPrefs.Save();
        }

        protected bool Seen
        {
            get { return PlayerPrefs.GetInt(SkipAllKey, 0) == 1 || PlayerPrefs.GetInt(Prefix + TutorialId, 0) == 1; }
        }

        protected virtual void Awake()
        {
            if (string.IsNullOrEmpty(TutorialId))
            {
                TutorialId = name;
            }
            if (Steps == null)
            {
                Steps = new GameObject[0];
            }
            foreach (GameObject step in Steps)
            {
                if (step != null) step.SetActive(false);
            }
        }

        protected virtual void OnEnable()
        {
            if (_step < 0 && !HideAllTutorials && !Seen)
            {
                ShowStep(0);
            }
        }

        public void Next()
        {
            if (_step >= 0)
            {
                ShowStep(_step + 1);
            }
        }

        protected void ShowStep(int step)
        {
            if (_step >= 0 && _step < Steps.Length)
            {
                MenuUtilitys.SetMenuActive(Steps[_step], false);
            }
            _step = step;
            if (step >= Steps.Length)
            {
                PlayerPrefs.SetInt(Prefix + TutorialId, 1);
                PlayerPrefs.Save();
                return;
            }
            MenuUtilitys.SetMenuActive(Steps[step], true);
        }
    }
}
