// Stand-in for the ad mediation handler (AAdsHandler): no ad is ever available; a show request fails at once through the failure events, so no ad reward is granted.
using System;
using UnityEngine;

public class AAdsHandler
{
    public enum BannerPosition
    {
        Top
    }

    private const string NoAd = "No ad available";
    private static AAdsHandler instance;

    static AAdsHandler()
    {
        Engine.OnReset += () => instance = null;
    }

    public static AAdsHandler Instance
    {
        get { return instance ?? (instance = new AAdsHandler()); }
    }

    public event Action<string> OnInterstitialAdHide;
    public event Action<string> OnInterstitialAdShowFailed;
    public event Action<string> OnRewardedVideoAdShow;
    public event Action<string> OnRewardedVideoAdResultComplete;
    public event Action<string> OnRewardedVideoAdShowFailed;

    public bool IsInterstitialAvailable()
    {
        return false;
    }

    public bool IsRewardedVideoAvailable()
    {
        return false;
    }

    public void PreloadInterstitialAd()
    {
    }

    public void PreloadRewardedVideoAd()
    {
    }

    public void ShowBannerAd(BannerPosition position)
    {
    }

    public void HideBannerAd()
    {
    }

    public void ShowInterstitialAd()
    {
        Debug.Log("AAdsHandler: interstitial not shown, " + NoAd);
        Action<string> failed = OnInterstitialAdShowFailed;
        if (failed != null)
        {
            failed(NoAd);
        }
    }

    public void ShowRewardedVideoAds()
    {
        Debug.Log("AAdsHandler: rewarded video not shown, " + NoAd);
        Action<string> failed = OnRewardedVideoAdShowFailed;
        if (failed != null)
        {
            failed(NoAd);
        }
    }
}
