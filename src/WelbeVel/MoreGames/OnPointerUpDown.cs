/*
 * Forwards pointer press and release on this UI object to two UnityEvents assigned in the
 * inspector, so other components can react without code.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace WelbeVel.MoreGames
{
    public class OnPointerUpDown : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public UnityEngine.Events.UnityEvent PointerDownEvent;
        public UnityEngine.Events.UnityEvent PointerUpEvent;

        public void OnPointerDown(PointerEventData eventData)
        {
            // An unassigned event is skipped.
            if (PointerDownEvent != null)
            {
                PointerDownEvent.Invoke();
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (PointerUpEvent != null)
            {
                PointerUpEvent.Invoke();
            }
        }
    }
}
