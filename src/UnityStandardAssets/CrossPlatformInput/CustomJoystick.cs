/*
 * Turns pointer drags on a UI element into steering, throttle and brake input for EventManager.
 * Pointer down and drag move stickMovement to the touch, clamped to a circle of radius
 * MovementRange around the joystick's position. UpdateAxes converts that offset into normalised
 * values stored in _horizontal and _vertical, and also fades the directional highlight images.
 * Update publishes those stored values every frame, and pointer up or disabling returns them to
 * zero.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


namespace UnityStandardAssets.CrossPlatformInput
{
    public class CustomJoystick : MonoBehaviour, IPointerUpHandler, IPointerDownHandler, IDragHandler
    {
        public enum AxisOption
        {
            // Options for which axes to use
            Both,   // Use both
            OnlyHorizontal, // Only horizontal
            OnlyVertical // Only vertical
        }

        /// <summary>
        /// Compared against normalised offsets, so 0.1 ignores movement under a tenth of
        /// MovementRange.
        /// </summary>
        public float deadzone;
        public float MovementRange = 100f;
        public AxisOption axesToUse = AxisOption.Both;   // The options for the axes that the still will use
        private Vector3 startPos;           // Starting position of the joystick
        private Vector3 initTouchPos;
        public Transform stickMovement;
        public Color highlightColor = Color.white;

        public bool useHighlights = false;
        //HorizontalHighlights
        public Image highlightUp;
        public Image highlightDown;
        public Image highlightLeft;
        public Image highlightRight;

        private bool useX; // Toggle for using the x axis
        private bool useY; // Toggle for using the Y axis
        public bool invertX;
        public bool invertY;
        private CrossPlatformInputManager.VirtualAxis horizontalVirtualAxis; // Reference to the joystick in the cross platform input
        private CrossPlatformInputManager.VirtualAxis verticalVirtualAxis; // Reference to the joystick in the cross platform input

        protected float _vertical;
        protected float _horizontal;

        void Start()
        {
            // Store the default position for the joystick.
            startPos = transform.position;

            CreateVirtualAxes();
        }

        /// <summary>
        /// Divides the offset from the centre by MovementRange, giving about -1..1 per axis after
        /// clamping. With a range of 100, dragging 50 right gives temp.x = -0.5, so _vertical = 0.5
        /// and highlightRight gets alpha 0.5. Dragging 50 up gives temp.y = 0.5 and _horizontal =
        /// 0.5.
        /// </summary>
        void UpdateAxes(Vector3 value)
        {
            // Update the axes
            Vector3 temp = (startPos - value);
            temp.y = -temp.y;
            temp = temp / MovementRange;

            if (useX)
            {

                if (Mathf.Abs(temp.x) > deadzone)
                    _vertical = invertX ? temp.x : -temp.x;
                else
                    _vertical = 0;

                if (useHighlights)
                {
                    if (highlightLeft != null)
                        highlightLeft.color = new Color(highlightColor.r, highlightColor.g, highlightColor.b, temp.x > 0 ? Math.Abs(temp.x) : 0);

                    if (highlightRight != null)
                        highlightRight.color = new Color(highlightColor.r, highlightColor.g, highlightColor.b, temp.x < 0 ? Math.Abs(temp.x) : 0);
                }
            }

            if (useY)
            {
                if (Mathf.Abs(temp.y) > deadzone)
                    _horizontal = invertY ? -temp.y : temp.y;
                else
                    _horizontal = 0;

                if (useHighlights)
                {
                    if (highlightUp != null)
                        highlightUp.color = new Color(highlightColor.r, highlightColor.g, highlightColor.b, temp.y > 0 ? Math.Abs(temp.y) : 0);

                    if (highlightDown != null)
                        highlightDown.color = new Color(highlightColor.r, highlightColor.g, highlightColor.b, temp.y < 0 ? Mathf.Abs(temp.y) : 0);
                }
            }

        }

        protected void Update()
        {
            // Positive values go to throttle. Zero or negative values go to brake as a positive
            // amount, so an idle stick sends brake 0 every frame. Steering is sent every frame
            // regardless.
            if (_horizontal > 0)
            {
                EventManager.UpdateThrottleInputChanged(_horizontal);
            }
            else
            {
                EventManager.UpdateBrakeInputChanged(-_horizontal);
            }

            EventManager.UpdateSteeringInputChanged(_vertical);
        }

        void CreateVirtualAxes()
        {
            // Each axis is enabled only by Both or its own single-axis option; a disabled axis is
            // never updated and stays zero.
            useX = (axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyHorizontal);
            useY = (axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyVertical);
        }

        public void OnDrag(PointerEventData data)
        {
            Vector3 newPos = Vector3.zero;

            if (useX)
            {
                // The cast to int truncates the offset toward zero, so the stick moves in whole
                // units.
                int intermDeltaX = (int)(data.position.x - startPos.x);
                {
                        newPos.x = intermDeltaX;
                }
            }

            if (useY)
            {
                int intermDeltaY = (int)(data.position.y - startPos.y);
                {
                        newPos.y = intermDeltaY;
                }
            }
            // ClampMagnitude keeps the stick within MovementRange of the centre; a drag 200 right
            // with range 100 places it 100 right.
            stickMovement.position = Vector3.ClampMagnitude(new Vector3(newPos.x, newPos.y, newPos.z), MovementRange) + startPos;
            UpdateAxes(stickMovement.position);
        }

        public void OnPointerUp(PointerEventData data)
        {
            stickMovement.position = startPos;
            UpdateAxes(startPos);
        }

        public void OnPointerDown(PointerEventData data)
        {
            // Re-reads the centre on each press, so it follows any movement of the joystick
            // object.
            startPos = transform.position;
            Vector3 newPos = new Vector2(data.position.x - startPos.x, data.position.y - startPos.y);
            stickMovement.position = Vector3.ClampMagnitude(new Vector3(newPos.x, newPos.y, newPos.z), MovementRange) + startPos;

            UpdateAxes(stickMovement.position);
        }


        /// <summary>
        /// Zeroes the stored input so re-enabling does not resume sending the last values.
        /// </summary>
        void OnDisable()
        {
            _horizontal = 0;
            _vertical = 0;
            if (useX)
            {
            }
            if (useY)
            {
            }
        }
    }
}
