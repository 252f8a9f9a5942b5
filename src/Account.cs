/*
 * Holds the player's persistent account state as one singleton: currencies, inventories, quests,
 * treasure maps, ship and equipment choice, level and experience, ammo, specials and control
 * settings. Ini subscribes change handlers, then Load reads every value from SecurePlayerPrefs,
 * and Save writes them back under the same keys. The first tracked change, or the first Save,
 * subscribes Save to scene loads, quit, pause, focus loss and IAP purchases. The Unity lifecycle
 * callbacks at the end turn into those EventManager events. Ship stats are computed lazily from
 * the current ship and its equipment, and cached until UpdateStats runs again. Death piles keep
 * copies of dropped cargo until they are collected and restored.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using WelbeVel;
using WelbeVel.UI;
using WelbeVel.Analytics;
using WelbeVel.SocialPlatforms;
using WelbeVel.Tools;
using WelbeVel.Serialize;
using WelbeVel.Equipment;
using WelbeVel.RemoteConfig;
using WelbeVel.IAP;
using WelbeVel.IAP.Products;
using WelbeVel.Quests;
using static WelbeVel.Quests.QuestGenerator;

public class Account : Singleton<Account>
{

    #region Menus

    [Header("Menus")]
    [MenuName]
    public string ShopMenu = "IAP";

    #endregion

    #region Save Data

    /// <summary>
    /// Raised by AccountChanged. Currency setters, UnlockCommandor and GainExperience call it, so
    /// listeners can refresh.
    /// </summary>
    public System.Action OnChanged;

    [Header("Save Values")]
    public CurrencyProperty HardCurrencyProperty = new CurrencyProperty(0, false, "Gold");
    [System.Obsolete("Use Account.Instance.HardCurrencyProperty.AddCurrency(MyAmount)")]
    public int HardCurrency
    {
        get { return HardCurrencyProperty.Property; }
        // Writes through to the CurrencyProperty and also raises AccountChanged, which a direct
        // AddCurrency call may not do. EventManager_OnPickup still adds gold through this setter.
        set
        {
            HardCurrencyProperty.Property = value;
            AccountChanged();
        }
    }

    public CurrencyProperty IapCurrencyProperty = new CurrencyProperty(0, false, "Gems");
    [System.Obsolete("Use Account.Instance.IapCurrencyProperty.AddCurrency(MyAmount)")]
    public int IAPCurrency
    {
        get { return IapCurrencyProperty.Property; }
        set
        {
            IapCurrencyProperty.Property = value;
            AccountChanged();
        }
    }

    public ObservableProperty<List<QuestData>> QuestData = new ObservableProperty<List<QuestData>>(new List<QuestData>());


    /// <summary>
    /// Last issued quest id. Load and Save persist it under "NewQuestID".
    /// </summary>
    private ObservableProperty<int> _newQuestID = new ObservableProperty<int>(0);
    public int NewQuestID
    {
        // Every read advances the counter before returning it. After a fresh save the first id
        // handed out is 1, and merely reading the property changes saved state.
        get
        {
            _newQuestID.Property += 1;
            return _newQuestID.Property;
        }
    }

    public ObservableProperty<List<generatedQuests>> generatedQuests = new ObservableProperty<List<generatedQuests>>(new List<generatedQuests>());
    public ObservableProperty<List<generatedQuests>> CurrentQuests = new ObservableProperty<List<generatedQuests>>(new List<generatedQuests>());

    public ObservableProperty<List<TreasureID>> CollectedTreasures = new ObservableProperty<List<TreasureID>>(new List<TreasureID>());
    public ObservableProperty<List<TreasureID>> ActiveTreasureMaps = new ObservableProperty<List<TreasureID>>(new List<TreasureID>());


    public ObservableProperty<List<InventoryItem>> ShipInventory = new ObservableProperty<List<InventoryItem>>(new List<InventoryItem>());
    public ObservableProperty<List<InventoryItem>> HubInventory = new ObservableProperty<List<InventoryItem>>(new List<InventoryItem>());

    /// <summary>
    /// Index-aligned with cachedInventories. Every add and removal in the death code touches both
    /// lists at the same index. Capacity 3 matches the pile cap in DropInventoryOnDeath.
    /// </summary>
    private List<DeathInventoryPile> deathInventoryPiles = new List<DeathInventoryPile>(3);
    private List<StoredInventory> cachedInventories = new List<StoredInventory>(3);
    public ObservableProperty<int> CameraZoomDistance = new ObservableProperty<int>(0);
    [SerializeField]
    public ObservableProperty<ThrottleType> _movementControls = new ObservableProperty<ThrottleType>(ThrottleType.Wheel);
    public ThrottleType MovementControls
    {
        get { return _movementControls.Property; }
    }

    public ObservableProperty<int> WarehouseStackSize = new ObservableProperty<int>(0);

    public ObservableProperty<string> CurrentShipId = new ObservableProperty<string>("El_Gigante");

    /// <summary>
    /// More like Load state data, not really a save
    /// </summary>
    protected ShipStats _currentShipSaveData;
    public ShipStats CurrentShipSaveData
    {
        // Built lazily from CurrentPlayerShipData on first read. Changing CurrentShipId does not
        // clear this cache; only the setter replaces it.
        get
        {
            if (_currentShipSaveData == null)
            {
                _currentShipSaveData = CurrentPlayerShipData.GetShipStats();
            }
            return _currentShipSaveData;
        }
        set
        {
            _currentShipSaveData = value;
        }
    }

    public ObservableProperty<string> CurrentSailUpgradeId = new ObservableProperty<string>(string.Empty);
    public ObservableProperty<string> CurrentGunUpgradeId = new ObservableProperty<string>(string.Empty);
    public ObservableProperty<List<string>> OwnedEquipment = new ObservableProperty<List<string>>(new List<string>());

    public PlayerShipData _PlayerShipData;
    public PlayerShipData CurrentPlayerShipData
    {
        // Looked up from Database by CurrentShipId on first read, then cached. A later change to
        // CurrentShipId is not picked up until the setter assigns a new value or null.
        get
        {
            if (_PlayerShipData == null)
            {
                _PlayerShipData = Database.Instance.GetShipData(CurrentShipId.Property);
            }
            return _PlayerShipData;
        }
        set
        {
            _PlayerShipData = value;
        }
    }

    protected ObservableProperty<int> _currentMainQuestIndex = new ObservableProperty<int>(0);
    protected ObservableProperty<int> _currentStoryQuestIndex = new ObservableProperty<int>(0);
    public ObservableProperty<List<int>> ShownStoryLineReachedLevelNarrative = new ObservableProperty<List<int>>(new List<int>());


    public int CurrentMainQuestIndex
    {
        get { return _currentMainQuestIndex.Property; }
        set
        {
            _currentMainQuestIndex.Property = value;
        }
    }

    public int CurrentStoryQuestIndex
    {
        get { return _currentStoryQuestIndex.Property; }
        set
        {
            _currentStoryQuestIndex.Property = value;
        }
    }


    public ObservableProperty<int> CurrentCommandorIndex = new ObservableProperty<int>(0);
    protected ObservableProperty<List<int>> _unlockedCommandors = new ObservableProperty<List<int>>(new List<int>());

    public CommanderDataObject CurrentCommander
    {
        // Returns null when the database has no commanders or the index is negative. Otherwise it
        // indexes Commanders directly with the stored index.
        get
        {
            Database d = Database.Instance;

            if (d.Commanders.Count > 0 && CurrentCommandorIndex.Property >= 0)
            {
                return d.Commanders[CurrentCommandorIndex.Property];
            }
            return null;
        }
    }


    //Xp
    protected ObservableProperty<int> _level = new ObservableProperty<int>(0);
    public int Level
    {
        get { return _level.Property; }
    }

    protected ObservableProperty<int> _experience = new ObservableProperty<int>(0);
    public int Experience
    {
        get { return _experience.Property; }
    }

    protected ObservableProperty<float> _dynamicDifficulty = new ObservableProperty<float>(0);
    protected ObservableProperty<float> _dynamicDifficultyModifier = new ObservableProperty<float>(0);
    public const float DynamicDifficultyModifierBase = 2f;
    public const float DynamicDifficultyModifierIncrement = 1f;

    public RemoteConfigObject DynamicDifficultyRCO = new RemoteConfigObject();
    /// <summary>
    /// -1 means the remote-config hook is not set up yet. It is separate from the saved
    /// _dynamicDifficultyModifier property.
    /// </summary>
    private float dynamicDifficultyModifier = -1;

    public float DynamicDifficulty
    {
        get { return _dynamicDifficulty.Property; }
        set
        {
            // On the first assignment, the modifier starts at 0.25 and a remote-config callback is
            // registered that replaces it whenever the remote value validates.
            if (dynamicDifficultyModifier == -1)
            {
                dynamicDifficultyModifier = 0.25f;
                DynamicDifficultyRCO.OnValidate((val) =>
                {
                    dynamicDifficultyModifier = (float)val;
                });
            }
            // Clamps to [-Level, Level * modifier]. With Level 8 and modifier 0.25 the range is
            // [-8, 2], so assigning 5 stores 2. At level 0 the value is always forced to 0.
            _dynamicDifficulty.Property = Mathf.Clamp(value, -Level, Level * dynamicDifficultyModifier);
            Debug.Log("Dynamic Difficulty is now: " + _dynamicDifficulty.Property);
        }
    }
    public float DynamicDifficultyModifier
    {
        get { return _dynamicDifficultyModifier.Property; }
        set { _dynamicDifficultyModifier.Property = value; }
    }

    #region Special Offers

    private bool shownSpecialOffer = false;
    public bool ShownSpecialOffer
    {
        get
        {
            // Reads the start-up count once, defaulting to 1. While it is below 3 the getter
            // reports the offer as already shown, which keeps offers away in early sessions.
            if (startUpCounter == -1)
            {
                startUpCounter = PlayerPrefs.GetInt("StartUpCounter", 1);
            }

            if (startUpCounter < 3)
                return true;

            // After 600 seconds of real time since the last showing, the flag resets so the offer
            // can appear again. lastShownTime starts at -600, so the first check passes
            // immediately.
            if (Time.realtimeSinceStartup - lastShownTime >= 600)
            {
                shownSpecialOffer = false;
            }

            return shownSpecialOffer;
        }
        set
        {
            // Only a false-to-true change records the time and bumps SpecialOfferShownCounter.
            // Setting true again while already shown counts nothing.
            if (!shownSpecialOffer && value)
            {
                lastShownTime = Time.realtimeSinceStartup;
                SpecialOfferShownCounter += 1;
            }
            shownSpecialOffer = value;
        }
    }

    private bool canSave = true;
    private float timeBeforeNewSave = 3f;
    public int SpecialOfferShownCounter = 0;

    #endregion

    #region Ads and IAP
    /// <summary>
    /// -1 means not computed yet. 0 means ads are shown and 1 means no ads. The same tri-state
    /// applies to _madePurchase below.
    /// </summary>
    private int _noAds = -1;
    private int _madePurchase = -1;
    private float lastShownTime = -600f;
    private const string MadePurchaseKey = "MadePurchaseKey";
    private int startUpCounter = -1;
    /// <summary>
    /// Compared against the Game_Time stat, read as seconds, so 36000 is ten hours of play before
    /// ads start.
    /// </summary>
    private int adCooldown = 36000;

    public bool NoAds
    {
        get
        {
            // Ads turn on only for players who never purchased and have played past adCooldown.
            // The result is cached until MadePurchase is set, and game time accumulated after the
            // first read does not change it.
            if (_noAds == -1)
            {
                long gameTimeSeconds = PlayerStatsManager.Instance.GetStat(PlayerStatsUpdater.Game_Time);
                _noAds = (!MadePurchase && (gameTimeSeconds > adCooldown)) ? 0 : 1;
            }
            return _noAds == 0 ? false : true;
        }
    }

    public bool MadePurchase
    {
        get
        {
            if (_madePurchase == -1)
            {
                _madePurchase = SecurePlayerPrefs.GetInt(MadePurchaseKey, 0);
            }
            return _madePurchase == 0 ? false : true;
        }
        set
        {
            // Persists the flag and clears the cached NoAds value so the next read recomputes it
            // with the new purchase state.
            _madePurchase = !value ? 0 : 1;
            SecurePlayerPrefs.SetInt(MadePurchaseKey, _madePurchase);
            _noAds = -1;
        }
    }
    #endregion
    #region Dynamic Data
    public ObservableProperty<Dictionary<SpecialType, int>> SpecialPowerAmounts = new ObservableProperty<Dictionary<SpecialType, int>>(new Dictionary<SpecialType, int> { { SpecialType.Repair, 0 }, { SpecialType.Torpedo, 0 }, { SpecialType.Missile, 0 }, { SpecialType.Airstrike, 0 } });
    public ObservableProperty<Dictionary<ProjectileType, int>> AmmoAmounts = new ObservableProperty<Dictionary<ProjectileType, int>>(new Dictionary<ProjectileType, int>());
    public ObservableProperty<string> PowerUpsData = new ObservableProperty<string>(string.Empty);


    #endregion
    #endregion

    private bool _saveLocked = false;
    private bool sessionStarted = false;
    public bool SessionStarted
    {
        // Returns false on the first read and true on every read after, so a caller can detect the
        // first check of the session.
        get
        {
            bool x = sessionStarted;
            sessionStarted = true;
            return x;
        }
    }

    protected override void Ini()
    {
        // Handlers are attached before Load so change events raised while loading reach
        // OnSavedPropertyChanged. The direct currency-to-Save hooks are added after Load so
        // loading itself does not run them.
        SubscribeToSavedProperties();
        Load();

        HardCurrencyProperty.OutOfCurrency += () =>
        {
            OutOfCurrency(CurrencyType.HardCurrency);
        };

        IapCurrencyProperty.OutOfCurrency += () =>
        {
            OutOfCurrency(CurrencyType.IAPCurrency);
        };

        HardCurrencyProperty.OnChanged += Save;
        IapCurrencyProperty.OnChanged += Save;

        // When SecurePlayerPrefs reports data loaded, the whole account is reloaded over the
        // values currently in memory.
        SecurePlayerPrefs.OnDataLoaded += OnDataLoaded;
    }

    private void OnDataLoaded()
    {
        Load();
    }

    private void OnEnable()
    {
        EventManager.OnMovementControlSetup += EventManager_OnRequestMovementControls;
        EventManager.OnMovementSetupChanged += EventManager_OnMovementControlsChanged;
        EventManager.OnRequestRotateControlSetup += EventManager_OnRequestRotateControlSetup;
        EventManager.OnRotateControlSetupChanged += EventManager_OnRotateControlsChanged;
        EventManager.OnPickup += EventManager_OnPickup;
        EventManager.OnRequestAmmoAmounts += EventManager_OnRequestAmmoAmounts;
        EventManager.OnRequestAmmoAmount += EventManager_OnRequestAmmoAmount;
        EventManager.OnAmmoUsed += EventManager_OnAmmoUsed;
        // Every scene load clears the save lock set by LockSave.
        EventManager.OnLoadScene += UnlockSave;

        // Each time the component is enabled, the quest generator writes its active and current
        // quest lists.
        QuestGenerator.SaveActiveQuestData();
        QuestGenerator.SaveCurrentQuestData();
    }
    private void OutOfCurrency(CurrencyType currencyType)
    {
        MenuInfo menu = MenuManager.Instance.OpenMenu(ShopMenu);
        if (menu != null)
        {
            UISwitchMenu sMenu = menu.MenuRect.GetComponent<UISwitchMenu>();
            if (sMenu != null)
            {
                // Picks the shop tab by currency: index 2 for hard currency and index 1 for IAP
                // currency.
                sMenu.SetSelection(currencyType == CurrencyType.HardCurrency ? 2 : 1);
            }
        }
    }

    private void OnDisable()
    {
        EventManager.OnMovementControlSetup -= EventManager_OnRequestMovementControls;
        EventManager.OnMovementSetupChanged -= EventManager_OnMovementControlsChanged;
        EventManager.OnRequestRotateControlSetup -= EventManager_OnRequestRotateControlSetup;
        EventManager.OnRotateControlSetupChanged -= EventManager_OnRotateControlsChanged;
        EventManager.OnPickup -= EventManager_OnPickup;
        EventManager.OnRequestAmmoAmounts -= EventManager_OnRequestAmmoAmounts;
        EventManager.OnRequestAmmoAmount -= EventManager_OnRequestAmmoAmount;
        EventManager.OnAmmoUsed -= EventManager_OnAmmoUsed;
        EventManager.OnLoadScene -= UnlockSave;

    }

    private void SubscribeToSaveTriggers()
    {
        EventManager.OnLoadScene += Save;
        EventManager.OnApplicationQuit += Save;
        EventManager.OnApplicationPaused += Save;
        EventManager.OnApplicationLostFocus += Save;
        IAPManager.Instance.OnPurchase.AddListener(OnProductPurchase);
        // Marks the triggers as attached so OnSavedPropertyChanged does not subscribe Save a
        // second time.
        shouldSave = true;
    }

    private void UnsubscribeFromSaveTriggers()
    {
        EventManager.OnLoadScene -= Save;
        EventManager.OnApplicationQuit -= Save;
        EventManager.OnApplicationPaused -= Save;
        EventManager.OnApplicationLostFocus -= Save;
        IAPManager.Instance.OnPurchase.RemoveListener(OnProductPurchase);
        // Clearing shouldSave means the next tracked change or Save will attach the triggers
        // again.
        shouldSave = false;
    }

    private void OnProductPurchase(IAPProduct product)
    {
        Save();
    }

    #region Inventory

    /// <summary>
    /// For the hub this takes only the first entry of the given type. For the ship it sums every
    /// stack of that type. Amounts are truncated to int.
    /// </summary>
    public int GetItemCount(InventoryType inventoryType, ItemType itemType)
    {
        int totalCount = 0;
        switch (inventoryType)
        {
            case InventoryType.HubInventory:
                totalCount = (int)HubInventory.Property.Find(x => x.Type == itemType).Amount;
                break;
            case InventoryType.ShipInventory:
                List<InventoryItem> lootInventory = ShipInventory.Property.FindAll(x => x.Type == itemType);
                for (int i = 0; i < lootInventory.Count; i++)
                {
                    totalCount += (int)lootInventory[i].Amount;
                }
                break;
        }
        return totalCount;
    }

    public bool InventoryHasSpace(InventoryType inventoryType, ItemType itemType, int amount)
    {
        int b;
        return InventoryHasSpace(inventoryType, itemType, amount, out b);
    }

    public bool InventoryHasSpace(InventoryType inventoryType, ItemType itemType, int amount, out int spaceLeft)
    {
        bool hasSpace = true;
        spaceLeft = amount;
        // ItemType.None (gold) skips every capacity check. spaceLeft then stays equal to amount,
        // so the result is true.
        if (itemType != ItemType.None)
        {
            switch (inventoryType)
            {
                case InventoryType.HubInventory:
                    spaceLeft = InventoryBehaviour.GetAvailableSpaceLeft(HubInventory.Property, itemType, false, WarehouseStackSize.Property);
                    break;
                case InventoryType.ShipInventory:
                    // Ship stacks are limited by the cargo upgrade rounded up (7.2 gives 8), and
                    // the total by GetShipInventorySpace. The hub uses WarehouseStackSize with no
                    // total limit passed.
                    spaceLeft = InventoryBehaviour.GetAvailableSpaceLeft(ShipInventory.Property, itemType, true, Mathf.CeilToInt(CalcUpgrade(UpgradeSlotType.Cargo)), GetShipInventorySpace());
                    break;
            }
        }

        hasSpace = spaceLeft >= amount;
        return hasSpace;
    }

    public int GetShipInventorySpace()
    {
        if (CurrentPlayerShipData == null)
        {
            return 0;
        }

        // Interpolates the global ship-inventory range by the ship's own InventorySpace factor and
        // rounds to the nearest int. Without ship data the space is 0.
        return Mathf.RoundToInt(Database.Instance.GlobalStats.ShipInventorySpace.Lerp(CurrentPlayerShipData.InventorySpace));
    }

    public void AddInventoryItem(InventoryType inventoryType, InventoryItem item)
    {
        // Gold is refused here because ItemType.None is meant to be added to the currency instead.
        if (item.Type == ItemType.None)
        {
            Debug.LogError("ItemType.None means gold, this should be added directly to the currency");
            return;
        }

        switch (inventoryType)
        {
            case InventoryType.HubInventory:
                InventoryBehaviour.AddInventoryItem(HubInventory.Property, item.Type, (int)item.Amount, WarehouseStackSize.Property);
                break;
            case InventoryType.ShipInventory:
                // Uses the same stack and space limits as InventoryHasSpace. Callers that need a
                // guarantee should check space first.
                InventoryBehaviour.AddInventoryItem(ShipInventory.Property, item.Type, (int)item.Amount, Mathf.CeilToInt(CalcUpgrade(UpgradeSlotType.Cargo)), true, GetShipInventorySpace());
                break;
        }

        // Both hub events fire for either inventory type after the add.
        HubEvents.ItemChanged(inventoryType, item.Type);
        HubEvents.ItemAmountChanged(inventoryType, item);
    }

    public void RemoveInventoryItem(InventoryType inventoryType, InventoryItem item)
    {
        // Unlike AddInventoryItem, removal raises no HubEvents. The last argument tells
        // DeductInventoryItem it is working on the ship inventory.
        List<InventoryItem> items = GetInventoryItem(inventoryType);
        InventoryBehaviour.DeductInventoryItem(items, item.Type, (int)item.Amount, inventoryType == InventoryType.ShipInventory);
    }

    public List<InventoryItem> GetInventoryItem(InventoryType inventoryType)
    {
        switch (inventoryType)
        {
            case InventoryType.ShipInventory:
                return ShipInventory.Property;
            case InventoryType.HubInventory:
                return HubInventory.Property;
        }
        // Any other inventory type falls back to the hub inventory.
        return HubInventory.Property;
    }

    #endregion

    #region Purchase 

    public virtual bool PurchaseItem(int value, CurrencyType currencyType)
    {
        // Delegates to the matching CurrencyProperty. An unhandled currency type buys nothing and
        // returns false.
        switch (currencyType)
        {
            case CurrencyType.HardCurrency:
                return HardCurrencyProperty.PurchaseItem(value);
            case CurrencyType.IAPCurrency:
                return IapCurrencyProperty.PurchaseItem(value);
        }
        return false;
    }

    public virtual bool PurchaseItem(int value, CurrencyType currencyType, Vector3 UIPosition)
    {
        switch (currencyType)
        {
            case CurrencyType.HardCurrency:
                return HardCurrencyProperty.PurchaseItem(value, UIPosition);
            case CurrencyType.IAPCurrency:
                return IapCurrencyProperty.PurchaseItem(value, UIPosition);
        }
        return false;
    }

    public void UnlockCommandor(int index)
    {
        // Indices are kept unique. AccountChanged is raised even if the commander was already
        // unlocked.
        if (!_unlockedCommandors.Property.Contains(index))
        {
            _unlockedCommandors.Property.Add(index);
        }

        AccountChanged();
    }

    public bool CommandorUnlocked(int index)
    {
        return _unlockedCommandors.Property.Contains(index);
    }

    #endregion

    #region Events

    private void EventManager_OnPickup(PickupType pickup, float amount)
    {
        switch (pickup)
        {
            case PickupType.Gold:
                HardCurrency += (int)amount;
                break;
        }
    }

    private void EventManager_OnAmmoUsed(ProjectileType type, int amount)
    {

        // Any use of cannonballs resets their count to -1, the marker Load uses for unlimited
        // ammo.
        if (amount > 0 && type == ProjectileType.Cannonball)
        {
            AmmoAmounts.Property[type] = -1;
        }
        else if (amount > 0 && AmmoAmounts.Property[type] > 0)
        {
            // Other ammo is reduced but never below 0. With 3 in stock, using 5 leaves 0. Counts
            // of 0 or -1 are left as they are, so unlimited stock stays -1. The type must already
            // be a key, which Load guarantees for every ProjectileType.
            AmmoAmounts.Property[type] = Math.Max(AmmoAmounts.Property[type] - amount, 0);
        }
    }

    private void EventManager_OnRequestAmmoAmounts(Action<ProjectileType, int> item)
    {
        // Casts 0..N-1 to ProjectileType, so this relies on the enum values being contiguous from
        // zero. The same holds in Load and SaveAmmo.
        for (int i = 0; i < Enum.GetValues(typeof(ProjectileType)).Length; i++)
        {
            item.Invoke((ProjectileType)i, AmmoAmounts.Property[(ProjectileType)i]);
        }
    }

    private int EventManager_OnRequestAmmoAmount(ProjectileType item)
    {
        if (AmmoAmounts.Property.ContainsKey(item))
        {
            return AmmoAmounts.Property[item];
        }
        return 0;
    }

    private void EventManager_OnRequestMovementControls(Action<int> cb)
    {
        cb.Invoke((int)_movementControls.Property);
    }

    private void EventManager_OnMovementControlsChanged(int item)
    {
        _movementControls.Property = (ThrottleType)item;
    }

    private void EventManager_OnRequestRotateControlSetup(Action<int> cb)
    {
        // The rotate-control setting lives only in SecurePlayerPrefs under "RotateControls" and is
        // written straight away, outside Save.
        cb.Invoke(SecurePlayerPrefs.GetInt("RotateControls", (int)ControlType.Touch));
    }

    private void EventManager_OnRotateControlsChanged(int item)
    {
        SecurePlayerPrefs.SetInt("RotateControls", item);
    }

    #endregion

    #region Dynamic Data

    /// <summary>
    /// Adds to an existing count or creates the entry. Adding to a -1 unlimited marker changes it
    /// like any other number.
    /// </summary>
    public void AddAddAmmo(ProjectileType type, int amount)
    {
        if (AmmoAmounts.Property.ContainsKey(type))
        {
            AmmoAmounts.Property[type] += amount;
        }
        else
        {
            AmmoAmounts.Property.Add(type, amount);
        }
    }
    #endregion

    public void GainExperience(int amount)
    {
        if (PowerUpsManager.Instance.HasActivePowerUp(PowerUpType.DoubleExperience))
        {
            // The double-experience power-up doubles the amount before it is applied.
            amount *= 2;
        }
        // The threshold grows by 50 per level: 100 at level 0, 200 at level 2.
        int RequiredExperience = 100 + (50 * _level.Property);
        _experience.Property += amount;

        // At most one level is gained per call, and any surplus stays in _experience. At level 2
        // with 180 experience, gaining 30 gives 210, level 3 and 10 left over. LevelUp receives
        // 180, 4 and 200.
        if (_experience.Property >= RequiredExperience)
        {
            _level.Property += 1;
            LevelUp(_experience.Property - amount, _level.Property + 1, RequiredExperience);
            _experience.Property -= RequiredExperience;
            AnalyticsManager.CreateEvent(AnalyticsEventType.LevelUp);
            // The header is given the stored level plus one.
            HeaderUI.UpdateLevel((_level.Property + 1));
            PlayerStatsManager.Instance.IncrementStat(PlayerStatsUpdater.Leveled_Up, 1);
            SocialStatsManager.Instance.IncrementCollection(PlayerStatsUpdater.Leveled_Up);
        }
        AccountChanged();
        HeaderUI.UpdateExp();
    }

    void LevelUp(int exp, int NewLevel, int reqExp)
    {
        // The level-up handler is optional. Without an instance, only the stored values change.
        if (LevelUpHandler.instance != null)
            LevelUpHandler.instance.LevelUp(exp, NewLevel, reqExp);
    }

    #region Save & Load
    public void Load()
    {
        CurrentGunUpgradeId.Property = SecurePlayerPrefs.GetString("GunUpgradeId", string.Empty);
        CurrentSailUpgradeId.Property = SecurePlayerPrefs.GetString("SailUpgradeId", string.Empty);

        // Missing keys fall back to defaults: 0 gold and 5 gems.
        HardCurrencyProperty.HardSetProperty = SecurePlayerPrefs.GetInt("HardCurrency", 0);
        IapCurrencyProperty.HardSetProperty = SecurePlayerPrefs.GetInt("IAPCurrency", 5);
        Debug.Log("Loading IAP Currency with: " + IapCurrencyProperty.Property);
        CurrentCommandorIndex.Property = SecurePlayerPrefs.GetInt("CurrentCommandorIndex", 0);
        // Each XML list falls back to an empty list when deserialization yields null, so later
        // code can add to it without checks.
        _unlockedCommandors.Property = SerializeToString.XmlDeserializeFromString<List<int>>(SecurePlayerPrefs.GetString("UnlockedCommandors")) ?? new List<int>();
        ShipInventory.Property = SerializeToString.XmlDeserializeFromString<List<InventoryItem>>(SecurePlayerPrefs.GetString("ShipInventory")) ?? new List<InventoryItem>();
        HubInventory.Property = SerializeToString.XmlDeserializeFromString<List<InventoryItem>>(SecurePlayerPrefs.GetString("HubInventory"));
        OwnedEquipment.Property = SerializeToString.XmlDeserializeFromString<List<string>>(SecurePlayerPrefs.GetString("OwnedEquipment")) ?? new List<string>();

        // A saved hub inventory is passed to RepairWarehouseInventory. A missing one is replaced
        // with the default empty hub layout.
        if (HubInventory.Property != null)
        {
            InventoryBehaviour.RepairWarehouseInventory(HubInventory.Property);
        }
        else
        {
            HubInventory.Property = InventoryBehaviour.EmptyHubInventory();
        }

        // The quest list lives under "CurrentQuests", while CurrentQuests itself lives under
        // "currentQuests". The keys differ only by case and must stay distinct.
        QuestData.Property = SerializeToString.XmlDeserializeFromString<List<QuestData>>(SecurePlayerPrefs.GetString("CurrentQuests"), QuestManager.QuestTypes) ?? new List<QuestData>();
        _currentMainQuestIndex.Property = SecurePlayerPrefs.GetInt("CurrentMainQuestIndex", 0);
        _currentStoryQuestIndex.Property = SecurePlayerPrefs.GetInt("CurrentStoryQuestIndex", 0);
        ShownStoryLineReachedLevelNarrative.Property = SerializeToString.XmlDeserializeFromString<List<int>>(SecurePlayerPrefs.GetString("ShownStoryLineReachedLevelNarrative")) ?? new List<int>();
        _newQuestID.Property = SecurePlayerPrefs.GetInt("NewQuestID", 0);
        generatedQuests.Property = SerializeToString.XmlDeserializeFromString<List<generatedQuests>>(SecurePlayerPrefs.GetString("generatedQuests"));
        CurrentQuests.Property = SerializeToString.XmlDeserializeFromString<List<generatedQuests>>(SecurePlayerPrefs.GetString("currentQuests"));

        // Treasure ids are stored as plain int lists and cast back to TreasureID here.
        List<int> serializedTreasureMaps = SerializeToString.XmlDeserializeFromString<List<int>>(SecurePlayerPrefs.GetString("CollectedTreasureMaps"));
        if (serializedTreasureMaps != null)
        {
            CollectedTreasures.Property = serializedTreasureMaps.Select(treasureIndex => (TreasureID)treasureIndex).ToList();
        }
        else
        {
            CollectedTreasures.Property = new List<TreasureID>();
        }

        serializedTreasureMaps = SerializeToString.XmlDeserializeFromString<List<int>>(SecurePlayerPrefs.GetString("ActiveTreasureMaps"));
        if (serializedTreasureMaps != null)
        {
            ActiveTreasureMaps.Property = serializedTreasureMaps.Select(treasureIndex => (TreasureID)treasureIndex).ToList();
        }
        else
        {
            ActiveTreasureMaps.Property = new List<TreasureID>();
        }
        // Must run after both treasure lists and the main quest index are loaded, because it reads
        // all three.
        RepairTreasureQuestsForOldSaveData();

        _level.Property = SecurePlayerPrefs.GetInt("Level", 0);
        _experience.Property = SecurePlayerPrefs.GetInt("Experience", 0);
        // Loaded before the old index check below, so a leftover "CurrentShipIndex" overrides it.
        CurrentShipId.Property = SecurePlayerPrefs.GetString("CurrentShipId", "El_Gigante");

        _dynamicDifficulty.Property = SecurePlayerPrefs.GetFloat("DynamicDifficulty", 0);
        _dynamicDifficultyModifier.Property = SecurePlayerPrefs.GetFloat("DynamicDifficultyModifier", DynamicDifficultyModifierBase);

        int OldShipIndex = SecurePlayerPrefs.GetInt("CurrentShipIndex", -1);
        // A stored index is converted to the ship's ID, then reset to -1 so the conversion happens
        // only once.
        if (OldShipIndex != -1)
        {
            CurrentShipId.Property = Database.Instance.GetShip(OldShipIndex).ID;
            SecurePlayerPrefs.SetInt("CurrentShipIndex", -1);
        }

        // When unsaved, the default is the minimum of the global warehouse stack range, rounded.
        WarehouseStackSize.Property = SecurePlayerPrefs.GetInt("WarehouseStackSize", Mathf.RoundToInt(Database.Instance.GlobalStats.WarehouseMaxStackSize.Min));

        // The default has six '%'-separated fields, matching the three position and three rotation
        // values Save writes.
        PlayerData.SetMapLocation(SecurePlayerPrefs.GetString("PlayerMapPosition", "0.00%0.00%0.00%0.00%0.00%0.00"));
        PlayerData.SetHealthModifiers(SecurePlayerPrefs.GetString("PlayerMapHealth", string.Empty));
        CameraZoomDistance.Property = SecurePlayerPrefs.GetInt("CameraZoomDistance", 0);
        PowerUpsData.Property = SecurePlayerPrefs.GetString("PowerUps", string.Empty);
        // Ammo is rebuilt from scratch so each ProjectileType ends up with exactly one entry.
        if (AmmoAmounts.Property.Count > 0)
        {
            AmmoAmounts.Property.Clear();
        }

        for (int i = 0; i < Enum.GetValues(typeof(ProjectileType)).Length; i++)
        {
            ProjectileData D = Database.Instance.GetProjectile((ProjectileType)i);
            if (D != null && D.IsUnlimitedAmmo)
            {
                // Unlimited projectiles get -1 regardless of what was saved. Others load under the
                // enum name as key.
                AmmoAmounts.Property.Add((ProjectileType)i, -1);
            }
            else
            {
                AmmoAmounts.Property.Add((ProjectileType)i, SecurePlayerPrefs.GetInt("" + (ProjectileType)i, 0));
            }
        }
        _movementControls.Property = (ThrottleType)SecurePlayerPrefs.GetInt("MovementControls", 0);
        // Specials are keyed by "Special" plus the enum name. Every SpecialType value is set,
        // including any not in the initial dictionary.
        foreach (SpecialType special in Enum.GetValues(typeof(SpecialType))) SpecialPowerAmounts.Property[special] = SecurePlayerPrefs.GetInt("Special" + special, 0);
    }

    bool shouldSave = false;
    float lastSaveTime = 0;

    /// <summary>
    /// Writes every persisted value under the same keys Load reads, then commits with
    /// SecurePlayerPrefs.Save.
    /// </summary>
    public void Save()
    {
        SecurePlayerPrefs.SetString("GunUpgradeId", CurrentGunUpgradeId.Property);
        SecurePlayerPrefs.SetString("SailUpgradeId", CurrentSailUpgradeId.Property);

        SecurePlayerPrefs.SetInt("HardCurrency", HardCurrencyProperty.Property);
        SecurePlayerPrefs.SetInt("IAPCurrency", IapCurrencyProperty.Property);
        SecurePlayerPrefs.SetInt("CurrentCommandorIndex", CurrentCommandorIndex.Property);
        SecurePlayerPrefs.SetString("UnlockedCommandors", SerializeToString.XmlSerializeToString(this._unlockedCommandors.Property));

        SecurePlayerPrefs.SetString("ShipInventory", SerializeToString.XmlSerializeToString(ShipInventory.Property));
        SecurePlayerPrefs.SetString("HubInventory", SerializeToString.XmlSerializeToString(HubInventory.Property));
        SecurePlayerPrefs.SetString("OwnedEquipment", SerializeToString.XmlSerializeToString(OwnedEquipment.Property));
        SecurePlayerPrefs.SetInt("CurrentMainQuestIndex", _currentMainQuestIndex.Property);
        SecurePlayerPrefs.SetInt("CurrentStoryQuestIndex", _currentStoryQuestIndex.Property);
        SecurePlayerPrefs.SetString("ShownStoryLineReachedLevelNarrative", SerializeToString.XmlSerializeToString(ShownStoryLineReachedLevelNarrative.Property));

        SecurePlayerPrefs.SetString("CurrentQuests", SerializeToString.XmlSerializeToString(QuestData.Property, QuestManager.QuestTypes));

        SecurePlayerPrefs.SetInt("NewQuestID", _newQuestID.Property);
        SecurePlayerPrefs.SetString("generatedQuests", SerializeToString.XmlSerializeToString(generatedQuests.Property));
        SecurePlayerPrefs.SetString("currentQuests", SerializeToString.XmlSerializeToString(CurrentQuests.Property));

        SecurePlayerPrefs.SetString("CollectedTreasureMaps", SerializeToString.XmlSerializeToString(CollectedTreasures.Property.Select(treasureID => (int)treasureID).ToList()));
        SecurePlayerPrefs.SetString("ActiveTreasureMaps", SerializeToString.XmlSerializeToString(ActiveTreasureMaps.Property.Select(treasureID => (int)treasureID).ToList()));

        SecurePlayerPrefs.SetInt("Level", _level.Property);
        SecurePlayerPrefs.SetInt("Experience", _experience.Property);

        SecurePlayerPrefs.SetFloat("DynamicDifficulty", _dynamicDifficulty.Property);
        SecurePlayerPrefs.SetFloat("DynamicDifficultyModifier", _dynamicDifficultyModifier.Property);

        SecurePlayerPrefs.SetString("CurrentShipId", CurrentShipId.Property);

        SecurePlayerPrefs.SetInt("WarehouseStackSize", WarehouseStackSize.Property);
        // Position and rotation are joined with '%' in the order Load's default string expects.
        SecurePlayerPrefs.SetString("PlayerMapPosition", "" + PlayerData.MapLocation.x + "%" + PlayerData.MapLocation.y + "%" + PlayerData.MapLocation.z + "%" + PlayerData.MapRotation.x + "%" + PlayerData.MapRotation.y + "%" + PlayerData.MapRotation.z);
        SecurePlayerPrefs.SetString("PlayerMapHealth", PlayerData.GetHealthString());
        SecurePlayerPrefs.SetString("PowerUps", PowerUpsData.Property);
        SaveAmmo();
        foreach (SpecialType special in Enum.GetValues(typeof(SpecialType))) SecurePlayerPrefs.SetInt("Special" + special, SpecialPowerAmounts.Property[special]);
        SecurePlayerPrefs.SetInt("MovementControls", (int)_movementControls.Property);
        SecurePlayerPrefs.SetInt("CameraZoomDistance", CameraZoomDistance.Property);


        SecurePlayerPrefs.Save();

        // Ensures the save triggers are attached after any save, even one made before a tracked
        // property changed.
        OnSavedPropertyChanged();
    }

    /// <summary>
    /// Mirrors Load's ammo loop: unlimited types are always written as -1, and any type missing
    /// from AmmoAmounts is written as 0.
    /// </summary>
    private void SaveAmmo()
    {
        for (int i = 0; i < Enum.GetValues(typeof(ProjectileType)).Length; i++)
        {
            ProjectileData D = Database.Instance.GetProjectile((ProjectileType)i);
            if (D != null && D.IsUnlimitedAmmo)
            {
                SecurePlayerPrefs.SetInt("" + (ProjectileType)i, -1);
            }
            else
            {
                int amount = 0;
                AmmoAmounts.Property.TryGetValue((ProjectileType)i, out amount);
                SecurePlayerPrefs.SetInt("" + (ProjectileType)i, amount);
            }
        }
    }

    /// <summary>
    /// Only the first call after the triggers were detached subscribes them. Later changes do
    /// nothing here, and the actual write happens on the next trigger event.
    /// </summary>
    public void OnSavedPropertyChanged()
    {
        if (shouldSave == false)
        {
            SubscribeToSaveTriggers();
        }
    }

    /// <summary>
    /// Properties not listed here, such as OwnedEquipment, _currentStoryQuestIndex and the dynamic
    /// difficulty values, do not attach triggers on their own, but every Save still writes them.
    /// </summary>
    private void SubscribeToSavedProperties()
    {
        HardCurrencyProperty.OnChanged += OnSavedPropertyChanged;
        IapCurrencyProperty.OnChanged += OnSavedPropertyChanged;
        _unlockedCommandors.OnChanged += OnSavedPropertyChanged;
        QuestData.OnChanged += OnSavedPropertyChanged;
        ShipInventory.OnChanged += OnSavedPropertyChanged;
        HubInventory.OnChanged += OnSavedPropertyChanged;
        WarehouseStackSize.OnChanged += OnSavedPropertyChanged;
        CurrentShipId.OnChanged += OnSavedPropertyChanged;
        CurrentSailUpgradeId.OnChanged += OnSavedPropertyChanged;
        CurrentGunUpgradeId.OnChanged += OnSavedPropertyChanged;
        _currentMainQuestIndex.OnChanged += OnSavedPropertyChanged;
        CurrentCommandorIndex.OnChanged += OnSavedPropertyChanged;
        _unlockedCommandors.OnChanged += OnSavedPropertyChanged;
        _level.OnChanged += OnSavedPropertyChanged;
        SpecialPowerAmounts.OnChanged += OnSavedPropertyChanged;
        AmmoAmounts.OnChanged += OnSavedPropertyChanged;
        _movementControls.OnChanged += OnSavedPropertyChanged;
        _experience.OnChanged += OnSavedPropertyChanged;
        _newQuestID.OnChanged += OnSavedPropertyChanged;
        generatedQuests.OnChanged += OnSavedPropertyChanged;
        CurrentQuests.OnChanged += OnSavedPropertyChanged;
        CameraZoomDistance.OnChanged += OnSavedPropertyChanged;
        CollectedTreasures.OnChanged += OnSavedPropertyChanged;
        ActiveTreasureMaps.OnChanged += OnSavedPropertyChanged;
        PlayerData.LocationSet.OnChanged += OnSavedPropertyChanged;
        PowerUpsData.OnChanged += OnSavedPropertyChanged;
    }

    /// <summary>
    /// Every treasure index below the main quest index is expected to be either active or
    /// collected. Missing ones are added as active. With main index 3, active {0} and collected
    /// {1}, index 2 is added.
    /// </summary>
    private void RepairTreasureQuestsForOldSaveData()
    {
        for (int i = 0; i < _currentMainQuestIndex.Property; i++)
        {
            if (ActiveTreasureMaps.Property.FindIndex(x => (int)x == i) == -1 &&
                CollectedTreasures.Property.FindIndex(x => (int)x == i) == -1)
            {
                ActiveTreasureMaps.Property.Add((TreasureID)i);
            }
        }
    }

    #endregion

    #region Callbacks & Triggers

    public void AccountChanged()
    {
        if (OnChanged != null)
        {
            OnChanged.Invoke();
        }
    }

    #endregion

    #region Quest data and navigation interface

    public QuestData[] GetQuestData()
    {
        return QuestData.Property.ToArray();
    }

    public void SetQuestData(List<Quest> quests)
    {
        // Rebuilds the list with exactly TotalQuestsCount entries in quest order, so quests must
        // hold at least that many. The generator's lists are then written as well.
        QuestData.Property = new List<QuestData>(QuestManager.TotalQuestsCount);
        for (int i = 0; i < QuestManager.TotalQuestsCount; i++)
        {
            QuestData.Property.Add(quests[i].QuestData);
        }
        QuestGenerator.SaveActiveQuestData();
        QuestGenerator.SaveCurrentQuestData();
    }

    #endregion


    #region Death and Rebirth
    /// <summary>
    /// Sets _saveLocked. UnlockSave clears it, and OnEnable subscribes UnlockSave to every scene
    /// load.
    /// </summary>
    public void LockSave()
    {
        _saveLocked = true;
    }

    public void UnlockSave()
    {
        _saveLocked = false;
    }

    [System.Serializable]
    public class DeathInventoryPile
    {
        public System.Action OnCollect;
        public List<InventoryItem> Inventory;
        public Vector3 Position;
        public bool Collected { get; protected set; }

        public DeathInventoryPile(List<InventoryItem> inventory, Vector3 position)
        {
            Inventory = inventory;
            Position = position;
            Collected = false;
        }

        public void Collect()
        {
            Collected = true;

            if (OnCollect != null)
            {
                OnCollect.Invoke();
            }
        }
    }

    public int DeathInventoryPileCount
    {
        get
        {
            return deathInventoryPiles.Count;
        }
    }

    /// <summary>
    /// Returns the pile at that index. Valid indices run from 0 to DeathInventoryPileCount minus
    /// one.
    /// </summary>
    public DeathInventoryPile DeathPilePosition(int index)
    {
        return deathInventoryPiles[index];
    }

    private class StoredInventory
    {
        public List<InventoryItem> Inventory = new List<InventoryItem>();
    }

    public void DropInventoryOnDeath()
    {
        DropInventoryOnDeath(ShipInventory.Property, true);
    }

    /// <summary>
    /// Keeps at most three piles. When three already exist, the oldest is unhooked and dropped
    /// along with its cached copy, even if the new inventory is empty and adds no pile.
    /// </summary>
    public void DropInventoryOnDeath(List<InventoryItem> inv, bool shipInventory = false)
    {
        if (deathInventoryPiles.Count >= 3)
        {
            deathInventoryPiles[0].OnCollect -= RestoreShipInventoryFromDeathPile;
            deathInventoryPiles.RemoveAt(0);
            cachedInventories.RemoveAt(0);
        }

        if (inv.Count > 0)
        {
            // Store the inventory in a place where it won't lose all the ship stats
            cachedInventories.Add(new StoredInventory());
            // Each item is copied with the InventoryItem copy constructor, so the pile does not
            // share entries with the live inventory.
            List<InventoryItem> thisDeathInventory = cachedInventories[cachedInventories.Count - 1].Inventory = new List<InventoryItem>(inv.Count);
            inv.ForEach(item => thisDeathInventory.Add(new InventoryItem(item)));
            // The pile is placed at the player's current map location.
            deathInventoryPiles.Add(new DeathInventoryPile(thisDeathInventory, PlayerData.MapLocation));
            deathInventoryPiles[deathInventoryPiles.Count - 1].OnCollect += RestoreShipInventoryFromDeathPile;
            if (shipInventory)
            {
                // Empties the live list one head entry at a time. The loop relies on each
                // RemoveInventoryItem call taking that entry out of inv.
                while (inv.Count > 0)
                {
                    RemoveInventoryItem(InventoryType.ShipInventory, inv[0]);
                }
            }
        }
    }

    public void RestoreShipInventoryFromDeathPile()
    {
        // Runs backwards so RemoveAt does not shift piles that are still to be checked. Every
        // collected pile is restored and removed, not only the one that raised the event.
        for (int i = deathInventoryPiles.Count - 1; i >= 0; i--)
        {
            if (deathInventoryPiles[i].Collected)
            {
                for (int j = 0; j < deathInventoryPiles[i].Inventory.Count; j++)
                {
                    // Goes through AddInventoryItem, so the current cargo limits apply and hub
                    // events fire for each item.
                    AddInventoryItem(InventoryType.ShipInventory, deathInventoryPiles[i].Inventory[j]);
                }
                deathInventoryPiles.RemoveAt(i);
                cachedInventories.RemoveAt(i);
            }
        }
    }
    #endregion

    #region Upgrades

    /// <summary>
    /// Null until UpdateStats first runs. CalcUpgrade and GetItemLevel fill it lazily.
    /// </summary>
    private float[] _stats;

    /// <summary>
    /// Call this whenever the item stats are going to have to be updated
    /// </summary>
    public void UpdateStats()
    {
        // Six stat slots, in the order of ShipMaxUpgrade: 0 damage, 1 health, 2 speed, 3 crew. Slot 4 gets no base
        // value from the ship.
        _stats = new float[6];

        int count = CurrentPlayerShipData.ShipMaxUpgrade.Length;
        ShipUpgrade s;
        GlobalStats _GS = Database.Instance.GlobalStats;
        for (int i = 0; i < count; i++)
        {
            s = CurrentPlayerShipData.ShipMaxUpgrade[i];
            if (i == 4) continue;
            // Base value is the ship's minimum scaled by the global stat's tenth. A Min of 50 with
            // a global Value of 8 gives 40.
            _stats[i] = Mathf.RoundToInt(s.Min * (_GS.ShipStats[i].Value / 10f));
        }

        // Empty or null ids are skipped. Cannons add damage to slot 0, hulls add health to slot 1,
        // and sails add a tenth of their speed to slot 2.
        string[] _equipmentIDS = CurrentShipSaveData.Equipment;
        count = _equipmentIDS.Length;

        _itemLevel = 0;

        string _equipmentID;
        EquipmentData ED;
        for (int i = 0; i < count; i++)
        {
            _equipmentID = _equipmentIDS[i];
            if (!string.IsNullOrEmpty(_equipmentID))
            {
                ED = new EquipmentData(_equipmentID);
                switch (ED.Type)
                {
                    case EquipmentType.Cannon:
                        _stats[0] += ED.Damage;
                        break;
                    case EquipmentType.Sail:
                        _stats[2] += ED.Speed / 10;
                        break;
                    case EquipmentType.Hull:
                        _stats[1] += ED.Health;
                        break;
                }

                // Item level is the sum of GetValue over every equipped item, whatever its type.
                _itemLevel += ED.GetValue();
                Debug.Log("Adding " + ED.GetValue() + " to item level");
            }
        }

        Debug.Log("Item level is now: " + _itemLevel);
    }

    /// <summary>
    /// Uses the cached stats, so results stay the same until UpdateStats is called again.
    /// </summary>
    public float CalcUpgrade(UpgradeSlotType slotType)
    {
        if (_stats == null)
            UpdateStats();

        float upgradeCalc = 0;

        switch (slotType)
        {
            case UpgradeSlotType.Hull:
                upgradeCalc = _stats[1];
                break;
            case UpgradeSlotType.Damage:
                upgradeCalc = _stats[0];
                break;
            case UpgradeSlotType.Speed:
                // Speed starts at 15 and is capped at 45. A stat of 35 yields 45.
                upgradeCalc = Mathf.Min(15f + _stats[2], 45f);
                break;
            case UpgradeSlotType.Crew:
                upgradeCalc = 15f + _stats[3];
                break;

            case UpgradeSlotType.Cargo:
            case UpgradeSlotType.Reload:
                // Cargo and reload come from RewardManager and return early, so they get no
                // commander boost. The other slots add it below.
                return RewardManager.CalcUpgrade(slotType, CurrentPlayerShipData, CurrentShipSaveData);
        }

        return upgradeCalc + RewardManager.GetCommanderBoost(slotType);
    }

    int _itemLevel;
    public int GetItemLevel()
    {
        if (_stats == null)
            UpdateStats();
        return _itemLevel;
    }

    #endregion


    public override void OnDestroy()
    {
        base.OnDestroy();
        // Raises the quit event, which runs Save once the save triggers are attached.
        EventManager.ApplicationQuit();
    }

    private void OnApplicationPause(bool pause)
    {
        // Only entering pause raises the event. Resuming does nothing here.
        if (pause)
        {
            EventManager.ApplicationPause();
        }
    }

    private void OnApplicationFocus(bool focus)
    {
        // Only losing focus raises the event, so regaining focus does not save.
        if (!focus)
        {
            EventManager.ApplicationLostFocus();
        }
    }
}
