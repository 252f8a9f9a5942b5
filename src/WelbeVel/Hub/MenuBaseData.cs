/*
 * Persisted state of one hub building or menu: its level, a timed upgrade in progress, and the
 * items deposited toward that upgrade. The state is stored as XML in SecurePlayerPrefs under
 * SaveId. UpgradeShop starts an upgrade by recording the target level and start time.
 * CheckUpgrade, called from Load, UpgradeActive, GetCurrentBuildTime and UpgradeShop, commits it
 * once the build time has passed, or at once when there is no build time, then raises OnUpgrade
 * and OnDataChange and saves. Lookups by level clamp into ShopUpgrades.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using WelbeVel.Serialize;
using WelbeVel.TimeTools;

namespace WelbeVel.Hub
{
    [Serializable]
    public class MenuSaveData
    {
        public int Level;
        /// <summary>
        /// UTC ticks at which the pending upgrade started; 0 means no running timer, which
        /// CheckUpgrade treats as already finished.
        /// </summary>
        public long UpgradeTime;
        public List<InventoryItem> UpgradeItems = new List<InventoryItem>();
        /// <summary>
        /// -1 means no upgrade is pending; any other value is the level that will be committed.
        /// </summary>
        public int NextUpgradeLevel = -1;
    }

    [Serializable]
    [CreateAssetMenu(fileName = "ShopData", menuName = "Warships/Hub/MenuDataBase")]
    public class MenuBaseData : ScriptableObject
    {
        [I2.Loc.TermsPopup]
        [SerializeField]
        protected string _Name;

        public string Name { get { return _Name; } }

        public BuildingType BuildingType;

        [SerializeField]
        protected string _SaveId;

        public string SaveId { get { return _SaveId; } }

        public int ExperienceEarned;

        public int[] BuildTimeInSeconds;

        public MenuAddon[] Addons;

        public System.Action OnDataChange;

        public System.Action OnUpgrade;

        /// <summary>
        /// Static, so one handler list is shared by every MenuBaseData asset and receives the asset
        /// along with its target level.
        /// </summary>
        public static System.Action<MenuBaseData, int> OnGlobalUpgraded;

        [NonSerialized]
        private int timeLeft;

        private int savedTime;

        public MenuSaveData SaveData { get; protected set; }

        [NonSerialized, HideInInspector]
        public bool Active;

        private float LevelSliderTimeLeft;

        public ShopUpgrade[] ShopUpgrades = new ShopUpgrade[0];

        /// <summary>
        /// A ScriptableObject's OnEnable runs when the asset loads, so save data is read as soon as
        /// the asset is.
        /// </summary>
        protected virtual void OnEnable()
        {
            Load();
        }

        public virtual void Load()
        {
            // A null result falls back to a fresh MenuSaveData at level 0 with nothing pending.
            SaveData = SerializeToString.XmlDeserializeFromString<MenuSaveData>(SecurePlayerPrefs.GetString(SaveId, string.Empty)) ?? new MenuSaveData();
            // An upgrade whose build time passed while the game was closed completes here.
            CheckUpgrade();
            OnUpdateEvent();
        }

        public virtual void Save()
        {
            SecurePlayerPrefs.SetString(SaveId, SerializeToString.XmlSerializeToString(SaveData));
            OnUpdateEvent();
        }

        public virtual int GetLevel()
        {
            if (SaveData == null) { Load(); }
            return SaveData.Level;
        }

        public virtual int GetBuildTimeMax(int level)
        {
            if (SaveData == null) { Load(); }
            if (BuildTimeInSeconds == null || BuildTimeInSeconds.Length == 0) { return 0; }
            // Build times are indexed by level minus one. With {60, 300}, levels 0 and 1 take 60
            // seconds, level 2 takes 300, and level 3 or above takes 0, which completes at once.
            level--;
            if (level < BuildTimeInSeconds.Length)
            {
                return BuildTimeInSeconds[Mathf.Max(level, 0)];
            }
            return 0;
        }

        public virtual long GetCurrentBuildTime()
        {
            CheckUpgrade();
            if (SaveData.NextUpgradeLevel != -1)
            {
                // Remaining ticks = start + build time - now. For a 60 s build started 20 s ago
                // this is 40 s in 100 ns ticks, and it never goes below 0.
                return Math.Max(SaveData.UpgradeTime - ProtectedTime.GetUTCTime().AddSeconds(-GetBuildTimeMax(SaveData.NextUpgradeLevel)).Ticks, 0);
            }

            return 0;
        }

        public virtual double GetCurrentBuildTime01(bool invert = false)
        {
            if (SaveData.NextUpgradeLevel != -1)
            {
                float buildTime = GetBuildTimeMax(SaveData.NextUpgradeLevel);
                double buildTimeLeft = SaveData.UpgradeTime - ProtectedTime.GetUTCTime().AddSeconds(-buildTime).Ticks;
                // Divides remaining time by the total: 15 s into a 60 s build leaves 0.75. Without
                // invert this becomes the progress value 0.25.
                buildTimeLeft /= TimeSpan.FromSeconds(buildTime).Ticks;
                if (!invert)
                {
                    buildTimeLeft = -buildTimeLeft + 1;
                }
                return buildTimeLeft;
            }
            return 0;
        }

        public virtual float GetLevel01()
        {
            if (SaveData == null) { Load(); }
            if (ShopUpgrades.Length == 0 || ShopUpgrades.Length == 1) { return 0f; }
            // Level as a fraction of the highest level: with 5 upgrades, level 2 gives 2 / 4 =
            // 0.5.
            return (float)SaveData.Level / (ShopUpgrades.Length - 1);
        }

        public int GetMaxLevel()
        {
            if (ShopUpgrades.Length == 0) { return 0; }
            return ShopUpgrades.Length - 1;
        }

        public virtual void UpgradeShop()
        {
            // At the top level the target stays the top level. With 4 upgrades, level 3 targets 3
            // again.
            int tempLevel = Mathf.Clamp(SaveData.Level + 1, 0, ShopUpgrades.Length - 1);
            SaveData.NextUpgradeLevel = tempLevel;
            if (GetBuildTimeMax(tempLevel) != 0)
            {
                SaveData.UpgradeTime = ProtectedTime.GetUTCTime().Ticks;
            }
            else
            {
                // A zero build time leaves UpgradeTime at 0, so the CheckUpgrade just below
                // commits the new level in the same call.
                SaveData.UpgradeTime = 0;
            }

            CheckUpgrade();

            // Fires as soon as the upgrade is started, with the target level, whether or not the
            // timer has finished.
            if (OnGlobalUpgraded != null) { OnGlobalUpgraded(this, tempLevel); }
            Save();
        }

        public virtual bool UpgradeActive()
        {
            if (SaveData != null)
            {
                CheckUpgrade();
                return SaveData.NextUpgradeLevel != -1;
            }
            return false;
        }

        public virtual void CheckUpgrade(bool skipTimer = false)
        {
            // Commits when an upgrade is pending and either it has no timer or start + build time
            // is already past. skipTimer forces this branch on its own.
            if (SaveData != null && SaveData.NextUpgradeLevel != -1 &&
                ((SaveData.UpgradeTime == 0)
                || SaveData.UpgradeTime - ProtectedTime.GetUTCTime().AddSeconds(-GetBuildTimeMax(SaveData.NextUpgradeLevel)).Ticks < 0)
                || skipTimer)
            {
                SaveData.UpgradeTime = 0;
                // Needed when skipTimer forced entry with nothing pending: the level stays the
                // same, but the items are still cleared and the events still fire.
                if (SaveData.NextUpgradeLevel != -1)
                {
                    SaveData.Level = SaveData.NextUpgradeLevel;
                }
                SaveData.NextUpgradeLevel = -1;
                // Items deposited toward the upgrade are used up once it commits.
                SaveData.UpgradeItems.Clear();
                UpdateShop();
            }
        }

        private void UpdateShop()
        {
            if (OnUpgrade != null)
            {
                OnUpgrade();
            }
            OnUpdateEvent();
            // Save raises OnDataChange again, so listeners see it twice per committed upgrade.
            Save();
        }

        public ShopUpgrade GetCurrentShopUpgrade()
        {
            if (ShopUpgrades.Length == 0) { return null; }
            // Clamped so a level beyond the configured upgrades returns the last one.
            int level = Mathf.Clamp(GetLevel(), 0, ShopUpgrades.Length - 1);
            return ShopUpgrades[level];
        }

        public T GetAddon<T>() where T : MenuAddon
        {
            return GetAddon(typeof(T)) as T;
        }

        public MenuAddon GetAddon(Type type)
        {
            // Matches the exact runtime type, so a subclass of the requested addon type is not
            // found. Returns the first match, or null.
            return Array.Find(Addons, delegate (MenuAddon a)
            {
                return a.GetType() == type;
            });
        }

        public T GetMenuTab<T>(int level) where T : MenuTab
        {
            if (ShopUpgrades.Length == 0) { return null; }

            level = Mathf.Clamp(level, 0, ShopUpgrades.Length - 1);
            MenuTab tempTab = ShopUpgrades[level].MenuTabs.Find(delegate (MenuTab x)
            {
                // Exact type match again: a tab deriving from T is not returned.
                return x.GetType() == typeof(T);
            });

            return tempTab as T;
        }

        public T[] GetMenuTabs<T>() where T : MenuTab
        {
            int length = ShopUpgrades.Length;
            if (length == 0) { return null; }
            T[] tabs = new T[length];
            for (int i = 0; i < length; i++)
            {
                tabs[i] = ShopUpgrades[i].MenuTabs.Find(delegate (MenuTab x)
                {
                    return x.GetType() == typeof(T);
                }) as T;

                // All-or-nothing: if any level lacks a tab of type T, the whole call returns null.
                if (tabs[i] == null) { return null; }
            }

            return tabs;
        }

        public T GetMenuTab<T>() where T : MenuTab
        {
            return GetMenuTab<T>(GetLevel());
        }

        public void AddUpgradeItem(InventoryItem item)
        {
            if (SaveData == null) { Load(); }

            // Deposits merge by item type, so two deposits of one type become a single entry with
            // the summed amount.
            InventoryItem tempItem = SaveData.UpgradeItems.Find(delegate (InventoryItem a)
            {
                return a.Type == item.Type;
            });

            if (tempItem != null)
            {
                tempItem.Amount += item.Amount;
            }
            else
            {
                // A new InventoryItem is stored rather than the caller's object, so later changes
                // to the argument do not alter saved data.
                SaveData.UpgradeItems.Add(new InventoryItem(item.Type, item.Amount));
            }

            Save();
        }

        public float GetUpgradeItemAmount(ItemType type)
        {
            if (SaveData == null) { Load(); }
            InventoryItem tempItem = SaveData.UpgradeItems.Find(delegate (InventoryItem a)
            {
                return a.Type == type;
            });

            if (tempItem != null)
            {
                return tempItem.Amount;
            }
            return 0f;
        }

        protected virtual void OnUpdateEvent()
        {
            if (OnDataChange != null) { OnDataChange(); }
        }
    }

    [Serializable]
    [CreateAssetMenu(fileName = "ShopData", menuName = "Warships/Hub/ShopData")]
    public class ShopData : MenuBaseData
    {
        [Header("Menu prefab")]
        public GameObject ShopPrefab;
    }

    [Serializable]
    public class ShopUpgrade : ScriptableObject
    {
        public TreasureID[] TreasureRequirements;
        [HideInInspector]
        public MenuBaseData MenuBaseData;

        [I2.Loc.TermsPopup]
        public string UpgradeDescription;
        public List<InventoryItem> UpgradeItems = new List<InventoryItem>();

        public List<MenuTab> MenuTabs = new List<MenuTab>();
    }
}
