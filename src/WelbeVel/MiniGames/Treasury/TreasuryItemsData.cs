/*
 * ScriptableObject that holds the chest and reward catalogues plus the player's saved chests.
 * TreasureSaveData is stored as XML in SecurePlayerPrefs under SaveId, and every Load and Save
 * raises OnChanged so open screens redraw. GetNewFixed gives a chest a gold value based on the
 * current enemy's level and the chest's rarity. Opening a chest picks reward items of the types
 * that chest supports and spreads its gold across them. UnlockTreasure either flags a chest as
 * unlocking or starts its timer by storing the end time in ticks.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WelbeVel.Serialize;

namespace WelbeVel.MiniGames.Treasury
{
    [Serializable]
    [CreateAssetMenu(fileName = "Treasury Item", menuName = "WelbeVel/Treasury Item", order = 1)]
	public class TreasuryItemsData : ScriptableObject
	{

	    /// <summary>
	    /// Divisor that turns seconds of waiting into a gem price: gems = ceil(seconds /
	    /// GemPerSecondRatio).
	    /// </summary>
	    public const float GemPerSecondRatio = 7200;

	    public string SaveId = "TreasureChestData";
	    /// <summary>
	    /// Null until Load runs; readers such as GetSavedSlotOnlyTreasureSlots load on demand,
	    /// while HasFreeSlot treats null as "no room".
	    /// </summary>
	    public List<TreasureInfoSaveData> TreasureSaveData { get; set; }
	    /// <summary>
	    /// Raised after every Load and Save; the UI screens subscribe only while enabled.
	    /// </summary>
	    public Action OnChanged;

	    [Space]
	    public List<TreasureChest> TreasureChest = new List<TreasureChest>();
	    public List<TreasureItem> TreasuryItems = new List<TreasureItem>();

        /// <summary>
        /// Limit on SlotOnly entries, checked by HasFreeSlot and used by the UI to size its slot
        /// row.
        /// </summary>
        public int MaxSlots = 4;

	    /// <summary>
	    /// multiplier goes to the rarity picker. With save true the chest is appended to
	    /// TreasureSaveData and stored; otherwise the caller holds the only reference.
	    /// </summary>
	    public TreasureInfoSaveData GetNewRandom(bool slotOnly, bool save, float multiplier = 1)
	    {
            int index = RarityListHelper.GetMultipliedRandomTreasuryItemsIndex(TreasureChest, multiplier);
            TreasureInfoSaveData treasureData = GetNewFixed(TreasureChest[index].Id, slotOnly);

	        // Loads on demand, but only while a GameManager exists and nothing has been loaded.
	        if (GameManager.Instance && TreasureSaveData == null)
	        {
	            Load();
	        }

            if (save)
            {
                TreasureSaveData.Add(treasureData);

                if (save)
                {
                    Save();
                }
            }

	        return treasureData;
	    }

	    public TreasureInfoSaveData GetNewFixed(string id, bool slotOnly)
	    {
            TreasureInfoSaveData treasureData = new TreasureInfoSaveData();
            treasureData.TreasureChestId = id;

	        
	        TreasureChest treasureChest = GetTreasureChest(id);
            treasureData.SlotOnly = slotOnly;

	        // With no current enemy, one is created at the account level so the gold roll has a
	        // level and experience to use.
	        if (PlayerData.CurrentEnemy == null)
	        {
	            PlayerData.CurrentEnemy = new MissionMap.EnemyShipData(Account.Instance.Level, false);
	        }

	        int level = PlayerData.CurrentEnemy.Level;
	        int exp = PlayerData.CurrentEnemy.Experience;

            int gold = RewardManager.RandomizeGoldAmount(RewardManager.GetGoldForLevel(level), level, exp);

            float rarity = treasureChest.Rarity * 1.0f;
            // Gold scales inversely with rarity, with a floor of 25 times that factor. Rarity 4
            // gives a factor of 25, so a rolled 40 becomes max(1000, 625) = 1000.
            float defaultGold = 100.0f / rarity;

            gold = (int)Mathf.Max(gold * defaultGold, 25 * defaultGold);

            treasureData.Value = gold;

	        return treasureData;
	    }

	    /// <summary>
	    /// Spends a chest's gold in three passes. First, rewards with a fixed value are taken and
	    /// their cost subtracted, stopping once gold reaches zero. Second, the remaining rewards
	    /// get random shares bounded by their Cap, and the last one takes whatever is left. Third,
	    /// a later same-type reward is removed whenever Duplicate on an earlier one returns true.
	    /// </summary>
	    private List<TreasureItem> AssignValuesToRewardTypes(List<TreasureItem> rewards, int gold)
	    {
	        int rewardsCount = rewards.Count;
	        bool goldDepleted = false;

	        List<TreasureItem> acceptedRewards = new List<TreasureItem>();

	        for (int i = 0; i < rewardsCount; i++)
	        {
	            // Fixed-value rewards are taken as they are and their own value is set to 0; for
	            // example, 500 gold and a fixed cost of 200 leaves 300 for the rest.
	            if (rewards[i].GetFixedValue() > 0)
	            {
	                acceptedRewards.Add(rewards[i]);
	                gold -= rewards[i].GetFixedValue();
	                rewards[i].AssignValue(0);
	                if (gold <= 0)
	                {
	                    goldDepleted = true;
	                    break;
	                }
	            }
	        }

	        if (!goldDepleted)
	        {
	            List<TreasureItem> unassignedValReward =
	                rewards.FindAll(x => !acceptedRewards.Contains(x));

	            rewardsCount = unassignedValReward.Count;

	            for (int i = 0; i < rewardsCount; i++)
	            {
	                int calcGold;
	                // Every reward but the last draws between 2 and gold times its Cap, and the
	                // last receives all remaining gold; gold then drops by AssignValue's return
	                // value.
	                if (i + 1 < rewardsCount)
	                {
	                    calcGold =
	                        Mathf.RoundToInt(UnityEngine.Random.Range(2f, gold * unassignedValReward[i].Cap));

	                    if (gold <= 0)
	                    {
	                        goldDepleted = true;
	                        break;
	                    }
	                }
	                else
	                {
	                    calcGold = gold;
	                }

	                gold -= unassignedValReward[i].AssignValue(calcGold);
	                acceptedRewards.Add(unassignedValReward[i]);
	            }
	        }

	        rewardsCount = acceptedRewards.Count;

	        for (int i = 0; i < rewardsCount; i++)
	        {
	            TreasureItem reward = acceptedRewards[i];

	            for (int j = i + 1; j < rewardsCount; j++)
	            {
	                TreasureItem reward2 = acceptedRewards[j];

	                if (reward.GetType() == reward2.GetType())
	                {
	                    if (reward.Duplicate(reward2))
	                    {
	                        acceptedRewards.RemoveAt(j);
	                        rewardsCount = acceptedRewards.Count;
                            // Stepping j back keeps the scan on the element that slid into the
                            // removed position.
                            j--;
	                    }
	                }
	            }
	        }

	        return acceptedRewards;
	    }

	    public TreasureChest GetTreasureChest(string id)
	    {
	        return TreasureChest.Find(a => a.Id == id);
	    }

	    public TreasureChest GetTreasureChest(TreasureInfoSaveData treasureInfo)
	    {
	        if (treasureInfo == null)
	        {
	            return null;
	        }

	        return GetTreasureChest(treasureInfo.TreasureChestId);
	    }

	    public TreasureChest GetTreasureChest(int index)
	    {
	        if (TreasureChest.Count == 0)
	        {
	            return null;
	        }

	        // Out-of-range indexes clamp to the ends: -3 gives the first chest and Count+5 the
	        // last.
	        index = Mathf.Clamp(index, 0, TreasureChest.Count - 1);
	        return TreasureChest[index];
	    }

	    public TreasureItem GetTreasuryItem(int index)
	    {
	        if (TreasuryItems.Count == 0)
	        {
	            return null;
	        }

	        index = Mathf.Clamp(index, 0, TreasuryItems.Count - 1);
	        return TreasuryItems[index];
	    }

	    public virtual List<TreasureInfoSaveData> GetSavedSlotOnlyTreasureSlots()
	    {
	        if (TreasureSaveData == null)
	        {
	            Load();
	        }

	        // Returns a new filtered list of SlotOnly entries in save order; changes to it do not
	        // alter the saved list's membership.
	        return TreasureSaveData.FindAll(a => a.SlotOnly);
	    }

	    public virtual List<int> GetSavedSlotOnlyTreasureIndex()
	    {
	        if (TreasureSaveData == null)
	        {
	            Load();
	        }

            List<int> indices = new List<int>();

	        // Positions refer to the full TreasureSaveData, so they index that list directly.
	        for (int i = 0; i < TreasureSaveData.Count; i++)
	        {
	            if (TreasureSaveData[i].SlotOnly)
	            {
	                indices.Add(i);
	            }
	        }

	        return indices;
	    }
        
        /// <summary>
        /// With disableTimeLimit true, only Unlocking is set. Otherwise RemainingTime becomes the
        /// UTC tick count WaitTime seconds from now, and a local notification is scheduled for that
        /// moment. Both paths save.
        /// </summary>
        public virtual void UnlockTreasure(TreasureInfoSaveData treasureInfo, bool disableTimeLimit = false)
        {
            treasureInfo.Unlocking = true;

            if (!disableTimeLimit)
            {
                TreasureChest currentChest = GetTreasureChest(treasureInfo.TreasureChestId);
                treasureInfo.RemainingTime = WelbeVel.TimeTools.ProtectedTime.GetUTCTime().AddSeconds(currentChest.WaitTime).Ticks;
                treasureInfo.PushNotificationId = Notification.PushNotification.ScheduleLocalNotification("Chest opened. Claim Now!",TimeSpan.FromSeconds(currentChest.WaitTime),Notification.IconType.TreasureIcon, false);
            }

            Save();
        }

	    public virtual List<TreasureItem> OpenTreasure(string id)
	    {
	        // Removes the first entry with this id before rolling, and returns null when no entry
	        // matches; the removal is stored by the Save in the other overload.
	        int index = TreasureSaveData.FindIndex(a => a.TreasureChestId == id);

	        if (index != -1)
	        {
	            TreasureInfoSaveData treasureInfo = TreasureSaveData[index];
	            TreasureSaveData.RemoveAt(index);

	            return OpenTreasure(treasureInfo);
	        }

	        return null;
	    }

	    public virtual List<TreasureItem> OpenTreasure(TreasureInfoSaveData treasureInfo)
	    {
	        TreasureChest treasureChest = GetTreasureChest(treasureInfo.TreasureChestId);

	        Type[] supportedTypes = treasureChest.GetSupportedTypes();

            // Reward items come from TreasuryItems, limited to the chest's supported types and its
            // item-count settings, and are then valued from the gold stored on the chest.
            List<TreasureItem> rewards = 
                RarityListHelper.GetRandomTreasuryItems(TreasuryItems,
                supportedTypes,
                treasureChest.RarityMinItems,
                treasureChest.RarityMaxItems,
                treasureChest.TotalTreasureItems) as List<TreasureItem>;

            rewards = AssignValuesToRewardTypes(rewards,treasureInfo.Value);
            

	        int rewardCount = rewards.Count;

	        // Each surviving reward is set up from its chest before GetTreasury is called on it.
	        for (int i = 0; i < rewardCount; i++)
	        {
	            rewards[i].SetDataBasedOnChest(treasureChest);
	            rewards[i].GetTreasury();
	            rewards[i].DebugContent();
	        }

            // Saves even when no entry was removed, which also raises OnChanged.
            Save();

            return rewards;
	    }

        /// <summary>
        /// True while there is still room: fewer than MaxSlots slot-only entries.
        /// </summary>
        public virtual bool HasFreeSlot()
	    {
	        if (TreasureSaveData == null)
	        {
	            return false;
	        }

	        int saveSlots = 0;
            for (int i = 0; i < TreasureSaveData.Count; i++)
	        {
	            if (TreasureSaveData[i].SlotOnly)
	            {
                    saveSlots++;
	            }
	        }

            return saveSlots < MaxSlots;
        }

        #region Debug
        /// <summary>
        /// Editor context-menu helpers that add a SlotOnly chest to the saved list; the three fixed
        /// ones choose by chest Id and skip the HasFreeSlot check.
        /// </summary>
        [ContextMenu("Get Random Treasure")]
	    private TreasureInfoSaveData GetRandomTreasure()
	    {
            return GetNewRandom(true, true);
        }

        [ContextMenu("Get Normal Treasure")]
        private TreasureInfoSaveData GetNormalTreasure()
        {
            TreasureInfoSaveData treasureInfo = GetNewFixed("Normal", true);
            TreasureSaveData.Add(treasureInfo);
            Save();
            return treasureInfo;
        }

        [ContextMenu("Get Epic Treasure")]
        private TreasureInfoSaveData GetEpicTreasure()
        {
            TreasureInfoSaveData treasureInfo = GetNewFixed("Epic", true);
            TreasureSaveData.Add(treasureInfo);
            Save();
            return treasureInfo;
        }

        [ContextMenu("Get Legendary Treasure")]
        private TreasureInfoSaveData GetLegendaryTreasure()
        {
            TreasureInfoSaveData treasureInfo = GetNewFixed("Legendary", true);
            TreasureSaveData.Add(treasureInfo);
            Save();
            return treasureInfo;
        }
        #endregion

        /// <summary>
        /// Unity calls OnEnable on a ScriptableObject when the asset loads, so the saved list is
        /// read early.
        /// </summary>
        protected virtual void OnEnable()
	    {
	        Load();
	    }

	    public List<TreasureInfoSaveData> Load()
	    {
	        // A null result from deserialising becomes an empty list.
	        TreasureSaveData = SerializeToString.XmlDeserializeFromString<List<TreasureInfoSaveData>>(SecurePlayerPrefs.GetString(SaveId, string.Empty)) ?? new List<TreasureInfoSaveData>();

	        if (OnChanged != null)
	        {
	            OnChanged();
            }

	        return TreasureSaveData;
	    }

	    public void Save()
	    {
	        // Serialises the whole list, replacing the stored string, then notifies listeners.
	        SecurePlayerPrefs.SetString(SaveId, SerializeToString.XmlSerializeToString(TreasureSaveData));

	        if (OnChanged != null)
	        {
	            OnChanged();
	        }
        }
	}
}
