/*
 * Market tab configuration plus per-item stock state. Each MarketItem gives an item type, an
 * unlock tier and a 0–1 fraction of the max stack. GetMaxStackSize takes the max from account
 * values or a global setting depending on MarketType, and GetCurrentStackSize scales it. For
 * LimitedStackSize markets, stock entries are loaded lazily from secure player prefs as XML,
 * changed in memory by SetItemStackAmount and UpdateTime, and kept only when Save runs. Extension
 * helpers filter MarketItem arrays by type or tier.
 */
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.Serialize;
using WelbeVel.TimeTools;

namespace WelbeVel.Hub
{
    public static class MarketItemHelper
    {
        /// <summary>
        /// Returns the first item of the given type, or null when none matches.
        /// </summary>
        public static MarketBuyTab.MarketItem GetItem(this MarketBuyTab.MarketItem[] marketItem, ItemType itemType)
        {
            return System.Array.Find(marketItem, (MarketBuyTab.MarketItem a) =>
            {
                return a.ItemType == itemType;
            });
        }
        /// <summary>
        /// Returns all items whose LockedLvl equals Tier exactly, or an empty array when none do.
        /// </summary>
        public static MarketBuyTab.MarketItem[] GetTierItems(this MarketBuyTab.MarketItem[] marketItem, int Tier)
        {
            return System.Array.FindAll(marketItem, (MarketBuyTab.MarketItem a) =>
            {
                return a.LockedLvl == Tier;
            });
        }
    }

    public class MarketBuyTab : MenuTab
    {
        [System.Serializable]
        public class MarketItem
        {
            public ItemType ItemType;
            public int LockedLvl;
            public float Multiplier = 1;
            /// <summary>
            /// A fraction of the market's max stack: 0.5 with a max of 40 rounds to 20.
            /// </summary>
            [Range(0, 1)] public float MaxStackSize = 1;
        }
        public bool CustomAffinity;
        public AnimationCurve AffinityMultiplier;
        public MarketType MarketType;
        public float OverallMultiplier = 1;
        [Space]
        public MarketItem[] ItemMultipliere;

        /// <summary>
        /// A runtime-only cache that stays null until Load runs. MarketInventoryItems returns it as
        /// it stands.
        /// </summary>
        [System.NonSerialized]
        protected List<MarketInventoryItem> _marketInventoryItems;

