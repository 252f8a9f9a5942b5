/*
 * A menu upgrade screen. On Awake it writes the localized "General/Tier" label and a tier number
 * into a text field, and its back button closes the menu by its id.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.UI;

public class UpgradeInfo : WelbeVel.Hub.HubMenuUpgrade
{
    public static readonly string UPGRADE_INFO_MENU_ID = "UpgradeInfo";

    [SerializeField]
    private Text _tierText;

    private void Awake()
    {
        var sb = string.Empty;
        if (_menuData != null)
        {
            var lvl = _menuData.GetLevel();
            sb += I2.Loc.ScriptLocalization.Get("General/Tier");
            // Levels count from zero and tiers from one, so level 0 shows as "Tier 1". With no
            // menu data the text is left empty.
            sb += " " + (lvl + 1);
        }

        _tierText.text = sb;
    }
    protected override void OnClickBackButton()
    {
        MenuManager.Instance.CloseMenu(UPGRADE_INFO_MENU_ID);
    }
}
