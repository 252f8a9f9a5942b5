/*
 * A menu button whose target menu depends on press strength. On iPhone, Awake adds an
 * iOSForceTouchButton to the button's object and routes its force and regular clicks here. Light
 * or hard presses open _menuToOpenOnForcePress, other presses the menu that MenuId held at Awake,
 * then the base MenuButton handling runs.
 */
using WelbeVel.UI;
using I2.Loc;

public class TreasureMenuButton : MenuButton
{
    [UnityEngine.SerializeField]
    [MenuName]
    private string _menuToOpenOnForcePress;

    bool _isShowingShortMenu;
    private iOSForceTouchButton _forceButton;
    private string _menuToOpenOnRegularPress;


    public override void OnPointerClick()
    {
        if (MenuManager.Instance == null)
        {
            return;
        }

        switch (this.Type)
        {
            case MenuButton.ButtonType.CloseMenu:
                // When the force-press menu is the current one, a CloseMenu button closes that
                // menu instead.
                if(MenuManager.Instance.CurrentMenuName == _menuToOpenOnForcePress)
                {
                    MenuId = _menuToOpenOnForcePress;
                }
                break;
        }
        base.OnPointerClick();
    }

    protected override void Awake()
    {
        base.Awake();

        // Stored before any force press overwrites MenuId, so a later regular press can restore
        // it.
        _menuToOpenOnRegularPress = MenuId;

        if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer && UIButton != null)
        {
            _forceButton = UIButton.gameObject.AddComponent<iOSForceTouchButton>();
            if (_forceButton == null)
            {
                UnityEngine.Debug.LogError("TreasureMenuButton: Missing [iOSForceTouchButton] component !");
                return;
            }
            _forceButton.OnForceClick += OnForceTouch;
            _forceButton.OnClick += OnPointerClick;
        }
    }

    void OnForceTouch(EiOSTouchType touchType)
    {
        if (touchType == EiOSTouchType.Light || touchType == EiOSTouchType.Hard)
        {
            MenuId = _menuToOpenOnForcePress;
        }
        else
        {
            MenuId = _menuToOpenOnRegularPress;
        }

        base.OnPointerClick();
    }
}
