using UnityEngine;

namespace WelbeVel.Tutorial
{
    /// <summary>
    /// Only the first enter advances the chapter, since triggered is then set true.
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
            {
                triggered = true;
                TutorialManager.NextChapter();
            }
        }

    }
}
