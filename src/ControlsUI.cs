/*
 * Drives two optional buttons as a pair for choosing the movement-control mode. Awake wires each
 * click to OnMovementControls with its ThrottleType. OnEnable restores the selection from the
 * MovementControls stored on the Account singleton. A click updates both buttons' Selected flags
 * and forwards the choice as an integer to EventManager. OnRotateControls forwards a ControlType
 * to the camera-control setter, but no button here calls it.
 */
using UnityEngine;

public class ControlsUI : MonoBehaviour
{
    public WelbeVel.UI.UIButton WheelsButton, ArrowsButton;

    protected virtual void Awake ()
    {
        if (WheelsButton != null)
        {
            WheelsButton.onClick.AddListener (() => { OnMovementControls (ThrottleType.Wheel); });
        }

        if (ArrowsButton != null)
        {
            ArrowsButton.onClick.AddListener (() => { OnMovementControls (ThrottleType.Arrows); });
        }
    }

    protected virtual void OnEnable ()
    {
        if (WheelsButton != null)
        {
            // Re-read on every enable, so the buttons match the account even if the mode was
            // changed elsewhere while this panel was hidden.
            WheelsButton.Selected = WelbeVel.Singleton <Account>.Instance.MovementControls == ThrottleType.Wheel;
        }

        if (ArrowsButton != null)
        {
            ArrowsButton.Selected = WelbeVel.Singleton <Account>.Instance.MovementControls == ThrottleType.Arrows;
        }
    }

    protected virtual void OnMovementControls (ThrottleType throttleType)
    {
        if (WheelsButton != null)
        {
            WheelsButton.Selected = throttleType == ThrottleType.Wheel;
        }

        if (ArrowsButton != null)
        {
            ArrowsButton.Selected = throttleType == ThrottleType.Arrows;
        }

        // The enum travels as its integer value, so the receiver depends on ThrottleType's
        // numbering.
        EventManager.SetMovementControl ((int)throttleType);
    }

    protected virtual void OnRotateControls (ControlType rotateControls)
    {
        EventManager.SetCameraControl ((int)rotateControls);
    }
}
