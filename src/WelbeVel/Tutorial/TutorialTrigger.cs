using UnityEngine;

namespace WelbeVel.Tutorial
{
    /// <summary>
    /// Every enter advances the chapter, since triggered stays false.
    /// </summary>
    public class TutorialTrigger : MonoBehaviour
    {
        bool triggered;

        void Awake()
        {
            triggered = false;
        }

        public virtual void OnTriggerEnter()
        {
            if (!triggered)
                TutorialManager.NextChapter();
        }

    }
}
