/*
 * Turns pointer events on a UI panel into map touch, drag, pinch and release events, and ignores
 * them all while any menu is open. Two touches during a drag send a pinch and set pinching, which
 * blocks single-finger drags until a pointer-up with exactly one touch remaining clears it.
 */
namespace MissionMap
{
    using UnityEngine;
    using UnityEngine.EventSystems;

    public class MissionMapTouchPanel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        private bool pinching;

        private bool disableTouchPanel;


        protected void OnEnable()
        {
            // MenuManager.Instance must exist whenever this component is enabled or disabled.
            WelbeVel.UI.MenuManager.Instance.OnMenuChanged += OnMenuChanged;
        }


        protected void OnDisable()
        {
            WelbeVel.UI.MenuManager.Instance.OnMenuChanged -= OnMenuChanged;
        }


        protected void OnMenuChanged(WelbeVel.UI.MenuInfo menuInfo)
        {
            // Any non-null menu blocks input; a null one restores it.
            disableTouchPanel = menuInfo != null;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (disableTouchPanel) return;

            if (Input.touchCount == 2)
            {
                // Stays set after one finger lifts, so the remaining finger cannot start a drag
                // mid-gesture.
                pinching = true;
                MissionMapEvents.MapPinch(Input.GetTouch(0), Input.GetTouch(1));
            }
            else if (Input.touchCount < 2 && !pinching)
            {
                MissionMapEvents.MapDrag(eventData.position, eventData.delta);
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (disableTouchPanel) return;

            MissionMapEvents.MapTouch(eventData.position);
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (disableTouchPanel) return;

            if (Input.touchCount == 1)
            {
                pinching = false;
            }
            MissionMapEvents.MapRelease(eventData.position);
        }
    }
}
