/*
 * Opens the menu named by MenuName one second after Start, and only while the AskedLanguage
 * preference is still 0, then sets it to 1 so later launches skip the popup.
 */
using System.Collections;
using UnityEngine;
using WelbeVel.UI;

public class ShowLanguagePopup : MonoBehaviour
{
    [MenuName]
    public string MenuName;

    private void Start()
    {
        if (PlayerPrefs.GetInt("AskedLanguage", 0) == 0)
        {
            StartCoroutine("LateStart");
        }

    }

    private IEnumerator LateStart()
    {
        WaitForSeconds wfs = new WaitForSeconds(1);
        yield return wfs;

        MenuManager.Instance.OpenMenu(MenuName, false, true);

        PlayerPrefs.SetInt("AskedLanguage", 1);
    }
}
