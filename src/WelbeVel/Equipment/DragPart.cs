/*
 * A drag icon that follows the pointer while it is active and counts overlapping 2D triggers to
 * report whether it is over a slot. BeginDrag moves it to the pointer and activates it, Drag moves
 * it, and EndDrag deactivates it. Disabling it restores DefaultSprite.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace WelbeVel.Equipment
{
    public class DragPart : MonoBehaviour
    {
        public Image Icon;
        public Sprite DefaultSprite;
        RectTransform _dragRect;
        int counter;
        /// <summary>
        /// Enter adds one and exit subtracts one, so this is true while at least one trigger still
        /// overlaps.
        /// </summary>
        public bool TouchingSlot { get { return counter > 0; } }

        void Awake()
        {
            if (_dragRect == null)
            {
                _dragRect = GetComponent<RectTransform>();
            }
        }

        void OnDisable()
        {
            if (DefaultSprite != null)
            {
                Icon.sprite = DefaultSprite;
            }
        }

        public void UpdateItem(ItemData data)
        {
            Icon.sprite = data.Icon;
        }

        public void BeginDrag(PointerEventData eventData)
        {
            // Unity does not run Awake on an object that starts inactive, so the rect may not be
            // fetched yet at this point.
            if (_dragRect == null)
            {
                _dragRect = GetComponent<RectTransform>();
            }
            // Only x and y follow the pointer; z keeps its current value.
            _dragRect.position = new Vector3(eventData.position.x, eventData.position.y, _dragRect.position.z);
            gameObject.SetActive(true);
        }
        public void EndDrag(PointerEventData eventData = null)
        {
            gameObject.SetActive(false);
        }
        public void Drag(PointerEventData eventData)
        {
            // Relies on _dragRect already being set by Awake or BeginDrag.
            _dragRect.position = new Vector3(eventData.position.x, eventData.position.y, _dragRect.position.z);
        }

        public virtual void OnTriggerEnter2D(Collider2D col)
        {
            counter++;
        }

        public virtual void OnTriggerExit2D(Collider2D col)
        {
            counter--;
        }
    }
}
