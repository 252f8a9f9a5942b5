/*
 * Shows the camera control mode and cycles through the modes. Start asks EventManager for the
 * stored mode and shows its name; SwitchControls moves to the next defined ControlType value,
 * wrapping to 0, shows it and hands it back to EventManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControlPicker : MonoBehaviour
{
    private ControlType rotateControlInput;
    private int index = 0;
    public Text buttonText;

    void Start()
    {
        EventManager.GetCameraControl((control) => { SetControlType(control); } );
    }

    void SetControlType(int control)
    {
        rotateControlInput = (ControlType)control;
        index = control;

        switch (rotateControlInput)
        {
            case ControlType.Tilt:
                break;
            case ControlType.Touch:
                break;
        }
        buttonText.text = rotateControlInput.ToString();
    }

    public void SwitchControls()
    {
        index += 1;
        // IsDefined checks the raw integer against the enum's values, so stepping past the last
        // value goes back to 0.
        if (!System.Enum.IsDefined(typeof(ControlType), index))
        {
            index = 0;
        }
        SetControlType(index);
        EventManager.SetCameraControl(index);
    }
}
