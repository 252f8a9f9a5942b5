/*
 * Runs a timed equipment shop in which each ShopEquipmentSlot holds one generated item, saved as a
 * seed string under SaveID plus the slot index. Opening the shop spawns slots up to amount. If the
 * resupply interval has passed since the stored resupply time, it generates new items for every
 * slot; otherwise it reloads the saved seeds. While enabled, a coroutine rechecks every real-time
 * second, updating the countdown text and restocking when due. Buying charges hard currency, marks
 * and saves the slot, and opens the treasure screen with the item. Gem or ad shuffles restock
 * without restarting the timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;


using WelbeVel.Utility;
using WelbeVel.UI;
using WelbeVel.Ads;
using WelbeVel.Equipment;
using WelbeVel.TimeTools;
using WelbeVel.MiniGames.Treasury;

using DG.Tweening;
using WelbeVel.Analytics;

namespace WelbeVel.Hub
{
    /// <summary>
    /// A BuySelectListPage that handles EquipListItem and each listing in the Database.
    /// </summary>
    public class EquipsPage : BuySelectListPage<string>
    {
        /// <summary>
        /// When true, Init returns early and Start opens the shop. When false, Init opens the shop
        /// and then runs the base initialization.
        /// </summary>
        public bool BypassInheritenceBool = true;
        public EquipListItem ListItem;
        protected override BuySelectListItem ListItemPrefab
        {
            get { return ListItem; }
        }

        protected override List<string> ShopList
        {
            get
            {
                // Reads the seeds from storage on every access, which also pushes each item into
                // its existing slot.
                return GetAllShopItemSeeds();
            }
        }

        public override string SaveID { get { return "EquipmentShopUnlocks"; } }

        public TimeType TimeType;
        public int TimeToResupply = 30;    // The time required to resupply the shop in seconds/minutes/hours/days
        public GameObject SlotPrefab;
        public GameObject EquipmentCardPrefab;
        public Text ResupplyTimerText;
        public RectTransform ShuffleWithGemsPos;

        /// <summary>
        /// A slot's position in this list is its index, which is also the suffix of its save key.
        /// </summary>
        public List<ShopEquipmentSlot> slots = new List<ShopEquipmentSlot>();
        /// <summary>
        /// A single list, cleared and refilled on every load. GetAllShopItemSeeds returns this same
        /// instance.
        /// </summary>
        protected List<string> currentSeed = new List<string>();

        public int amount = 1;

        /// <summary>
        /// Loaded in Awake. It defaults to a year ago when nothing has been saved, so the first
        /// check finds the shop due.
        /// </summary>
        private DateTime lastResupplyTime;

        private IEnumerator updateResupply;
        private bool init;


        protected override void Init()
        {
            if (BypassInheritenceBool) return;

            OpenShop();
            base.Init();
        }

        protected override void Awake()
        {
            base.Awake();
            lastResupplyTime = LoadLastResupplyTime();
        }

        private IEnumerator UpdateResupply()
        {
            yield return new WaitForSecondsRealtime(1);
            if (CheckForShopResupply())
            {
                ResupplyAllShopItems(true, true);
            }
            // The coroutine starts a fresh copy of itself after each tick instead of looping, and
            // stores it so OnDisable stops the most recent copy.
            StartCoroutine(updateResupply = UpdateResupply());
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            StartCoroutine(updateResupply = UpdateResupply());
        }

        protected override void OnDisable()
        {
            if (updateResupply != null) StopCoroutine(updateResupply);
            base.OnDisable();
        }

        public void Start()
        {
            if (!BypassInheritenceBool) return;

            OpenShop();
        }

        /// <summary>
        /// Spawns the instances of the ShopEquipmentSlot based on the amount.
        /// If there are no prefabs or already enough instances, operation is canceled.
        /// </summary>
        protected void SpawnSlots()
        {
            // Counts the active slots already in the hierarchy. GetComponentsInChildren skips
            // inactive objects by default.
            var PreSpawned = GetComponentsInChildren<ShopEquipmentSlot>();
            int PreSpawnedAmount = PreSpawned.Length;

            if (amount > PreSpawnedAmount)
            {
                if (SlotPrefab == null)
                {
                    Debug.LogError("No prefab assigned.");
                    return;
                }

                // Example: amount 6 with 2 slots already present instantiates 4. The list then
                // gains the 2 existing slots followed by the 4 new ones.
                int difference = amount - PreSpawnedAmount;

                Debug.Log("Difference: " + difference);

                if (difference > 0)
                {
                    ShopEquipmentSlot[] newStores = new ShopEquipmentSlot[difference];

                    for (int i = 0; i < difference; i++)
                    {
                        newStores[i] = Instantiate(SlotPrefab, Content).GetComponent<ShopEquipmentSlot>();
                        // Newly created slots report purchase clicks to OnBuyItem.
                        newStores[i].OnPurchaseClickedCallback += OnBuyItem;
                    }

                    slots.AddRange(PreSpawned);
                    slots.AddRange(newStores);

                    // amount is reset to the list size, so it also counts any entries the list
                    // already held.
                    amount = slots.Count;
                }
            }

            for (int i = 0; i < amount; ++i)
            {
                slots[i].Index = i;
            }
        }

        public void OnBuyItem(ShopEquipmentSlot shopEquipmentSlot)
        {
            // An item that is already purchased is ignored, so a second click costs nothing.
            if (shopEquipmentSlot.EquipmentData.Purchased)
            {
                return;
            }
            var index = slots.FindIndex(x => x == shopEquipmentSlot);
            if (index == -1)
            {
                Debug.LogError("ShopEquipmentSlot not found!");
                return;
            }

            var Data = slots[index].EquipmentData;

            // The analytics label is built from the item's type, rarity and tier. If the purchase
            // fails, the method returns with nothing changed.
            if (!Account.Instance.HardCurrencyProperty.PurchaseItem(Data.GetPurchasePrice(), slots[index].PurchaseButtonPos.position, Data.Type + "_" + Data.Rarity + "_Tier" + Data.Tier))
            {
                return;
            }

            // The item is flagged and saved before the reward screen opens, so the saved seed
            // reflects the purchase.
            Data.Purchased = true;
            SaveSlot(index);
            slots[index].SetPurchased();

            TreasureReward Reward = new TreasureReward();
            Reward.TreasureInfo = new TreasureInfoSaveData();
            string rarityString = string.Empty;
            // Rare and Epic share the "EquipmentRare" chest id. A rarity not listed here leaves
            // the id as just "Equipment".
            switch (Data.Rarity)
            {
                case EquipmentRarity.Common:
                    rarityString = "Normal";
                    break;

                case EquipmentRarity.Rare:
                case EquipmentRarity.Epic:
                    rarityString = "Rare";
                    break;

                case EquipmentRarity.Legendary:
                    rarityString = "Legendary";
                    break;
            }
            Reward.TreasureInfo.TreasureChestId = "Equipment" + rarityString;
            Reward.Rewards = new List<TreasureItem>();
            // A runtime treasure object wraps the bought item and the card prefab. GetTreasury
            // runs on it before the treasure screen opens.
            EquipmentTreasure equipTreasure = ScriptableObject.CreateInstance<EquipmentTreasure>();
            equipTreasure.SetEquipmentData(Data, EquipmentCardPrefab);
            Reward.Rewards.Add(equipTreasure);
            equipTreasure.GetTreasury();
            TreasureSceneLoaderUI.OpenTreasure(Reward);
        }

        // Shop functions
        public void OpenShop()
        {
            SpawnSlots();
            if (CheckForShopResupply())
            {
                ResupplyAllShopItems(true, true);
            }
            else
            {
                LoadAllShopItems();
            }
        }

        /// <summary>
        /// Forcibly reloads all the items continuously, then logs the time of operation for save.
        /// </summary>
        public void ResupplyAllShopItems(bool p_forceOverwrite = true, bool restartTimer = true)
        {
            for (int i = 0; i < amount; i++)
            {
                ResupplyShopItem(i, p_forceOverwrite);

                // When overwriting with a timer restart, the timestamp is saved once per slot, so
                // the final stamp is the time of the last slot.
                if (p_forceOverwrite && restartTimer)
                {
                    SaveLastResupplyTime();
                }
            }
            // Called only to refresh the countdown text; its result is ignored here.
            CheckForShopResupply();
        }

        /// <summary>
        /// Based on the given index, it loads the slot with a random equipment and saves it as its new content.
        /// </summary>
        protected void ResupplyShopItem(int p_index, bool p_forceOverwrite = true)
        {
            ShopEquipmentSlot slot = slots[p_index];
            if (slot.CurItem == null || p_forceOverwrite == true)
            {
                // The item seed is generated from the range 0 to the menu level plus one.
                var myLevel = this.MenuData.GetLevel();
                string seed = EquipmentData.Generate(0, myLevel + 1);
                EquipmentData curItem = new EquipmentData(seed, true);
                slot.UpdateItem(curItem);
                SaveSlot(p_index);
            }
        }

        protected void ResupplyShopItem(ShopEquipmentSlot p_slot, bool p_forceOverwrite = true)
        {
            int index = slots.FindIndex(x => x == p_slot);
            ResupplyShopItem(index, p_forceOverwrite);
        }

        /// <summary>
        /// Saves all shop items that have been tallied so far and saving the tally for future calls.
        /// </summary>
        protected void SaveAllShopItems()
        {
            // The slot count is stored under SaveID itself, separately from the per-slot keys such
            // as SaveID + "0".
            SecurePlayerPrefs.SetInt(SaveID, amount);

            for (int i = 0; i < amount; i++)
            {
                SaveSlot(i);
            }
        }

        protected void SaveSlot(int p_index)
        {
            string seed = slots[p_index].CurItem.Save();
            SecurePlayerPrefs.SetString(SaveID + p_index, seed);
        }

        protected void SaveSlot(ShopEquipmentSlot p_slot)
        {
            int index = slots.FindIndex(x => x == p_slot);
            SaveSlot(index);
        }

        public bool CheckForShopResupply()
        {
            DateTime newResupplyTime = ProtectedTime.GetUTCTime();

            double timeToResupply = 0;

            switch (TimeType)
            {
                case TimeType.Seconds:
                    // The interval is converted to seconds for the countdown only. Example: Hours
                    // with TimeToResupply 2 gives 7200.
                    timeToResupply = TimeToResupply;
                    break;

                case TimeType.Minutes:
                    timeToResupply = TimeToResupply * 60;
                    break;

                case TimeType.Hours:
                    timeToResupply = TimeToResupply * 60 * 60;
                    break;

                case TimeType.Days:
                    timeToResupply = TimeToResupply * 60 * 60 * 24;
                    break;
            }

            TimeSpan difference = newResupplyTime.Subtract(lastResupplyTime);
            // Example: a 30-minute interval checked 10 minutes after the last resupply shows
            // "00:20:00". timeLeft.Hours excludes whole days, so intervals longer than a day show
            // the hours within the current day.
            TimeSpan timeLeft = TimeSpan.FromSeconds(timeToResupply - difference.TotalSeconds);
            if (timeLeft.TotalSeconds <= 0)
            {
                ResupplyTimerText.text = "...";
            }
            else
            {
                ResupplyTimerText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds);
            }

            // The due check compares in the same unit as TimeType. An unknown TimeType is never
            // due, and its countdown is based on 0.
            switch (TimeType)
            {
                case TimeType.Seconds:
                    return difference.TotalSeconds >= TimeToResupply;

                case TimeType.Minutes:
                    return difference.TotalMinutes >= TimeToResupply;

                case TimeType.Hours:
                    return difference.TotalHours >= TimeToResupply;

                case TimeType.Days:
                    return difference.TotalDays >= TimeToResupply;

                default:
                    return false;
            }
        }

        protected void SaveLastResupplyTime()
        {
            lastResupplyTime = ProtectedTime.GetUTCTime();
            // Stored as the ToBinary long in text form, which LoadLastResupplyTime turns back into
            // the same DateTime.
            SecurePlayerPrefs.SetString(SaveID + "LastResupplyTime", lastResupplyTime.ToBinary().ToString());
        }

        protected DateTime LoadLastResupplyTime()
        {
            string result = SecurePlayerPrefs.GetString(SaveID + "LastResupplyTime", "NoTime");

            if (result == "NoTime")
            {
                // A stamp one year in the past makes the shop due for any interval up to a year.
                DateTime defaultTime = ProtectedTime.GetUTCTime().AddYears(-1);
                return defaultTime;
            }

            long temp = Convert.ToInt64(result);
            DateTime loaded = DateTime.FromBinary(temp);
            return loaded;
        }

        protected void LoadAllShopItems()
        {
            currentSeed.Clear();
            for (int i = 0; i < amount; i++)
            {
                currentSeed.Add(LoadShopItem(i));
            }
        }

        protected List<string> GetAllShopItemSeeds()
        {
            currentSeed.Clear();
            for (int i = 0; i < amount; i++)
            {
                currentSeed.Add(LoadShopItem(i));
            }

            return currentSeed;
        }

        protected string LoadShopItem(int p_index, bool p_setImmediately = true)
        {
            string seed = SecurePlayerPrefs.GetString(SaveID + p_index, string.Empty);

            EquipmentData curItem = new EquipmentData(seed, true);

            int slotsCount = slots.Count;

            // The item goes into a slot only when requested and when that slot exists, so loading
            // before slots are spawned just returns the seeds.
            if (p_setImmediately && slotsCount > p_index)
            {
                slots[p_index].UpdateItem(curItem);
            }
            return seed;
        }

        protected string LoadShopItem(ShopEquipmentSlot p_slot)
        {
            int index = slots.FindIndex(x => x == p_slot);
            return LoadShopItem(index);
        }

        public void ShuffleGems()
        {
            // Costs 1 IAP currency. Passing restartTimer false regenerates the items but keeps the
            // scheduled resupply time unchanged.
            if (!Account.Instance.IapCurrencyProperty.PurchaseItem(1, ShuffleWithGemsPos.position, "Resupply Upgrade Shop"))
            {
                return;
            }
            ResupplyAllShopItems(true, false);
        }

        public void ShuffleAd()
        {
            VideoAdHandler.ShowRewardVideo(ShuffleAdCallback);
        }

        public void ShuffleAdCallback()
        {
            ResupplyAllShopItems(true, false);
        }
    }
}
