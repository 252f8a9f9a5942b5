/*
 * Offers a rewarded video as an emergency repair. Finishing the ad logs completion, clears
 * LoadInScenes' advertisement flag, repairs the ship through EventManager and closes the menu;
 * declining reports the player as killed.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.Ads;
using WelbeVel.UI;
using WelbeVel.Analytics;

public class EmergencyRepair : MonoBehaviour
{
    public void WatchAd()
    {
        AnalyticsManager.CreateEvent("VideoRewards", "Watch Endless Emergency Repair");
        VideoAdHandler.ShowRewardVideo(OnAdComplete);
    }

    void OnAdComplete()
    {
        AnalyticsManager.CreateEvent("VideoRewards", "Complete Endless Emergency Repair");
        Singleton<LoadInScenes>.Instance.ShowAdvertisement = false;

        EventManager.EmergencyRepairShip();

        MenuManager.Instance.CloseMenu("EmergencyRepair");
    }

    public void Close()
    {
        EventManager.PlayerKilled();
        MenuManager.Instance.CloseMenu("EmergencyRepair");
    }
}
