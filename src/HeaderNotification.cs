/*
 * Shows a badge with the power-up count from PowerUpsManager and hides it at zero, refreshing on
 * each update event while enabled.
 */
using UnityEngine;
using UnityEngine.UI;

using WelbeVel;

public class HeaderNotification : MonoBehaviour
{
    public GameObject Notification;
    public Text Text;

    // Use this for initialization
    private void OnEnable()
    {
        PowerUpsManager.OnPowerUpsUpdated += OnPowerUpsUpdated;
        // Called once right away so the badge is correct on enable, not only after the next event.
        OnPowerUpsUpdated();
    }

    private void OnDisable()
    {
        PowerUpsManager.OnPowerUpsUpdated -= OnPowerUpsUpdated;
    }

    private void OnPowerUpsUpdated()
    {
        var amm = Singleton<PowerUpsManager>.Instance.GetPowerUpsCount();
        if (amm > 0)
        {
            Notification.SetActive(true);
            Text.text = amm.ToString();
        }
        else
        {
            Notification.SetActive(false);
        }
    }
}