        /// <summary>
        /// Adds the runtime class name, so MarketSellTab stores its data apart from MarketBuyTab
        /// under the same menu data.
        /// </summary>
        protected virtual string SaveId
        {
            get { return MenuBaseData.SaveId + "_" + GetType().Name; }
        }
        public List<MarketInventoryItem> MarketInventoryItems
        {
            get { return _marketInventoryItems; }
        }
        /// <summary>
        /// An unlisted type gets a new default entry with tier 0, multiplier 1 and a full stack.
        /// The entry is not added to the array.
        /// </summary>
        public virtual MarketItem GetMarketItem(ItemType itemType)
        {
            var item = System.Array.Find(ItemMultipliere, (a) => a.ItemType == itemType);
            if (item != null)
            {
                return item;
            }
            return new MarketItem() { ItemType = itemType, LockedLvl = 0, Multiplier = 1, MaxStackSize = 1 };
        }
        /// <summary>
        /// Starts at 0, so an empty array or one with only negative tiers returns 0.
        /// </summary>
        public virtual int GetMaxTier()
        {
            int maxTier = 0;
            foreach (var item in ItemMultipliere)
            {
                if (maxTier < item.LockedLvl)
                {
                    maxTier = item.LockedLvl;
                }
            }
            return maxTier;
        }
        /// <summary>
        /// An empty array returns int.MaxValue.
        /// </summary>
        public virtual int GetMinTier()
        {
            int minTier = int.MaxValue;
            foreach (var item in ItemMultipliere)
            {
                if (minTier > item.LockedLvl)
                {
                    minTier = item.LockedLvl;
                }
            }
            return minTier;
        }
        /// <summary>
        /// Uses this tab's own curve when CustomAffinity is set, otherwise the global affinity
        /// curve.
        /// </summary>
        public virtual float GetAffinity(float value)
        {
            if (CustomAffinity)
                return AffinityMultiplier.Evaluate(value);
            return Singleton<Database>.Instance.GlobalStats.Affinity.Evaluate(value);
        }
        /// <summary>
        /// A null item gives 0. In DefaultMarket, the hub inventory gets the scaled max and the
        /// ship inventory the full max. In LimitedStackSize, a saved amount wins, rounded;
        /// otherwise the full scaled stack is returned. Any other combination returns 0.
        /// </summary>
        public virtual int GetCurrentStackSize(MarketItem marketItem, InventoryType inventoryType)
        {
            if (marketItem == null)
            {
                return 0;
            }

            var maxStackSize = GetMaxStackSize(inventoryType);
            switch (MarketType)
            {
                case WelbeVel.Hub.MarketType.DefaultMarket:
                    switch (inventoryType)
                    {
                        case InventoryType.HubInventory:
                            return Mathf.RoundToInt(maxStackSize * marketItem.MaxStackSize);
                        case InventoryType.ShipInventory:
                            return maxStackSize;
                    }
                    break;
                case WelbeVel.Hub.MarketType.LimitedStackSize:
                    // Loads first, because the saved list may not have been read yet.
                    Load();
                    MarketInventoryItem item = _marketInventoryItems.Find(a => a.Type == marketItem.ItemType);
                    if (item != null)
                    {
                        return Mathf.RoundToInt(item.Amount);
                    }
                    else
                    {
                        return Mathf.RoundToInt(maxStackSize * marketItem.MaxStackSize);
                    }
            }
            return 0;
        }
        /// <summary>
        /// Only items that already have a saved entry are updated; null means nothing is saved for
        /// the item yet. The cap passed on is the full scaled stack for the inventory type.
        /// </summary>
        public virtual MarketInventoryItem UpdateTime(MarketItem marketItem, InventoryType inventoryType)
        {
            Load();
            MarketInventoryItem item = _marketInventoryItems.Find(a => a.Type == marketItem.ItemType);
            if (item != null)
            {
                var amount = Mathf.RoundToInt(GetMaxStackSize(inventoryType) * marketItem.MaxStackSize);
                item.UpdateTime(amount, Singleton<Database>.Instance.GlobalStats.StackMinutes);
                return item;
            }
            return null;
        }
        /// <summary>
        /// Amount is a delta, negative to take stock away. Changes are made in memory only, so call
        /// Save to keep them.
        /// </summary>
        public virtual void SetItemStackAmount(MarketItem marketItem, int Amount)
        {
            if (MarketType == MarketType.DefaultMarket) return;

            Load();
            MarketInventoryItem item = _marketInventoryItems.Find(a => a.Type == marketItem.ItemType);
            // The cap comes straight from the global stack size, not from GetMaxStackSize.
            var stack = Mathf.RoundToInt(Singleton<Database>.Instance.GlobalStats.GlobalStackSize * marketItem.MaxStackSize);
            // A missing entry starts full, stamped with the current protected UTC time.
            if (item == null)
            {
                item = new MarketInventoryItem();
                item.Type = marketItem.ItemType;
                item.Amount = stack;
                item.Time = ProtectedTime.GetUTCTime().Ticks;
                _marketInventoryItems.Add(item);
            }

            // The time keeps resetting while the stack is full, so after a change it marks when
            // the stack left full. Example: stack 10 at amount 10 with delta -3 sets the time to
            // now and the amount to 7.
            if (item.Amount == stack)
            {
                item.Time = ProtectedTime.GetUTCTime().Ticks;
            }
            // Clamped to the range 0 to stack, so overselling stops at 0 and refills never pass
            // the cap.
            item.Amount = Mathf.Clamp(item.Amount + Amount, 0, stack);
        }
        /// <summary>
        /// Returns zero for any market or inventory type not matched below.
        /// </summary>
        public virtual int GetMaxStackSize(InventoryType inventoryType)
        {
            switch (MarketType)
            {
                case WelbeVel.Hub.MarketType.DefaultMarket:
                    switch (inventoryType)
                    {
                        case InventoryType.HubInventory:
                            return Singleton<Account>.Instance.WarehouseStackSize.Property;
                        case InventoryType.ShipInventory:
                            {
                                // The cargo upgrade, rounded up, multiplies the ship space. For
                                // example, 1.2 rounds to 2, so 15 slots give 30.
                                var flagScale = Mathf.CeilToInt(Singleton<Account>.Instance.CalcUpgrade(UpgradeSlotType.Cargo));
                                var shipInventorySpace = Singleton<Account>.Instance.GetShipInventorySpace();
                                return shipInventorySpace * flagScale;
                            }
                    }
                    break;
                case MarketType.LimitedStackSize:
                    return Singleton<Database>.Instance.GlobalStats.GlobalStackSize;
            }
            return 0;
        }
        /// <summary>
        /// Reads only once unless forceLoad is set, which discards unsaved changes. A null
        /// deserialization result becomes an empty list.
        /// </summary>
        public virtual void Load(bool forceLoad = false)
        {
            if (_marketInventoryItems == null || forceLoad)
            {
                _marketInventoryItems = SerializeToString.XmlDeserializeFromString<List<MarketInventoryItem>>(SecurePlayerPrefs.GetString(SaveId, string.Empty))
                                        ?? new List<MarketInventoryItem>();
            }
        }
        /// <summary>
        /// Writes the whole list under SaveId.
        /// </summary>
        public virtual void Save()
        {
            SecurePlayerPrefs.SetString(SaveId, SerializeToString.XmlSerializeToString(_marketInventoryItems));
        }
    }
}
