/*
 * Plays a rewarded video when the UIButton on the same object is clicked. It logs analytics at the
 * start and on completion, then invokes OnAdFinished for handlers set in the inspector.
 */
using UnityEngine;
using UnityEngine.Events;
using WelbeVel.Ads;
using WelbeVel.Analytics;
using WelbeVel.UI;

[RequireComponent(typeof(UIButton))]
public class WatchAdButton : MonoBehaviour
{
    public UnityEvent OnAdFinished;

    protected UIButton _button;

    protected void Awake()
    {
        _button = GetComponent<UIButton>();
        _button.onClick.AddListener(Onclick);
    }

    protected void Onclick()
    {
        AnalyticsManager.CreateEvent("VideoRewards", "Watch Resupply Shop in the shop");
        // AdFinished is passed as the callback, so completion handling waits on VideoAdHandler
        // calling it.
        VideoAdHandler.ShowRewardVideo(AdFinished);
    }

    protected void AdFinished()
    {
        AnalyticsManager.CreateEvent("VideoRewards", "Complete Resupply Shop in the shop");

        if (OnAdFinished != null)
            OnAdFinished.Invoke();
    }
}
