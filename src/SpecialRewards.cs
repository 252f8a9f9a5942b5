/*
 * Shows a one-time reward panel and hands out its reward when any claim button is pressed. SetType
 * or SetSpecialReward must run first, because they fill saveID, rewards and rewardType, which
 * GiveReward reads. Claiming stores a flag under saveID, opens the treasure scene and deactivates
 * this object, which also removes the button listeners.
 */
using System.Collections.Generic;
using GameSparksRT;
using UnityEngine;
using WelbeVel.Garage;
using WelbeVel.MiniGames.Treasury;
using UnlockType = WelbeVel.Garage.UnlockType;
using WelbeVel.UI;
using System;

public class SpecialRewards : MonoBehaviour
{
    public enum SpecialRewardType
    {
        None = 0,
        LevelUpAndDailyRewards = 1,
        Equipment = 2,
    }

    public SpecialRewardType Type;
    public TreasuryItemsData Data;

    [Header("UI")]
    public UIButton[] ClaimButtons;

    [Header("Level Up Reward")]
    public GameObject LevelUpContainer;

    [Header("Equipment Reward")]
    public GameObject EquipmentContainer;
    public GameObject[] EquipmentRewardTypes;
    public TreasureInfo[] EquipmentRewards;

    List<TreasureItem> rewards;
    TreasureInfoSaveData treasureSaveData;

    string saveID;
    int rewardType;

    void OnEnable()
    {
        for (int i = 0, l = ClaimButtons.Length; i < l; i++)
        {
            ClaimButtons[i].onClick.AddListener(GiveReward);
        }
    }

    void OnDisable()
    {
        for (int i = 0, l = ClaimButtons.Length; i < l; i++)
        {
            ClaimButtons[i].onClick.RemoveListener(GiveReward);
        }
    }

    /// <summary>
    /// The int is cast directly. Values outside 0..2 reach the default case and do nothing.
    /// </summary>
    public void SetType(int type)
    {
        Type = (SpecialRewardType)type;
        SetSpecialReward();
    }

    public void SetSpecialReward()
    {
        switch (Type)
        {

            case SpecialRewardType.None:
                break;

            case SpecialRewardType.LevelUpAndDailyRewards:

                saveID = "GemPerLevelRewards";

                rewards = new List<TreasureItem>();

                int gold = RewardManager.GetGoldForLevel(Account.Instance.Level);
                // One gem step per five levels, counting from level 4. For example, level 9 gives
                // floor(10/5) = 2, which is worth 1000 below, and level 3 gives 0.
                int gem = Mathf.FloorToInt((Account.Instance.Level + 1) / 5f);

                // Find matches the exact runtime type, so Data must hold a GoldTreasure and a
                // GemTreasure. Otherwise Find returns null and Clone throws.
                GoldTreasure gt = (GoldTreasure)Data.TreasuryItems.Find(x => x.GetType() == typeof(GoldTreasure)).Clone();
                GemTreasure ge = (GemTreasure)Data.TreasuryItems.Find(x => x.GetType() == typeof(GemTreasure)).Clone();

                gt.AssignValue(gold);
                ge.AssignValue((int)(gem * 500f));

                rewards.Add(gt);
                rewards.Add(ge);

                LevelUpContainer.SetActive(true);

                break;

            case SpecialRewardType.Equipment:

                saveID = "EquipmentStartupReward";

                EquipmentContainer.SetActive(true);

                var db = Database.Instance;
                int count = db.Ships.Count;

                // This index selects the entries in both EquipmentRewardTypes and
                // EquipmentRewards, so each array needs at least three entries.
                rewardType = 0;

                for (int i = 0; i < count; i++)
                {
                    PlayerShipData data = db.GetShipData(i);
                    ShipStats stats = data.GetShipStats();

                    if (stats.Unlocked)
                    {
                        // Any unlocked IAP-only ship gives 2 and ends the search. Otherwise, any
                        // unlocked level or treasure ship gives 1, and no such ship leaves 0. For
                        // example, unlocked ships of types [LevelRequired, IAPOnly] give 1 and
                        // then 2.
                        if (data.UnlockType == UnlockType.IAPOnly)
                        {
                            rewardType = 2;
                            break;
                        }
                        else if (rewardType == 0)
                        {
                            if (data.UnlockType == UnlockType.LevelRequired || data.UnlockType == UnlockType.TreasureRequired)
                            {
                                rewardType = 1;
                            }
                        }
                    }
                }

                EquipmentRewardTypes[rewardType].SetActive(true);

                break;

            default:
                break;
        }
    }

    private void GiveReward()
    {
        // The claim flag is saved before the reward is handed out.
        SecurePlayerPrefs.SetInt(saveID, 1);

        switch (Type)
        {

            case SpecialRewardType.None:
                break;

            case SpecialRewardType.LevelUpAndDailyRewards:

                treasureSaveData = new TreasureInfoSaveData();
                // The level-up reward is shown as a "Legendary" chest that holds the gold and gem
                // items built in SetSpecialReward.
                treasureSaveData.TreasureChestId = "Legendary";

                for (int i = 0, l = rewards.Count; i < l; i++)
                {
                    rewards[i].GetTreasury();
                    rewards[i].DebugContent();
                }

                TreasureSceneLoaderUI.OpenTreasure(new TreasureReward(treasureSaveData, rewards), null);

                LevelUpContainer.SetActive(false);

                break;

            case SpecialRewardType.Equipment:

                EquipmentContainer.SetActive(false);
                EquipmentRewardTypes[rewardType].SetActive(false);
                TreasureSceneLoaderUI.OpenTreasure(EquipmentRewards[rewardType], null);

                break;

            default:
                break;
        }

        // Deactivating runs OnDisable, which detaches GiveReward from every claim button.
        this.gameObject.SetActive(false);
    }
}
