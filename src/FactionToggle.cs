/*
 * Forwards a faction index to EventManager.FactionChanged, ignoring calls made before the first
 * enable; the flag stays set after disabling.
 */
using WelbeVel.UI;
using UnityEngine;

public class FactionToggle : MonoBehaviour
{
    private UISwitchMenu switchMenu;
    private bool hasInitialized;

    private void OnEnable()
    {
        if (null == switchMenu)
            switchMenu = GetComponent<UISwitchMenu>();
        hasInitialized = true;
    }

    public void ChangeFaction(int faction)
    {
        if (!hasInitialized) return;
        EventManager.FactionChanged(faction);
    }
}
