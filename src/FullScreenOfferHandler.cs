/*
 * Counts player events (battle won, battle lost, session start, return to hub) and persists the
 * counts as XML in secure player prefs. On every third occurrence of an event type it tries to
 * show a full-screen offer. The offer is chosen by that type's remote config value, or by a
 * round-robin list when the value is 0 or missing. A cooldown in real seconds, read from remote
 * config, spaces out offers. When DefaultOffer is set, offer close and unavailable callbacks clear
 * or redirect the offerActive flag, which blocks further offers while one is open.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;
using WelbeVel.IAP.Products;
using WelbeVel.IAP.SpecialOffers.UI;
using WelbeVel.RemoteConfig;
using WelbeVel.Serialize;
using SimpleSingleton = WelbeVel.Singleton<FullScreenOfferHandler>;

public class FullScreenOfferHandler : SimpleSingleton
{
    /// <summary>
    /// Each value's integer is used as an index into ConfigObjects and as a key in PlayerBehaviour,
    /// so ConfigObjects needs at least NumberOfTypes entries. NumberOfTypes only supplies the
    /// count.
    /// </summary>
    public enum BehaviourType
    {
        BattleWon    = 0,
        BattleLost   = 1,
        SessionStart = 2,
        ReturnToHub  = 3,
        NumberOfTypes
    }

    public RemoteConfigObject FullScreenOfferState;
    public RemoteConfigObject FullScreenOfferCooldown;

    [Header("BehaviourType is used as the index")]
    public RemoteConfigObject[] ConfigObjects;

    [Header("The Remote Config value is used as the index")]
    public GameObject[] Offers;

    [Header("The offer to present when the current fixed offer is purchased/unavailable")]
    public GameObject DefaultOffer;

    /// <summary>
    /// Per-type event counters. They are loaded in Ini, saved after every logged event and reset to
    /// 0 when an offer is triggered.
    /// </summary>
    private Dictionary<BehaviourType, int> PlayerBehaviour;

    bool sessionStarted;
    bool offerActive;

    Action SessionStart;

    /// <summary>
    /// -1 marks that no offer has been attempted yet this run, which bypasses the cooldown check.
    /// </summary>
    float lastShownTime = -1;
    /// <summary>
    /// Cooldown in seconds. Start replaces it with the remote config value once that validates.
    /// </summary>
    int   adCooldown    = 600;

    /// <summary>
    /// Offers indices used in turn when the config value is 0. The current position is stored in
    /// player prefs under FullScreenOfferRandomIndex.
    /// </summary>
    int[] randomOrder = new int[] { 10, 9, 8, 6, 5, 7, 4 };

    protected override void Ini()
    {
        SessionStart = () => { LogBehaviour(BehaviourType.SessionStart); };
        EventManager.OnMissionWon  += () => LogBehaviour(BehaviourType.BattleWon);
        EventManager.OnMissionLost += () => LogBehaviour(BehaviourType.BattleLost);
        EventManager.OnSessionStart += () => LogBehaviour(BehaviourType.SessionStart);
        EventManager.OnReturnToHub  += () => LogBehaviour(BehaviourType.ReturnToHub);

        // Close and unavailable callbacks are hooked up only when a fallback offer exists.
        // Otherwise offerActive never becomes true, see ShowFullScreenOffer.
        if (DefaultOffer != null)
        {
            int count = Offers.Length;
            for (int i = 0; i < count; i++)
            {
                var offerObj = Offers[i];
                if ((offerObj) != null)
                {
                    var offer = offerObj.GetComponent<IAPButtonFullScreenOffer>();
                    if (offer != null)
                    {
                        offer.OnAlreadyPurchasedOrUnavailable = ShowDefaultOffer;
                        offer.OnClose                         = OfferClosed;
                    }
                }
            }
        }

        Load();
    }

    private void Start()
    {
        int count = ConfigObjects.Length;
        FullScreenOfferState.OnValidate();
        // The remote value arrives boxed as a long, so it must be unboxed as long before narrowing
        // to int.
        FullScreenOfferCooldown.OnValidate((value) => { adCooldown = (int)(long)value; });
        for (int i = 0; i < count; i++)
        {
            ConfigObjects[i].OnValidate();
        }
    }

    public void LogBehaviour(BehaviourType type)
    {
        // While the offer-state config is active, events are neither counted nor saved.
        if (FullScreenOfferState.IsActive)
        {
            return;
        }

        // The local copy tracks the incremented count, e.g. a stored 2 becomes 3, which reaches
        // the threshold, shows an offer and resets the counter to 0.
        int value = PlayerBehaviour[type];
        value++;
        PlayerBehaviour[type]++;

        if (value >= 3)
        {
            // The event type's integer picks the ConfigObjects entry.
            ShowFullScreenOffer((int) type);
            PlayerBehaviour[type] = 0;
        }
        
        Save();
    }

    void ShowDefaultOffer()
    {
        DefaultOffer.SetActive(true);
        offerActive = true;
    }

    void OfferClosed()
    {
        offerActive = false;
    }

    void ShowFullScreenOffer(int index)
    {
        if (offerActive)
        {
            return;
        }
        // The offer is shown only if none has been attempted yet or more than adCooldown real
        // seconds have passed. realtimeSinceStartup ignores time scale.
        if (lastShownTime == -1 || Time.realtimeSinceStartup - lastShownTime > adCooldown)
        {
            var configData = ConfigObjects[index];
            long cfgVal    = 0;
            int  indexVal  = 0;
            if (configData.ConfigValue != null)
            {
                cfgVal   = (long)configData.ConfigValue;
                // Config values are 1-based: a value of 3 selects Offers[2].
                indexVal = (int)(cfgVal - 1);
            }

            if (cfgVal == 0)
            {
                // A cfg value of 0 means select a random offer to show in a round robin fashion.
                int lastIndex = PlayerPrefs.GetInt("FullScreenOfferRandomIndex", 0);
                // Advances the stored position and wraps to 0 after the last entry. With 7
                // entries, position 6 is used and 0 is stored for next time.
                PlayerPrefs.SetInt("FullScreenOfferRandomIndex", lastIndex + 1 < randomOrder.Length ? lastIndex + 1 : 0);
                indexVal = randomOrder[lastIndex];
            }

            if (Offers.Length <= indexVal || Offers[indexVal] == null)
            {
                Debug.LogError("Backend wants to show Fullscreen offer: " + indexVal + ", but no offer has been set up");
            }
            else
            {
                Offers[indexVal].SetActive(true);
                // Close callbacks are wired only when a default offer exists.
                offerActive = DefaultOffer != null;
            }

            // The time is recorded even when no offer object could be shown.
            lastShownTime = Time.realtimeSinceStartup;
        }
    }

    void Save()
    {
        SecurePlayerPrefs.SetString("PlayerBehaviour", SerializeToString.XmlSerializeToString(PlayerBehaviour));
    }

    void Load()
    {
        // Falls back to a zero-filled dictionary when the stored XML yields null, e.g. on first
        // run.
        PlayerBehaviour = SerializeToString.XmlDeserializeFromString<Dictionary<BehaviourType, int>>(SecurePlayerPrefs.GetString("PlayerBehaviour", String.Empty))
                          ?? EmptyDictionary();
    }

    /// <summary>
    /// Builds one zero entry per BehaviourType below NumberOfTypes, so every type can be indexed
    /// without a missing-key lookup.
    /// </summary>
    Dictionary<BehaviourType, int> EmptyDictionary()
    {
        Dictionary<BehaviourType, int> dictionary = new Dictionary<BehaviourType, int>();
        int count = (int) BehaviourType.NumberOfTypes;
        for (int i = 0; i < count; i++)
        {
            dictionary.Add((BehaviourType)i, 0);
        }

        return dictionary;
    }
}
