/*
 * On start, opens the named popup once for accounts without NoAds, then stores a flag in
 * SecurePlayerPrefs so later starts skip it.
 */
using UnityEngine;
using WelbeVel.UI;

public class AdsEnabledPopup : MonoBehaviour {

    [MenuName]
    public string PopupName;

    void Start() {
        if (!Account.Instance.NoAds && SecurePlayerPrefs.GetInt("AdsMessage", 0) == 0)
        {
            MenuManager.Instance.OpenMenu(PopupName);

            // Set flag to not show again
            SecurePlayerPrefs.SetInt("AdsMessage", 1);
        }
    }
}
