/*
 * Fires the inherited tutorial event on pointer click, doing nothing while no TutorialMenuManager
 * instance exists.
 */
using UnityEngine;
using UnityEngine.EventSystems;
namespace WelbeVel.Tutorial
{
    public class TutorialButton : TutorialEvent, IPointerClickHandler
    {

        public void OnPointerClick(PointerEventData eventData)
        {
            if (TutorialMenuManager.Instance == null)
            {
                return;
            }
            TriggerEvent();
        }

    }

}
