/*
 * Shows the win or fail screen object when EventManager raises the matching event, and listens
 * only while enabled.
 */
using UnityEngine;
using WelbeVel;

public class MissionEndScreenHandler : MonoBehaviour
{
    public GameObject WinScreen;
    public GameObject FailScreen;

    #region Event methods
    private void OnEnable()
    {
        EventManager.OnShowWinScreen += EventManager_OnShowWinScreen;
        EventManager.OnShowFailScreen += EventManager_OnShowFailScreen;
    }

    private void OnDisable()
    {
        EventManager.OnShowWinScreen -= EventManager_OnShowWinScreen;
        EventManager.OnShowFailScreen -= EventManager_OnShowFailScreen;
    }
    #endregion

    private void EventManager_OnShowWinScreen()
    {
        Debug.Log("Show Win Screen!");

        WinScreen.SetActive(true);
    }

    private void EventManager_OnShowFailScreen()
    {
        // Only activates the screen; no subscriber here ever hides it again.
        FailScreen.SetActive(true);
    }
}
