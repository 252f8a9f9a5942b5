/*
 * One treasure entry in the treasure list, with two buttons: one for the locked state and one for
 * an available map or a found treasure. Awake replaces any click listeners set in the inspector
 * with handlers that raise OnLockedClick or OnTreasureClick, passing this component. A listener
 * such as TreasureInfoUI can then tell which entry was clicked.
 */
using UnityEngine;
using WelbeVel.UI;

public class TreasureButton : MonoBehaviour
{
    public EventManager.GenericDelegate<TreasureButton> OnLockedClick;

    public EventManager.GenericDelegate<TreasureButton> OnTreasureClick;

    public TreasureID TreasureID;

    public UIButton LockedButton;

    public UIButton MapButton;

    public UnityEngine.UI.Image TreasureImage;

    public GameObject TreasureFoundIcon;

    public GameObject SelectedImage;

    private void Awake()
    {
        // Clearing first makes these two handlers the only listeners on each button's onClick.
        LockedButton.onClick.RemoveAllListeners();
        MapButton.onClick.RemoveAllListeners();

        LockedButton.onClick.AddListener(OnLockedButtonClick);
        MapButton.onClick.AddListener(OnTreasureButtonClick);
    }

    private void OnDestroy()
    {
        LockedButton.onClick.RemoveAllListeners();
        MapButton.onClick.RemoveAllListeners();
    }

    private void OnLockedButtonClick()
    {
        if(OnLockedClick != null)
        {
            OnLockedClick(this);
        }
    }

    private void OnTreasureButtonClick()
    {
        if(OnTreasureClick != null)
        {
            OnTreasureClick(this);
        }
    }

}
