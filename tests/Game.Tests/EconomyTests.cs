/*
 * Exercises the game's currency-earning and spending screens without a scene: each test boots a
 * fresh save with the Database and Account singletons and a message menu, builds a screen's
 * components from code, drives them with taps and frame steps, and then checks Account balances,
 * saved preferences and UI state. Components are created inactive and their serialized fields are
 * filled by reflection before activation, so their wake-up code sees the wiring a scene would
 * give. In these tests a store purchase is declined unless
 * StandardPurchasingModule.TestApproveNextPurchase is called first, which lets a test check both
 * the refused path and the granted path. Some tests save, restart the host and boot the managers
 * again to check that a purchase persists.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.DailyReward;
using WelbeVel.Equipment;
using WelbeVel.GamerServices.DailyReward.Model;
using WelbeVel.GamerServices.DailyReward.View;
using WelbeVel.GemMine;
using WelbeVel.Hub;
using WelbeVel.IAP;
using WelbeVel.MiniGames.Treasury;
using WelbeVel.Quests;
using WelbeVel.SpinTheWheel;
using WelbeVel.TimeTools;
using WelbeVel.UI;
using Xunit;
using GemRewardState = WelbeVel.GemMine.RewardState;
using RewardState = WelbeVel.DailyReward.RewardState;

// Repair, equipment shop, gem mine, daily rewards, wheel, chests, store, ads, power-ups, Christmas gift.
public class EconomyTests
{
    // The boot managers the economy screens reach: database and account on a fresh save, and a menu manager
    // with the Okay message window.
    private static Account Boot(int level = 0)
    {
        // The save is reset before Level is written, and Level is written before the managers
        // boot, so the managers that boot next find it already in place.
        TestHost.NewSave();
        SecurePlayerPrefs.SetInt("Level", level);
        return Managers();
    }

    /// <summary>
    /// Boots the managers without touching the save. This is why the restart tests can call it
    /// after TestHost.Restart to read back what Account.Save wrote.
    /// </summary>
    private static Account Managers()
    {
        TestHost.Boot("Database", "Account");
        var message = new GameObject("Message");
        // The message window stays inactive while its fields are filled, like the components built
        // by Make.
        message.SetActive(false);
        var box = message.AddComponent<MessageMenu>();
        box.MessageType = MessageType.Okay;
        box.MessageText = Child<Text>(message);
        var menus = new GameObject("Menus");
        // The MenuManager is added to an inactive object, so its Menus list, holding only the
        // Message entry, is set before it wakes; activating the object afterwards runs its
        // start-up with that list.
        menus.SetActive(false);
        // MenuRect is a RectTransform added to the message object. The ad test reaches the
        // MessageMenu through GetMenuInfo("Message").MenuRect.GetComponent.
        menus.AddComponent<MenuManager>().Menus = new[] { new MenuInfo { Id = "Message", Name = "Message", MenuRect = message.AddComponent<RectTransform>() } };
        menus.SetActive(true);
        return Singleton<Account>.Instance;
    }

    // A component as a scene holds it: its inspector fields set before it wakes.
    private static T Make<T>(params object[] fields) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        // AddComponent on an inactive object defers the component's Awake and OnEnable. The
        // reflected fields are therefore in place when SetActive(true) below wakes it.
        go.SetActive(false);
        T c = go.AddComponent<T>();
        // fields holds name/value pairs: even entries are field names and odd entries are their
        // values. An odd count throws IndexOutOfRangeException on the last name, and a non-string
        // name fails the cast.
        for (int i = 0; i < fields.Length; i += 2)
        {
            Set(c, (string)fields[i], fields[i + 1]);
        }
        go.SetActive(true);
        return c;
    }

    private static void Set(object o, string name, object value)
    {
        // Searches the runtime type first and then each base type in turn, because GetField with
        // these flags does not return private fields declared on a base class. The first match
        // wins, so a derived field hides a base field of the same name.
        for (System.Type t = o.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (f != null)
            {
                f.SetValue(o, value);
                return;
            }
        }
        // Reached only when no type in the chain declares the name; the exception names the
        // runtime type.
        throw new System.MissingFieldException(o.GetType().Name, name);
    }

    private static T Get<T>(object o, string name)
    {
        // Unlike Set, this looks only at the runtime type and only at non-public instance fields,
        // with no walk up the base types. An unknown name makes GetField return null and GetValue
        // throw NullReferenceException. A field holding another type fails the cast.
        return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    private static T Ui<T>() where T : Component
    {
        return TestHost.Add<T>();
    }

    private static T Child<T>(GameObject parent) where T : Component
    {
        var c = Ui<T>();
        // Reparenting ties the component to the parent's active state, so it wakes and sleeps with
        // the object it belongs to.
        c.transform.SetParent(parent.transform);
        return c;
    }

    [Fact]
    public void RepairWithGoldTakesTheCostAndHealsTheShip()
    {
        Account account = Boot();
        account.HardCurrencyProperty.Property = 1000;
        // Health starts below full so that a repair has a cost.
        PlayerData.SetHealthModifier(0.4f);
        var button = Ui<UIButton>();
        var cost = Ui<Text>();
        Make<ShipHealthUI>("PayWith", PayWith.Money, "shipHealthBar", Ui<Image>(), "repairShipButton", button,
            "shipRepairCostText", cost, "GoldLocation", new GameObject().transform, "canvasGroup", Ui<CanvasGroup>());
        // The price is read back from the text ShipHealthUI wrote on waking rather than assumed,
        // so the gold check follows whatever cost it gives for 0.4 health.
        int price = int.Parse(cost.text);
        Assert.True(price >= 10 && button.Interactable);
        TestHost.Tap(button.gameObject);
        Assert.Equal(1000 - price, account.HardCurrencyProperty.Property);
        Assert.Equal(1f, PlayerData.GetHealthModifier());
        // At full health the repair button is expected to be disabled.
        Assert.False(button.Interactable);

        account.HardCurrencyProperty.Property = 0;
        PlayerData.SetHealthModifier(0.5f);
        // With no gold, a tap on a damaged ship is expected to leave health unchanged at 0.5.
        TestHost.Tap(button.gameObject);
        Assert.Equal(0.5f, PlayerData.GetHealthModifier());
    }

    private static GemItemUI Gem(int value)
    {
        // Each gem prefab sits on a RectTransform object with the given Value; the mine test
        // passes values 1, 2 and 3.
        var gem = Ui<RectTransform>().gameObject.AddComponent<GemItemUI>();
        gem.Value = value;
        gem.GemImage = Ui<Image>();
        return gem;
    }

    [Fact]
    public void GemMineCollectPaysTheMinedGemsAndStopsTheMine()
    {
        Account account = Boot();
        int gems = account.IAPCurrency;
        // The saved mine started an hour ago and holds the gem entries 0,1,2,0,1. Read as indices
        // into the prefabs' values 1, 2 and 3, they add up to 1+2+3+1+2 = 9, which is the amount
        // Collect is expected to pay.
        GemMineSaveData.Save(new GemMineSaveData { Active = true, Time = ProtectedTime.GetUTCTime().AddHours(-1).Ticks, Gems = new[] { 0, 1, 2, 0, 1 } });
        UIButton collect = Ui<UIButton>(), buy = Ui<UIButton>();
        var mine = Make<GemMineUI>("ProductId", "gem_mine", "GemsPrefabs", new[] { Gem(1), Gem(2), Gem(3) },
            "Cart", Ui<RectTransform>(), "StartPoint", Ui<RectTransform>(), "EndPoint", Ui<RectTransform>(),
            "CartGems", new[] { Ui<RectTransform>() }, "GemImageSpawn", Ui<RectTransform>(), "CollectGemsButton", collect, "BuyButton", buy);
        mine.MenuData = Resources.Load<MenuBaseData>("Hub/GemMine");
        // Waits up to 200 frames for the mine to enable Collect. While it is collectable, Buy is
        // hidden.
        Assert.True(Engine.RunUntil(() => collect.Interactable, 200));
        Assert.True(collect.gameObject.activeSelf);
        Assert.False(buy.gameObject.activeSelf);

        // Collecting is expected to pay into IAPCurrency, clear the saved Active flag and swap
        // Collect for Buy.
        TestHost.Tap(collect.gameObject);
        Assert.Equal(gems + 9, account.IAPCurrency);
        Assert.False(GemMineSaveData.Load().Active);
        Assert.True(buy.gameObject.activeSelf);
        Assert.False(collect.gameObject.activeSelf);

        // An approved purchase starts the mine for good.
        Engine.RunFrames(5); // the store initialises
        StandardPurchasingModule.TestApproveNextPurchase();
        TestHost.Tap(buy.gameObject);
        // The approved purchase is expected to set the saved mine active again and hide Buy.
        Engine.RunFrames(5);
        Assert.True(GemMineSaveData.Load().Active);
        Assert.False(buy.gameObject.activeSelf);
    }

    private static DailyRewardCollectButton RewardButton()
    {
        // The Animator, the icon and one UIButton are added while the object is inactive, so the
        // button wakes with them set.
        var go = new GameObject("RewardButton");
        go.SetActive(false);
        var b = go.AddComponent<DailyRewardCollectButton>();
        b.Animator = go.AddComponent<Animator>();
        b.Icon = Child<Image>(go);
        b.Buttons = new[] { Child<UIButton>(go) };
        go.SetActive(true);
        return b;
    }

    [Fact]
    public void TheFirstGemMineMilestonePaysItsGemsAndGoldOnce()
    {
        Account account = Boot();
        // AddCollectedGem is given the difference to 40, so the running total ends at exactly 40
        // whatever an earlier state left. With 40, the first milestone is expected to be unlocked
        // and the second one locked.
        GemMineCollectedGems.AddCollectedGem(40 - GemMineCollectedGems.CollectedGems);
        var template = Ui<GemMineCollectButton>();
        template.Button = Child<UIButton>(template.gameObject);
        var parent = new GameObject("Milestones").transform;
        var page = Make<GemMineRewards>("GemMineRewardsData", Resources.Load<GemMineRewardsData>("Data/GemMineRewards"), "CollectButtonPrefab", template,
            "CollectArrows", new GameObject("Arrow"), "SpawnParent", parent);
        page.MenuData = Resources.Load<MenuBaseData>("Hub/GemMine");
        var buttons = parent.GetComponentsInChildren<GemMineCollectButton>();
        Assert.Equal(new[] { GemRewardState.UnLocked, GemRewardState.Locked }, new[] { buttons[0].CurrentState, buttons[1].CurrentState });

        // Taps the locked milestone first and then the unlocked one twice. Only one payout is
        // expected, and the locked one must stay locked.
        TestHost.Tap(buttons[1].Button.gameObject);
        TestHost.Tap(buttons[0].Button.gameObject);
        TestHost.Tap(buttons[0].Button.gameObject);
        Assert.True(Engine.RunUntil(() => buttons[0].CurrentState == GemRewardState.Collected, 150));
        // The reward is checked against ranges rather than single amounts: gems from 6 to 7 and
        // gold from 50 to 99.
        Assert.InRange(account.IAPCurrency, 5 + 1, 5 + 2);
        Assert.InRange(account.HardCurrencyProperty.Property, 50, 99);
        Assert.Equal(GemRewardState.Locked, buttons[1].CurrentState);
    }

    [Fact]
    public void DailyRewardClaimPaysTheFirstDayOnceAndTheNextWaitsADay()
    {
        Account account = Boot();
        var parent = new GameObject("Days").transform;
        Make<DailyRewardsUI>("DailyRewardsData", Resources.Load<DailyRewardsData>("Data/DailyRewards"), "CollectButtonPrefab", RewardButton(),
            "SpawnParent", parent, "FinalCollectButton", RewardButton());
        // GetComponentsInChildren returns the spawned days in hierarchy order, so index 0 is the
        // first day.
        var days = parent.GetComponentsInChildren<DailyRewardCollectButton>();
        Assert.Equal(new[] { RewardState.UnLocked, RewardState.Locked }, new[] { days[0].CurrentState, days[1].CurrentState });

        // Same pattern as the milestones: a tap on a locked day, then a double tap on the open
        // one.
        TestHost.Tap(days[1].Buttons[0].gameObject);
        TestHost.Tap(days[0].Buttons[0].gameObject);
        TestHost.Tap(days[0].Buttons[0].gameObject);
        Assert.True(Engine.RunUntil(() => days[0].CurrentState == RewardState.Collected, 120));
        int gold = account.HardCurrencyProperty.Property;
        Assert.InRange(gold, 100, 199);
        // Sixty more frames must not change the gold, which catches a second payout that arrives
        // late.
        Engine.RunFrames(60);
        Assert.Equal(gold, account.HardCurrencyProperty.Property);
        Assert.Equal(RewardState.Locked, days[1].CurrentState);
        // The save under DailyRewardsUI is a string that names the collected day's id.
        Assert.Contains("day1_gold", SecurePlayerPrefs.GetString("DailyRewardsUI"));

        // A collected cycle is followed by the next days of the Days list (the seventh day first).
        var shipped = Resources.Load<DailyRewardsData>("Data/DailyRewards");
        // A seven-entry Days list: six copies of the shipped first day, then the shipped second
        // day last. This keeps the day that follows a finished cycle distinct from the first day.
        var data = ScriptableObject.CreateInstance<DailyRewardsData>();
        data.Days.AddRange(new[] { shipped.Days[0], shipped.Days[0], shipped.Days[0], shipped.Days[0], shipped.Days[0], shipped.Days[0], shipped.Days[1] });
        data.RandomRewards = shipped.RandomRewards;
        // A save whose only generated reward is day1_gold, marked collected, stands for a finished
        // cycle. It is written with the same serializer that is used to read the result back.
        var collected = new WelbeVel.DailyReward.GeneratedRewardSaveData { id = "day1_gold", State = RewardState.Collected };
        SecurePlayerPrefs.SetString("DailyRewardsUI", WelbeVel.Serialize.SerializeToString.JsonSerializeToString(new DailyRewardsUI.RewardsSaveData { GenerateRewards = new[] { collected } }));
        Make<DailyRewardsUI>("DailyRewardsData", data, "CollectButtonPrefab", RewardButton(), "SpawnParent", new GameObject("Next").transform, "FinalCollectButton", RewardButton());
        var next = WelbeVel.Serialize.SerializeToString.JsonDeserializeFromString<DailyRewardsUI.RewardsSaveData>(SecurePlayerPrefs.GetString("DailyRewardsUI"));
        // The expected Day 6 is the index of the seventh entry, the shipped second day, whose
        // reward id is expected to be day2_gems.
        Assert.Equal(6, next.Day);
        Assert.Equal("day2_gems", next.GenerateRewards[0].id);
    }

    // The three-day daily reward screen (mediator, view and cards), switched on.
    private static DailyCard[] NewDailyRewardCards()
    {
        var go = new GameObject("DailyRewards");
        go.SetActive(false);
        // Three cards, each with its own claim button and a Locked overlay object that the screen
        // shows or hides.
        var cards = new DailyCard[3];
        for (int i = 0; i < cards.Length; i++)
        {
            var card = new GameObject("Card");
            card.transform.SetParent(go.transform);
            cards[i] = card.AddComponent<DailyCard>();
            cards[i].CurrentButton = Child<UIButton>(cards[i].gameObject);
            cards[i].LockedCard = new GameObject("Locked");
        }
        // Cards and rewards are assigned while the object is inactive. The rewards are Money 100,
        // Gems 3 and Gold 50, in card order.
        go.AddComponent<DailyRewardUI>().dailyCards = cards;
        go.AddComponent<DailyRewardMediator>().Rewards = new[]
        {
            new RewardModel { Name = "Money", Amount = 100, RewardType = RewardType.Money },
            new RewardModel { Name = "Gems", Amount = 3, RewardType = RewardType.Gems },
            new RewardModel { Name = "Gold", Amount = 50, RewardType = RewardType.Gold },
        };
        go.SetActive(true);
        return cards;
    }

    [Fact]
    public void DailyCardClaimPaysItsRewardAndTheNextDayStaysLocked()
    {
        Account account = Boot();
        var cards = NewDailyRewardCards();
        // On a fresh save only the first card is open.
        Assert.False(cards[0].LockedCard.activeSelf);
        Assert.True(cards[1].LockedCard.activeSelf);

        TestHost.Tap(cards[0].CurrentButton.gameObject);
        // The first card's Money reward of 100 is expected to land in hard currency.
        Assert.Equal(100, account.HardCurrencyProperty.Property);
        // The streak day is kept in plain PlayerPrefs, while the claimed flags go to
        // SecurePlayerPrefs.
        Assert.Equal(1, PlayerPrefs.GetInt("REWARDED_DAY_PREFIX"));
        Assert.Contains("true", SecurePlayerPrefs.GetString("claimedRewards"));
    }

    [Fact]
    public void DailyCardStreakGoesOnAfterTheYearTurns()
    {
        Account account = Boot();
        PlayerPrefs.SetInt("REWARDED_DAY_PREFIX", 1);
        // The last reward time is stored as text in en-GB format, day before month, at noon on 31
        // December of the previous year. The gap to today therefore crosses a year boundary.
        PlayerPrefs.SetString("LAST_REWARDED_TIME_PREFIX", new System.DateTime(System.DateTime.Now.Year - 1, 12, 31, 12, 0, 0).ToString(System.Globalization.CultureInfo.CreateSpecificCulture("en-GB")));
        var cards = NewDailyRewardCards();
        Assert.Equal(2, PlayerPrefs.GetInt("REWARDED_DAY_PREFIX")); // day 2 is due: the last reward was last year
        Assert.False(cards[1].LockedCard.activeSelf);
    }

    [Fact]
    public void AGoldPackIsPaidInGemsOnlyWhenThereAreEnough()
    {
        Account account = Boot();
        var price = Ui<Text>();
        var pack = Make<GoldPack>("ProductId", "gold_small", "SubtractFxPosition", new GameObject("Gems").transform, "PriceText", price);
        Engine.Step();
        Assert.Equal("10", price.text);
        pack.Purchase();
        Assert.Equal(0, account.HardCurrencyProperty.Property);
        account.IapCurrencyProperty.Property = 15;
        pack.Purchase();
        Assert.Equal(5, account.IAPCurrency);
        Assert.Equal(1000, account.HardCurrencyProperty.Property);

        // The charlatan ship and the golden chest are sold for their shown gem price.
        var window = new GameObject("TreasureWindow");
        window.SetActive(false);
        Make<TreasureSceneLoaderUI>("Window", window);
        Text chestPrice = Ui<Text>(), shipPrice = Ui<Text>();
        var chest = Make<TreasurePack>("ProductId", "chest_golden", "PriceText", chestPrice);
        var ship = Make<ShipPack>("ProductId", "ship_charlatans_lust", "PriceText", shipPrice);
        Engine.Step();
        Assert.Equal("125", chestPrice.text);
        Assert.Equal("200", shipPrice.text);
        account.IapCurrencyProperty.Property = 324;
        ship.Purchase();
        Assert.Equal(124, account.IAPCurrency);
        Assert.True(Singleton<Database>.Instance.GetShipData("Charlatans_Lust").GetShipStats().Unlocked);
        chest.Purchase(); // a gem short
        Assert.Equal(124, account.IAPCurrency);
        Assert.False(window.activeSelf);
        account.IapCurrencyProperty.Property = 125;
        chest.Purchase(); // the chest opens (its gems, if any, are paid at once)
        Assert.True(window.activeSelf);
    }

    [Fact]
    public void WatchingAnAdWithNoAdGrantsNothingAndTellsThePlayer()
    {
        Account account = Boot();
        // Both buttons are added with no ad available. HardCurrency is chosen so that any reward
        // would show in HardCurrencyProperty.
        var money = TestHost.Add<FreeMoneyButton>();
        money.currencyType = CurrencyType.HardCurrency;
        var watch = TestHost.Add<WatchAdButton>();
        bool finished = false;
        // The flag records whether OnAdFinished fired; it must stay false when no ad plays.
        watch.OnAdFinished.AddListener(() => finished = true);
        Engine.Step();

        TestHost.Tap(money.gameObject);
        TestHost.Tap(watch.gameObject);
        Engine.RunFrames(5);
        Assert.Equal(0, account.HardCurrencyProperty.Property);
        Assert.False(finished);
        // With no ad, the Message menu set up by Managers is expected to be current and to carry
        // the loading notice.
        Assert.Equal("Message", MenuManager.Instance.CurrentMenuName);
        Assert.StartsWith("The reward video is loading", MenuManager.Instance.GetMenuInfo("Message").MenuRect.GetComponent<MessageMenu>().Message);
    }

    private static T Wheel<T>(params uint[] chances) where T : DailySpin
    {
        // Builds a wheel of hard-currency items with the given win chances, in order, plus the
        // wheel object, image, spin button and a duration of 2.
        var items = new WheelItemBase[chances.Length];
        for (int i = 0; i < items.Length; i++)
        {
            items[i] = Ui<HardCurrencyWheelItem>();
            items[i].ChancesOfWinning = chances[i];
        }
        return Make<T>("WheelItems", items, "Wheel", new GameObject("Wheel"), "WheelImage", Ui<Image>(), "SpinButton", Ui<UIButton>(), "duration", 2f);
    }

    [Fact]
    public void ASpinPaysTheWonItemOnceAndLandsOnTheResultLeftFromAnInterruptedSpin()
    {
        Account account = Boot();
        // A saved GenerateItem of 0 stands for a spin cut short with item 0 already picked. Item 1
        // gets a thousand times item 0's chance, so landing on 0 shows that the saved pick wins
        // over the odds.
        SecurePlayerPrefs.SetInt("SpinTheWheel_GenerateItem", 0);
        DailySpin wheel = Wheel<DailySpin>(1, 1000);
        // A fresh save is expected to start with three spins.
        Assert.Equal(3, wheel.SpinCount);
        TestHost.Tap(wheel.SpinButton.gameObject);
        // A double tap must start only one spin, which takes SpinCount from 3 to 2.
        TestHost.Tap(wheel.SpinButton.gameObject);
        Assert.True(Engine.RunUntil(() => wheel.SpinCount == 2, 200));
        // Extra frames let the spin finish and pay before the checks.
        Engine.RunFrames(60);
        Assert.Equal(0, wheel.CurrentItem);
        Assert.Equal(((HardCurrencyWheelItem)wheel.WheelItems[0]).Amount, account.HardCurrencyProperty.Property);
        Assert.Equal(2, SecurePlayerPrefs.GetInt("SpinTheWheel_SpinCount"));
        // The pending pick is expected to be cleared to -1 once it has been paid.
        Assert.Equal(-1, SecurePlayerPrefs.GetInt("SpinTheWheel_GenerateItem"));

        // The last winner keeps a third of its own chance: a one-prize wheel that it won still lands on it.
        SecurePlayerPrefs.SetInt("SpinTheWheel_LastGenerateItem", 0);
        // A third of 9 is 3, which is still above zero, so item 0 stays drawable on this one-item
        // wheel.
        DailySpin single = Wheel<DailySpin>(9);
        TestHost.Tap(single.SpinButton.gameObject);
        Assert.True(Engine.RunUntil(() => single.SpinCount == 1, 200));
        Engine.RunFrames(60);
        Assert.Equal(0, single.CurrentItem);
    }

    [Fact]
    public void PremiumSpinsComeOnlyFromAnApprovedPurchaseAndOnce()
    {
        Boot();
        // The frames before building give the store time to initialise, as in the other purchase
        // tests.
        Engine.RunFrames(5);
        PaidSpin wheel = Wheel<PaidSpin>(1, 1);
        int spins = wheel.SpinCount;
        // An unapproved purchase is expected to add no spins.
        wheel.BuySpins(3);
        Engine.RunFrames(5);
        Assert.Equal(spins, wheel.SpinCount);

        // Only the first of the next two buys is approved, so exactly three spins are added. The
        // same total is saved under SpinTheWheel_IAPSpins.
        StandardPurchasingModule.TestApproveNextPurchase();
        wheel.BuySpins(3);
        Engine.RunFrames(5);
        wheel.BuySpins(3);
        Engine.RunFrames(5);
        Assert.Equal(spins + 3, wheel.SpinCount);
        Assert.Equal(spins + 3, SecurePlayerPrefs.GetInt("SpinTheWheel_IAPSpins"));
    }

    [Fact]
    public void APowerUpUsesOneChargeForItsWholeRun()
    {
        Account account = Boot();
        TestHost.Boot("PowerUpsManager");
        PowerUpsManager powers = Singleton<PowerUpsManager>.Instance;
        powers.AddPowerUp(PowerUpType.DoubleDamage);
        powers.AddPowerUp(PowerUpType.DoubleDamage);
        // The item template is a UIButton object with icon, title, amount and timer texts;
        // PowerUpsUI builds its list from it.
        var template = Ui<UIButton>().gameObject.AddComponent<PowerUpItem>();
        template.Icon = Child<Image>(template.gameObject);
        template.Title = Child<Text>(template.gameObject);
        template.Amount = Child<Text>(template.gameObject);
        template.Timer = Child<Text>(template.gameObject);
        var content = new GameObject("Content").transform;
        Make<PowerUpsUI>("Content", content, "Prefab", template);
        Engine.Step();
        // Children of Content are looked up by the power-up's enum value, which relies on one item
        // per type, in enum order.
        PowerUpItem item = content.GetChild((int)PowerUpType.DoubleDamage).GetComponent<PowerUpItem>();
        Assert.Equal("2", item.Amount.text);

        TestHost.Tap(item.gameObject);
        Assert.True(powers.HasActivePowerUp(PowerUpType.DoubleDamage));
        Assert.Equal("1", item.Amount.text);
        // Setting RemainingTime to 3 shortens the run so that it ends within the 150-frame wait.
        powers.GetPowerUp(PowerUpType.DoubleDamage).RemainingTime = 3; // half an hour later
        Assert.True(Engine.RunUntil(() => !powers.HasActivePowerUp(PowerUpType.DoubleDamage), 150));
        // When the run ends, the count stays at 1: the whole run used one charge.
        Assert.Equal("1", item.Amount.text);
        Assert.True(item.GetComponent<UIButton>().Interactable);
        // Account.PowerUpsData holds the remaining charge as XML text with Amount 1.
        Assert.Contains("<Amount>1</Amount>", account.PowerUpsData.Property);
    }

    private static T GiftPage<T>(params object[] more) where T : ChristmasTreePage
    {
        // The gift is a ChestReward whose non-public _name is filled through Set.
        var gift = ScriptableObject.CreateInstance<ChestReward>();
        Set(gift, "_name", "Wooden");
        var available = new GameObject("GiftAvailable");
        var claim = Child<UIButton>(available);
        var fields = new List<object> { "newGiftRate", new Vector3(0, 20, 0), "CountdownTimerText", Ui<Text>(), "ClaimGiftButton", claim,
            "GiftAvailableGroup", available, "GiftNotAvailableGroup", new GameObject("GiftNotAvailable"), "GiftReward", gift };
        // Extra pairs are appended after the shared ones. Pairs are set in order, so a repeated
        // name in more overrides the shared value.
        fields.AddRange(more);
        return Make<T>(fields.ToArray());
    }

    [Fact]
    public void TheChristmasGiftOpensAChestOnceADayAndTheSubscriberGiftNeedsTheSubscription()
    {
        Boot(5);
        // The claim is expected to load the TreasureRoom scene, so a TreasureSceneLoaderUI with a
        // window is built first.
        Make<TreasureSceneLoaderUI>("Window", new GameObject("TreasureWindow"));
        var tree = GiftPage<ChristmasTreePage>();
        GameObject available = Get<GameObject>(tree, "GiftAvailableGroup");
        Assert.True(available.activeSelf);

        TestHost.Tap(Get<UIButton>(tree, "ClaimGiftButton").gameObject);
        Assert.True(Engine.RunUntil(() => SceneManager.GetSceneByName("TreasureRoom").isLoaded, 10));
        Assert.False(available.activeSelf);
        Assert.True(Get<GameObject>(tree, "GiftNotAvailableGroup").activeSelf);
        // After a claim the gift groups swap, and the countdown is expected to start at 20:00 or
        // 19:59, which allows for a second passing.
        Assert.Matches("^(20:00|19:59):", Get<Text>(tree, "CountdownTimerText").text);

        var noSubscription = new GameObject("NoSubscription");
        var subscriber = GiftPage<ChristmasGiftSubscription>("ProductId", "christmas_subscription", "NoSubscriptionGroup", noSubscription);
        Engine.RunFrames(5);
        // BuyProduct runs without approval, so the subscription is not bought. The subscriber page
        // keeps the no-subscription group shown and the gift hidden.
        IAPManager.Instance.BuyProduct(subscriber.ProductId);
        Engine.RunFrames(5);
        Assert.True(noSubscription.activeSelf);
        Assert.False(Get<GameObject>(subscriber, "GiftAvailableGroup").activeSelf);
    }

    private static UIButton Btn(GameObject parent = null)
    {
        UIButton b = parent == null ? Ui<UIButton>() : Child<UIButton>(parent);
        // Each button gets a child Text so that screens can write labels such as the gem price.
        b.Text = Child<Text>(b.gameObject);
        return b;
    }

    private static TreasuryItemsData SavedGoldenChest()
    {
        // Loads the shipped treasury asset, adds a fixed Golden chest to its save list and saves
        // it. Screens built next then find that chest first on a fresh save.
        var data = Resources.Load<TreasuryItemsData>("Data/TreasuryItems");
        data.Load();
        data.TreasureSaveData.Add(data.GetNewFixed("Golden", true));
        data.Save();
        return data;
    }

    private static TreasurySlotItem ChestSlot()
    {
        // Every button the slot may toggle is wired, so the slot can show any state without
        // missing references.
        var slot = Ui<RectTransform>().gameObject.AddComponent<TreasurySlotItem>();
        slot.Button = Btn(slot.gameObject);
        slot.OpenButton = Btn(slot.gameObject);
        slot.GemUnlockButton = Btn(slot.gameObject);
        slot.AdButton = Btn(slot.gameObject);
        return slot;
    }

    [Fact]
    public void AChestIsUnlockedSpedUpWithGemsAndOpened()
    {
        Account account = Boot(5);
        // Three gems is one short of the 4-gem instant unlock shown below, so the first gem tap is
        // expected to be refused.
        account.IapCurrencyProperty.Property = 3;
        TreasuryItemsData data = SavedGoldenChest();
        Make<TreasureSceneLoaderUI>("Window", new GameObject("TreasureWindow"));
        UIButton unlock = Btn(), open = Btn(), gems = Btn(), timer = Btn();
        Make<TreasureInventoryUI>("Data", data, "TreasurySlotPrefab", ChestSlot(), "SlotParent", new GameObject("Slots").transform,
            "TreasuryParent", new GameObject("Chests").transform, "RotationPivot", new GameObject("Pivot").transform,
            "UnlockButton", unlock, "OpenButton", open, "InstantUnlockButton", gems, "AdButton", Btn(), "UnlockInProgressButton", Btn(),
            "TimerButton", timer, "ReduceTime", Btn(), "BuyChests", Btn());
        Engine.Step();
        Assert.True(unlock.gameObject.activeSelf && gems.gameObject.activeSelf);
        Assert.Equal("4", gems.Text.text);

        // Unlock starts the timer before the gem speed-up is tried.
        TestHost.Tap(unlock.gameObject);
        Assert.True(timer.gameObject.activeSelf);
        TestHost.Tap(gems.gameObject);
        Assert.Equal(3, account.IAPCurrency);
        account.IapCurrencyProperty.Property = 10;
        // With 10 gems, the 4-gem speed-up leaves 6, shows Open and stores RemainingTime -1 for
        // the chest.
        TestHost.Tap(gems.gameObject);
        Assert.Equal(6, account.IAPCurrency);
        Assert.True(open.gameObject.activeSelf);
        Assert.Equal(-1, data.Load()[0].RemainingTime);

        // Opening is expected to remove the chest from the save and to load the TreasureRoom scene
        // within 10 frames.
        TestHost.Tap(open.gameObject);
        Assert.Empty(data.Load());
        Assert.All(data.TreasuryItems.FindAll(x => x is GoodsTreasure), g => Assert.NotEmpty(g.Name)); // the goods cards' titles
        Assert.True(Engine.RunUntil(() => SceneManager.GetSceneByName("TreasureRoom").isLoaded, 10));
    }

    [Fact]
    public void ASlotChestUnlockedWithGemsAfterAFightStaysUnlocked()
    {
        Account account = Boot(5);
        account.IapCurrencyProperty.Property = 10;
        TreasuryItemsData data = SavedGoldenChest();
        var slots = new GameObject("Slots").transform;
        var claim = Make<ClaimTreasureUI>("Data", data, "TreasurySlotPrefab", ChestSlot(), "SlotParent", slots, "ClaimButton", Btn(),
            "SlotsFull", new GameObject("SlotsFull"), "GemUnlockButton", Btn(), "AdUnlockButton", Btn());
        Engine.Step();
        // Slots are built under SlotParent in save order, so child 0 is the Golden chest.
        Assert.False(slots.GetChild(0).GetComponent<TreasurySlotItem>().OpenButton.gameObject.activeSelf); // a locked chest offers no Open
        TestHost.Tap(slots.GetChild(0).GetComponent<TreasurySlotItem>().GemUnlockButton.gameObject);
        Assert.Equal(6, account.IAPCurrency);

        // Deactivating the claim screen stands for leaving it after the fight. The saved chest
        // must still read as unlocking with RemainingTime -1.
        claim.gameObject.SetActive(false);
        TreasureInfoSaveData chest = data.Load()[0];
        Assert.True(chest.Unlocking);
        Assert.Equal(-1, chest.RemainingTime);
    }

    [Fact]
    public void AFoundTreasurePaysItsGoldAndGoods()
    {
        Account account = Boot(5);
        // The current treasure and its quest are set as the treasure scenes would set them, before
        // TreasureFinishUI wakes.
        PlayerData.CurrentTreasureID = TreasureID.Treasure_1;
        Singleton<Database>.Instance.GetTreasureQuest(TreasureID.Treasure_1); // as loading the treasure scenes does
        var slots = new[] { Ui<InventorySlot>(), Ui<InventorySlot>(), Ui<InventorySlot>() };
        Make<TreasureFinishUI>("ItemRequirementText", Ui<Text>(), "Items", slots);
        // TreasureFinishUI is expected to pay 1000 gold and 5 jewels, reset the current treasure
        // to None and show those amounts in the first two slots.
        Assert.Equal(1000, account.HardCurrencyProperty.Property);
        Assert.Equal(5, InventoryBehaviour.GetInventoryAmount(account.ShipInventory.Property, ItemType.Jewels));
        Assert.Equal(TreasureID.None, PlayerData.CurrentTreasureID);
        Assert.Equal(1000, slots[0].CurrentAmount);
        Assert.Equal(5, slots[1].CurrentAmount);
    }

    private static ShopEquipmentSlot ShopSlot()
    {
        var go = Ui<RectTransform>().gameObject;
        // The slot is wired while inactive, so EquipmentStats and ShopEquipmentSlot wake with
        // their texts and card objects set.
        go.SetActive(false);
        var stats = go.AddComponent<EquipmentStats>();
        stats.Damage = new Stat { MainText = Child<Text>(go) };
        stats.Health = new Stat { MainText = Child<Text>(go) };
        stats.Speed = new Stat { MainText = Child<Text>(go) };
        var slot = go.AddComponent<ShopEquipmentSlot>();
        slot.Icon = Child<Image>(go);
        slot.TitleText = Child<Text>(go);
        slot.TierText = Child<Text>(go);
        slot.PriceText = Child<Text>(go);
        slot.CardObject = Child<RectTransform>(go).gameObject;
        slot.CardPurchasedObject = Child<RectTransform>(go).gameObject;
        slot.PurchaseButtonPos = Child<RectTransform>(go);
        go.SetActive(true);
        return slot;
    }

    private static EquipsPage EquipShop()
    {
        // amount 3 asks for three shop slots.
        var page = Make<EquipsPage>("SlotPrefab", ShopSlot().gameObject, "ResupplyTimerText", Ui<Text>(), "amount", 3, "EquipmentCardPrefab", new GameObject("Card"));
        // Content is assigned after the page wakes and points at the page's own transform. The
        // first Engine.Step then runs with it in place.
        page.Content = page.transform;
        page.MenuData = Resources.Load<MenuBaseData>("Hub/Blacksmith");
        Engine.Step();
        return page;
    }

    [Fact]
    public void AnItemOfTheRotatingEquipmentShopIsSoldOnceForItsPrice()
    {
        Account account = Boot(5);
        account.HardCurrencyProperty.Property = 100000;
        EquipsPage shop = EquipShop();
        Assert.Equal(3, shop.slots.Count);
        Assert.All(shop.slots, s => Assert.NotEmpty(s.TitleText.text));
        ShopEquipmentSlot slot = shop.slots[1];
        // The expected price comes from the slot's own EquipmentData, so the check holds for
        // whichever item the rotation picked.
        int price = slot.EquipmentData.GetPurchasePrice();
        Assert.Equal(price.ToString(), slot.PriceText.text);
        slot.Buy();
        Assert.Equal(100000 - price, account.HardCurrencyProperty.Property);
        // The bought item's save string is expected to be the only owned equipment.
        Assert.Equal(new[] { slot.EquipmentData.Save() }, account.OwnedEquipment.Property);
        Assert.True(slot.CardPurchasedObject.activeSelf);

        // The shop is closed and the account saved before the restart. Managers then boots again
        // on the same save, so the rebuilt shop should show the same rotation with slot 1 marked
        // purchased, and a second Buy must charge nothing.
        shop.gameObject.SetActive(false);
        account.Save();
        TestHost.Restart();
        account = Managers();
        slot = EquipShop().slots[1];
        Assert.True(slot.EquipmentData.Purchased);
        slot.Buy();
        Assert.Equal(100000 - price, account.HardCurrencyProperty.Property);
    }

    [Fact]
    public void ACannonIsEquippedThenAnotherIsMergedIntoItForGold()
    {
        Account account = Boot();
        account.HardCurrencyProperty.Property = 5000;
        // Two cannons made with the same Generate arguments are owned, so one can be equipped and
        // the other merged into it.
        account.OwnedEquipment.Property = new List<string> { EquipmentData.Generate(0, 1, EquipmentType.Cannon), EquipmentData.Generate(0, 1, EquipmentType.Cannon) };
        var screen = Object.Instantiate(Resources.Load<GameObject>("Hub/Equipment/EquipmentScreen")).transform;
        Engine.Step();
        var items = screen.Find("Scroll").GetComponentsInChildren<PartScrollItem>();
        Assert.Equal(2, items.Length);
        // A press cancelled with the back key selects nothing, also when the finger lifts.
        var press = new UnityEngine.EventSystems.PointerEventData(null);
        items[0].OnPointerDown(press);
        Singleton<EscapeHandler>.Instance.Escape();
        items[0].OnPointerUp(press);
        Assert.False(items[0].IsSelected);
        TestHost.Tap(items[0].gameObject);
        TestHost.Tap(screen.Find("Inspector/Equip").gameObject);
        // The equipped cannon is read back from the Cannons slot's CurItem.
        var cannon = (EquipmentData)screen.Find("Cannons").GetComponentInChildren<EquipmentSlot>().CurItem;
        Assert.NotNull(cannon);

        TestHost.Tap(screen.Find("Scroll").GetComponentInChildren<PartScrollItem>().gameObject);
        // The merge price is read from its label, so the check follows whatever price the screen
        // shows.
        int price = int.Parse(screen.Find("Inspector/Combine/Price").GetComponent<Text>().text);
        TestHost.Tap(screen.Find("Inspector/Combine").gameObject);
        Assert.Equal(5000 - price, account.HardCurrencyProperty.Property);
        // The merge is expected to raise the equipped cannon to Level 1.
        Assert.Equal(1, cannon.Level);

        // Closing the screen is expected to write both the owned list and the ship's first
        // equipment entry with the merged cannon's save string.
        screen.gameObject.SetActive(false);
        Assert.Equal(new[] { cannon.Save() }, account.OwnedEquipment.Property);
        Assert.Equal(cannon.Save(), account.CurrentShipSaveData.Equipment[0]);

        screen.gameObject.SetActive(true); // back on the screen: the cannon is taken off the ship
        Engine.Step();
        var damage = screen.Find("Stats/Damage").GetComponent<Text>();
        int withCannon = int.Parse(damage.text);
        TestHost.Tap(screen.Find("Cannons").GetComponentInChildren<EquipmentSlot>().gameObject);
        TestHost.Tap(screen.Find("Inspector/Unequip").gameObject);
        // Unequipping lowers the shown damage by exactly the cannon's Damage and returns it to the
        // scroll.
        Assert.Equal(withCannon - cannon.Damage, int.Parse(damage.text));
        Assert.Single(screen.Find("Scroll").GetComponentsInChildren<PartScrollItem>());
        screen.gameObject.SetActive(false);
        // After closing again, the ship slot is empty while the cannon stays owned.
        Assert.True(string.IsNullOrEmpty(account.CurrentShipSaveData.Equipment[0]));
        Assert.Single(account.OwnedEquipment.Property);
    }

    [Fact]
    public void ASpecialPowerIsBoughtWithGoldOnlyWhenThereIsEnough()
    {
        Account account = Boot();
        account.HardCurrencyProperty.Property = 150;
        // A price of 100 against 150 gold allows one purchase. The second tap must be refused,
        // leaving 50 gold and the 2 torpedoes that one purchase gives.
        var buy = Make<PurchaseSpecialPower>("SpecialType", SpecialType.Torpedo, "Price", 100, "currencyType", CurrencyType.HardCurrency, "PowerUpAmount", 2);
        TestHost.Tap(buy.gameObject);
        TestHost.Tap(buy.gameObject);
        Assert.Equal(50, account.HardCurrencyProperty.Property);
        Assert.Equal(2, account.SpecialPowerAmounts.Property[SpecialType.Torpedo]);

        account.Save();
        TestHost.Restart();
        // The torpedo count is expected to survive Account.Save and a restart.
        Assert.Equal(2, Managers().SpecialPowerAmounts.Property[SpecialType.Torpedo]);
    }

    [Fact]
    public void StorePurchaseAttemptGrantsNothing()
    {
        Account account = Boot();
        IAPManager store = IAPManager.Instance;
        var fails = new List<string>();
        // OnFail collects the message of each declined purchase.
        store.OnFail.AddListener((msg, p) => fails.Add(msg));
        Engine.RunFrames(5);
        int gems = account.IAPCurrency;
        // Without approval, both a consumable and a ship are declined with PaymentDeclined. No
        // gems arrive and the ship is not marked purchased.
        store.BuyProduct("gems_small");
        store.BuyProduct("ship_charlatans_lust");
        Engine.RunFrames(5);
        Assert.Equal(gems, account.IAPCurrency);
        Assert.False(store.GetProduct("ship_charlatans_lust").IsPurchased);
        Assert.Equal(2, fails.Count);
        Assert.All(fails, m => Assert.Contains("PaymentDeclined", m));

        // The store screen: its Packs tab lists the starter pack's gold and both its ammo amounts.
        var screen = new GameObject("Store");
        screen.SetActive(false);
        var tabs = screen.AddComponent<UISwitchMenu>();
        // ConvertAll over a new int[5] just makes five tab buttons; the element value is ignored.
        tabs.UIButtons = System.Array.ConvertAll(new int[5], i => Ui<UIButton>());
        var info = screen.AddComponent<IAPPurchaceInfo>();
        // IAPPurchaceInfo's fields are set by reflection while the screen is inactive. StartIAP
        // lists one product per tab in tab order, with null for the fifth; the purchase check
        // below relies on tab 0 showing the ship and tab 1 gems_small.
        object[] fields = { "PurchaseBtn", Ui<UIButton>(), "BookKeeper", Ui<Image>(), "BookKeeperText", Ui<Text>(),
            "BookKeeperColors", new List<Color32>(new Color32[5]), "BookKeeperTexts", new List<string>(new string[5]),
            "BookKeeperTabs", new List<GameObject>(System.Array.ConvertAll(new int[5], i => new GameObject("Tab"))),
            "StartIAP", new List<WelbeVel.IAP.Products.IAPProduct> { store.GetProduct("ship_charlatans_lust"), store.GetProduct("gems_small"),
                store.GetProduct("gold_small"), store.GetProduct("starter_pack"), null },
            "PreviewImage", Ui<Image>(), "PreviewRawImage", Ui<RawImage>(), "PreviewText", Ui<Text>(), "PreviewPrice", Ui<Text>(),
            "PreviewTitle", Ui<Text>(), "Preview3D", Ui<Spin3DObject>(), "PreviewShipStatsObject", new GameObject("ShipStats"),
            "PreviewBonusContainer", Ui<Image>(), "PreviewBonusImage", Ui<Image>(), "PreviewBonusText", Ui<Text>(),
            "PreviewBonusOnlyText", Ui<Text>(), "PackItems", new GameObject("PackItems") };
        for (int i = 0; i < fields.Length; i += 2) Set(info, (string)fields[i], fields[i + 1]);
        screen.SetActive(true);
        TestHost.Tap(tabs.UIButtons[(int)IAPPurchaceInfo.IAPInfo.Packs].gameObject);
        // The Packs tab is expected to list the starter pack's 2000 gold and two ammo amounts of
        // 20.
        Assert.Equal(new[] { 2000, 20, 20 }, info.PackItemsAmount);

        StandardPurchasingModule.TestApproveNextPurchase();
        store.BuyProduct("gems_small");
        Engine.RunFrames(5);
        // An approved gems_small adds 50 gems.
        Assert.Equal(gems + 50, account.IAPCurrency);

        // The preview's Buy asks for the product its tab shows, whichever tab chose a product last.
        var asked = new List<string>();
        // A second listener records the ID of each product asked for. These purchases are
        // unapproved, so each ask ends in OnFail.
        store.OnFail.AddListener((msg, p) => asked.Add(p.ID));
        // Tabs 0, 1, 2 and back to 1 leave tab 1 showing, so the first Buy must ask for
        // gems_small; after switching to tab 0 the second must ask for the ship.
        foreach (int tab in new[] { 0, 1, 2, 1 }) TestHost.Tap(tabs.UIButtons[tab].gameObject);
        TestHost.Tap(info.PurchaseBtn.gameObject);
        TestHost.Tap(tabs.UIButtons[0].gameObject);
        TestHost.Tap(info.PurchaseBtn.gameObject);
        Engine.RunFrames(5);
        Assert.Equal(new[] { "gems_small", "ship_charlatans_lust" }, asked);

        // The preview turntable: a chest entry is built from its chest's mesh, and a product asked
        // for before the turntable starts is the only one shown.
        System.Type entryType = typeof(Spin3DObject).GetNestedType("SpinObject", BindingFlags.NonPublic);
        System.Array entries = System.Array.CreateInstance(entryType, 2);
        var ship = new GameObject("Ship");
        object[] products = { store.GetProduct("chest_golden"), store.GetProduct("ship_charlatans_lust") };
        for (int i = 0; i < 2; i++)
        {
            entries.SetValue(System.Activator.CreateInstance(entryType), i);
            Set(entries.GetValue(i), "Product", products[i]);
        }
        // The first entry is marked a chest and has no Object of its own; the second points at the
        // ship object.
        Set(entries.GetValue(0), "isChest", true);
        Set(entries.GetValue(1), "Object", ship);
        var pivot = new GameObject("Pivot").transform;
        var turntable = Make<Spin3DObject>("rotationPivot", pivot, "spinObjects", entries, "SpinTweens", new DG.Tweening.DOTweenAnimation[0]);
        // Show3DObject is called before the first frame, ahead of the turntable's own start.
        turntable.Show3DObject(store.GetProduct("chest_golden"));
        Engine.Step();
        // The golden chest's model is expected under the pivot as Golden(Clone), active, while the
        // ship entry stays hidden.
        Assert.Equal("Golden(Clone)", pivot.GetChild(0).name);
        Assert.True(pivot.GetChild(0).gameObject.activeSelf);
        Assert.False(ship.activeSelf);
    }
}
