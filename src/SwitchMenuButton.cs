/*
 * A menu button that also picks an entry in the menu it opens. After MenuManager.OpenMenu returns,
 * it looks for a UISwitchMenu on the menu's rect and passes it SelectionIndex. The close types go
 * straight to MenuManager, and nothing happens while MenuManager.Instance is null.
 */
using UnityEngine.UI;
using WelbeVel.UI;
using I2.Loc;
using UnityEngine;


public class SwitchMenuButton : MenuButton
{
    [Header("Switch Menu")]
    public int SelectionIndex;

    public override void OnPointerClick()
    {
        if (MenuManager.Instance == null)
        {
            return;
        }

        switch (this.Type)
        {
            case MenuButton.ButtonType.OpenMenu:
                var info = MenuManager.Instance.OpenMenu(this.MenuId, this.CloseParentMenu, this.SaveMenuToHistory);
                if(info != null && info.MenuRect != null)
                {
                    var selection = info.MenuRect.GetComponent<UISwitchMenu>();
                    // A menu without a UISwitchMenu still opens, without a selection change.
                    if(selection != null)
                    {
                        selection.SetSelection(SelectionIndex);
                    }
                }
                break;

            case MenuButton.ButtonType.CloseMenu:
                MenuManager.Instance.CloseMenu(this.MenuId);
                break;

            case MenuButton.ButtonType.CloseAllMenus:
                MenuManager.Instance.CloseAllMenus(this.CloseStartupMenu);
                break;

            case MenuButton.ButtonType.CloseCurrentMenu:
                MenuManager.Instance.CloseCurrentMenu(this.CloseStartupMenu);
                break;
        }

    }

}
