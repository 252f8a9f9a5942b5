/*
 * These tests build each hub screen by hand. A component is added to an inactive object, the
 * fields its inspector would hold are filled in, and then the object is activated so it starts
 * with everything set. Boot gives each test a fresh save, the Database and Account singletons, a
 * MenuManager and a chosen gold balance. The screens read Resources assets such as Hub/Shipyard
 * and write through Account and Database, which the assertions inspect. Most purchase tests first
 * tap with too little gold and assert that nothing changed, then raise the balance and tap again.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.Garage;
using WelbeVel.Hub;
using WelbeVel.TimeTools;
using WelbeVel.UI;
using Xunit;

public class HubTests
{
    [Fact]
    public void InTheHubABuildingButtonOpensItsMenuWithItsData()
    {
        Boot(0);
        MenuBaseData data = Resources.Load<MenuBaseData>("Hub/Shipyard");
        // The shop is given a RectTransform and starts inactive so it can serve as the Shipyard
        // menu's rect.
        GarageMenu shop = Inactive<GarageMenu>(true);
        shop.ID = "Shop";
        MenuManager menus = MenuManager.Instance;
        menus.StartupMenu = "Hub";
        // The hub entry is a bare RectTransform object, and the Shipyard entry is the shop itself,
        // so opening that menu activates the shop.
        menus.Menus = new[] { Menu("Hub", new GameObject("HubUI", typeof(RectTransform))), Menu("Shipyard", shop.gameObject) };
        HubMenuButton button = Inactive<HubMenuButton>();
        button.MenuId = "Shipyard";
        button.HubMenu = "Hub";
        button.MenuData = data;
        button.Button = button.gameObject.AddComponent<UIButton>();
        button.gameObject.SetActive(true);
        TestHost.Add<HubManager>();
        // After one Step, the save holds LoadHub = 1 and the StartupMenu "Hub" is current.
        Engine.Step();
        Assert.Equal(1, SecurePlayerPrefs.GetInt("LoadHub"));
        Assert.Equal("Hub", menus.CurrentMenuName);

        // Tapping the button opens its MenuId and passes its MenuData, the same instance, to the
        // opened GarageMenu.
        TestHost.Tap(button.gameObject);
        Assert.Equal("Shipyard", menus.CurrentMenuName);
        Assert.True(shop.gameObject.activeSelf);
        Assert.Same(data, shop.MenuData);
        // The hub button hides itself some frames after the menu opens, and it is active again
        // once the menu closes back to "Hub".
        Assert.True(Engine.RunUntil(() => !button.gameObject.activeSelf, 60));
        menus.CloseCurrentMenu();
        Assert.Equal("Hub", menus.CurrentMenuName);
        Assert.True(button.gameObject.activeSelf);
    }

    [Fact]
    public void ShipyardBuysAShipWithEnoughGoldOnlyAndSelectsIt()
    {
        Account account = Boot(10);
        MenuBaseData data = Resources.Load<MenuBaseData>("Hub/Shipyard");
        // The shared shipyard asset is put at level 1 before the shop reads it.
        data.SaveData.Level = 1;
        GarageMenu shop = Shop(TestHost.Add<UIButton>("Next"));
        shop.MenuData = data;
        ShopBuyButton buy = Inactive<ShopBuyButton>();
        buy.gameObject.AddComponent<UIButton>();
        buy.GarageMenu = shop;
        buy.CurrencyType = CurrencyType.HardCurrency;
        buy.gameObject.SetActive(true);
        ShopSelectButton select = Inactive<ShopSelectButton>();
        select.gameObject.AddComponent<UIButton>();
        select.GarageMenu = shop;
        select.gameObject.SetActive(true);
        Engine.Step();

        // One Next from the starting ship reaches HMS_Draver, which is not owned, so the buy
        // button is shown.
        TestHost.Tap(shop.NextButton.gameObject);
        Assert.Equal("HMS_Draver", shop.CurrentShipId);
        Assert.True(buy.gameObject.activeSelf);
        // With 10 gold the purchase is refused: gold stays at 10, the ship stays locked and the
        // select button stays hidden.
        TestHost.Tap(buy.gameObject);
        Assert.Equal(10, account.HardCurrencyProperty.Property);
        Assert.False(shop.CurrentItem.ShipSaveStats.Unlocked);
        Assert.False(select.gameObject.activeSelf);

        account.HardCurrencyProperty.Property = 1000;
        TestHost.Tap(buy.gameObject);
        // 1000 minus 970 gives a hard-currency price of 30 for this ship.
        Assert.Equal(970, account.HardCurrencyProperty.Property);
        Assert.True(Singleton<Database>.Instance.GetShipData("HMS_Draver").GetShipStats().Unlocked);
        // Only the bought ship unlocks. The buy button then hides and the select button shows in
        // its place.
        Assert.False(Singleton<Database>.Instance.GetShipData("Charlatans_Lust").GetShipStats().Unlocked);
        Assert.False(buy.gameObject.activeSelf);
        Assert.True(select.gameObject.activeSelf);
        TestHost.Tap(select.gameObject);
        // Selecting writes the ship id into the account's CurrentShipId.
        Assert.Equal("HMS_Draver", account.CurrentShipId.Property);

        // The store button for the store-only ship shows as that ship is browsed to.
        IAPShopButton store = Inactive<IAPShopButton>();
        store.GarageMenu = shop;
        store.IAPOnly = true;
        store.gameObject.SetActive(true);
        // Next is tapped until the store-only ship is current. The store button then holds that
        // ship's product id.
        while (shop.CurrentShipId != "Charlatans_Lust")
        {
            TestHost.Tap(shop.NextButton.gameObject);
        }
        Assert.Equal("ship_charlatans_lust", store.ProductId);
        Assert.True(store.gameObject.activeSelf);
    }

    [Fact]
    public void MarketBuysGoodsIntoTheWarehouseUpToItsStackLimit()
    {
        Account account = Boot(100);
        account.AddInventoryItem(InventoryType.HubInventory, new InventoryItem(ItemType.Lumber, 20));
        MarketBuyPage page = Market<MarketBuyPage>(ItemType.Lumber);
        // Market taps Add until it disables. With 20 lumber already held, the picked amount stops
        // at 30, giving the 50 that the later count expects.
        Assert.Equal(30, page.MarketCurrentItem.Amount);
        TestHost.Tap(page.BuyButton.gameObject);
        // 30 lumber at 12 gold each costs 360, which is more than 100, so neither the gold nor the
        // stock changes.
        Assert.Equal(100, account.HardCurrencyProperty.Property);
        Assert.Equal(20, account.GetItemCount(InventoryType.HubInventory, ItemType.Lumber));

        account.HardCurrencyProperty.Property = 1000;
        TestHost.Tap(page.BuyButton.gameObject);
        // 1000 − 360 leaves 640, and the stock goes from 20 to 50.
        Assert.Equal(1000 - 30 * 12, account.HardCurrencyProperty.Property);
        Assert.Equal(50, account.GetItemCount(InventoryType.HubInventory, ItemType.Lumber));
    }

    [Fact]
    public void MarketSellsGoodsFromTheWarehouse()
    {
        Account account = Boot(0);
        account.AddInventoryItem(InventoryType.HubInventory, new InventoryItem(ItemType.Lumber, 20));
        MarketSellPage page = Market<MarketSellPage>(ItemType.Lumber);
        // On the sell page, the amount picked is the stock held, here all 20.
        Assert.Equal(20, page.MarketCurrentItem.Amount);
        TestHost.Tap(page.BuyButton.gameObject);
        // Selling 20 at 6 gold each pays 120 and empties the warehouse.
        Assert.Equal(20 * 6, account.HardCurrencyProperty.Property);
        Assert.Equal(0, account.GetItemCount(InventoryType.HubInventory, ItemType.Lumber));
        // A second tap with nothing left to sell pays nothing.
        TestHost.Tap(page.BuyButton.gameObject);
        Assert.Equal(20 * 6, account.HardCurrencyProperty.Property);
    }

    [Fact]
    public void UpgradingTheCargoStatCostsGoldAndEnlargesTheHold()
    {
        Account account = Boot(10);
        GarageMenu shop = Shop();
        shop.MenuData = Resources.Load<MenuBaseData>("Hub/Shipyard");
        UIToggleGroup rows = Inactive<UIToggleGroup>();
        rows.UIButtons = new[] { TestHost.Add<UIButton>("CargoRow"), TestHost.Add<UIButton>("DamageRow") };
        rows.gameObject.SetActive(true);
        ShipStatsUI bars = Inactive<ShipStatsUI>();
        bars.GarageMenu = shop;
        bars.LevelSliderCurrent = TestHost.Add<Image>();
        bars.LevelSliderUpgrade = TestHost.Add<Image>();
        bars.Captain = TestHost.Add<Image>();
        bars.gameObject.SetActive(true);
        // The index passed to each row matches its button's position in rows.UIButtons: Cargo is 0
        // and Damage is 1.
        UpgradeItemUI row = UpgradeRow(shop, rows, bars, UpgradeSlotType.Cargo, 0);
        UpgradeRow(shop, rows, bars, UpgradeSlotType.Damage, 1);
        shop.MenuOpen(); // as the menu manager opens it: the shown ship is built
        Engine.Step();
        // The cargo value before upgrading, kept to compare with after the purchase.
        float hold = account.CalcUpgrade(UpgradeSlotType.Cargo);
        // The upgrade button's label shows the price of the next cargo level, 15.
        Assert.Equal("15", row.UpradeButton.Text.text);

        TestHost.Tap(row.UpradeButton.gameObject);
        // 10 gold is below the price of 15, so nothing is charged and the cargo level of
        // El_Gigante stays 0.
        Assert.Equal(10, account.HardCurrencyProperty.Property);
        Assert.Equal(0, Singleton<Database>.Instance.GetShipData("El_Gigante").GetShipStats().GetUpgrade(UpgradeSlotType.Cargo).Level);

        account.HardCurrencyProperty.Property = 100;
        TestHost.Tap(row.UpradeButton.gameObject);
        // 100 − 15 = 85. Cargo goes to level 1 on El_Gigante, the ship these assertions read on a
        // fresh account, and CalcUpgrade then returns more than before.
        Assert.Equal(85, account.HardCurrencyProperty.Property);
        Assert.Equal(1, Singleton<Database>.Instance.GetShipData("El_Gigante").GetShipStats().GetUpgrade(UpgradeSlotType.Cargo).Level);
        Assert.True(account.CalcUpgrade(UpgradeSlotType.Cargo) > hold);
        TestHost.Tap(rows.UIButtons[1].gameObject); // the damage row previews the ship's guns
    }

    // A stat row of the shipyard's upgrade page, one of the page's toggle group, over the page's stat bars.
    private static UpgradeItemUI UpgradeRow(GarageMenu shop, UIToggleGroup rows, ShipStatsUI bars, UpgradeSlotType slot, int index)
    {
        UpgradeItemUI row = Inactive<UpgradeItemUI>();
        row.SlotType = slot;
        row.ToggleGroupIndex = index;
        row.GarageMenu = shop;
        row.UIToggleGroup = rows;
        row.ShipStatsUI = bars;
        // The bar images and an empty UpgradeText array are filled in before activation, so
        // neither array is null when the row starts.
        row.UpgradeBarImages = new Image[4];
        for (int i = 0; i < 4; i++) row.UpgradeBarImages[i] = TestHost.Add<Image>();
        row.UpgradeText = new Text[0];
        // The upgrade button and its Text are attached before SetActive, since the row shows its
        // price there.
        row.UpradeButton = TestHost.Add<UIButton>("Upgrade");
        row.UpradeButton.Text = TestHost.Add<Text>();
        row.gameObject.SetActive(true);
        return row;
    }

    [Fact]
    public void AFlagIsBoughtWithEnoughGoldOnlyAndFlownOrSwappedBack()
    {
        // 3999 is one gold short of the 4000 flag price the test reaches after the atelier
        // upgrade.
        Account account = Boot(3999);
        Shop();
        // The customise screen: tabs over its pages.
        HubMenuBase screen = Inactive<HubMenuBase>();
        UISwitchMenu tabs = screen.UISwitchMenu = screen.gameObject.AddComponent<UISwitchMenu>();
        // The tab buttons are children of the screen; tab 0 maps to the skins object and tab 1 to
        // the flags page.
        tabs.UIButtons = new[] { Button(screen, "SkinsTab"), Button(screen, "FlagsTab") };
        FlagsPage page = Inactive<FlagsPage>(true);
        page.transform.SetParent(screen.transform);
        tabs.Menus = new[] { new GameObject("Skins", typeof(RectTransform)).GetComponent<RectTransform>(), (RectTransform)page.transform };
        tabs.Menus[0].SetParent(screen.transform);
        screen.gameObject.SetActive(true);
        FlagListItem[] rows = Rows(page);
        MenuBaseData atelier = Resources.Load<MenuBaseData>("Hub/Atelier");
        // When the page opens, row 0 (the default flag) is selected and row 1 costs 5000 at
        // atelier level 0.
        Assert.True(rows[0].Select);
        Assert.Equal(5000, rows[1].price);

        // Closed (the screen hides its pages off their tab), the atelier is upgraded: the flags tab shows the new price.
        screen.gameObject.SetActive(false);
        // The level is changed only while the screen is closed; the price is read again when the
        // flags tab is shown.
        atelier.SaveData.Level = 1;
        screen.gameObject.SetActive(true);
        TestHost.Tap(tabs.UIButtons[1].gameObject);
        // With the atelier at level 1, the same flag now costs 4000.
        Assert.Equal(4000, rows[1].price);

        TestHost.Tap(rows[1].BuyButton.gameObject);
        // 3999 is below 4000, so the buy is refused.
        Assert.Equal(3999, account.HardCurrencyProperty.Property);
        account.HardCurrencyProperty.Property = 5000;
        TestHost.Tap(rows[1].BuyButton.gameObject);
        // 5000 − 4000 = 1000. The bought flag goes on the ship and its row becomes the selected
        // one.
        Assert.Equal(1000, account.HardCurrencyProperty.Property);
        Assert.Equal("Flag_Pirate", Singleton<Database>.Instance.GetShipData("El_Gigante").GetShipStats().FlagId);
        Assert.True(rows[1].Select && !rows[0].Select);

        // Choosing the default row again costs nothing. The bought row now offers its select
        // button instead of buy.
        TestHost.Tap(rows[0].SelectButton.gameObject);
        Assert.Equal("Default", Singleton<Database>.Instance.GetShipData("El_Gigante").GetShipStats().FlagId);
        Assert.True(rows[1].SelectButton.gameObject.activeSelf);
        Assert.Equal(1000, account.HardCurrencyProperty.Property);

        // A bought sail is hoisted as the ship's sail; the flag stays.
        FlagListItem[] sails = Rows(Inactive<SailsPage>());
        // SailsPage can be passed to Rows because it derives from FlagsPage; buying from row 1
        // changes SailId and leaves FlagId alone.
        account.HardCurrencyProperty.Property = 8000;
        TestHost.Tap(sails[1].BuyButton.gameObject);
        Assert.Equal("Sail_Red", Singleton<Database>.Instance.GetShipData("El_Gigante").GetShipStats().SailId);
        Assert.Equal("Default", Singleton<Database>.Instance.GetShipData("El_Gigante").GetShipStats().FlagId);
    }

    // The atelier's flags or sails page, with its list rows.
    private static FlagListItem[] Rows(FlagsPage page)
    {
        // ListItem is the row prefab, and Content is the page itself. The prefab is a separate
        // object, so GetComponentsInChildren below finds only the rows copied onto the page.
        page.ListItem = Inactive<FlagListItem>(true);
        page.ListItem.FlagIconImage = page.ListItem.gameObject.AddComponent<Image>();
        page.ListItem.BuyButton = Button(page.ListItem, "Buy");
        page.ListItem.SelectButton = Button(page.ListItem, "Select");
        page.Content = page.transform;
        page.gameObject.SetActive(true);
        // MenuData is set after activation, and the rows are read only after this step.
        page.MenuData = Resources.Load<MenuBaseData>("Hub/Atelier");
        return page.GetComponentsInChildren<FlagListItem>();
    }

    [Fact]
    public void AmmoIsBoughtOneShotAtATimeWithEnoughGoldOnly()
    {
        Account account = Boot(10);
        BuyAmmoPage page = Inactive<BuyAmmoPage>();
        page.UpgradeListItem = Inactive<UpgradeListItem>(true);
        page.UpgradeListItem.BuyButton = Button(page.UpgradeListItem, "Buy");
        page.UpgradeListItem.NameText = Label(page.UpgradeListItem);
        page.Content = page.transform;
        page.gameObject.SetActive(true);
        page.MenuData = Resources.Load<MenuBaseData>("Hub/Blacksmith");
        // Every copied row has a non-empty name.
        Assert.All(page.GetComponentsInChildren<UpgradeListItem>(), r => Assert.NotEmpty(r.NameText.text));
        UpgradeListItem chain = page.GetComponentsInChildren<UpgradeListItem>()[0];
        // The first row is chain shot, priced at 15.
        Assert.Equal(15, chain.price);

        TestHost.Tap(chain.BuyButton.gameObject);
        // 10 is below 15, so the gold is unchanged and no chain shot is added.
        Assert.Equal(10, account.HardCurrencyProperty.Property);
        Assert.Equal(0, account.AmmoAmounts.Property[ProjectileType.Chain]);
        account.HardCurrencyProperty.Property = 100;
        TestHost.Tap(chain.BuyButton.gameObject);
        // 100 − 15 = 85. Exactly one chain shot is added and mortar balls stay at 0.
        Assert.Equal(85, account.HardCurrencyProperty.Property);
        Assert.Equal(1, account.AmmoAmounts.Property[ProjectileType.Chain]);
        Assert.Equal(0, account.AmmoAmounts.Property[ProjectileType.MortarBall]);
    }

    [Fact]
    public void CrewIsRecruitedUpToTheShipsMaximumWithEnoughGoldOnly()
    {
        Account account = Boot(10);
        Shop();
        CrewPage page = Inactive<CrewPage>();
        page.CrewAmmountSlider = TestHost.Add<Slider>();
        page.CurrentFill = TestHost.Add<Image>();
        page.RecruitButton = TestHost.Add<UIButton>("Recruit");
        page.gameObject.SetActive(true);
        page.MenuData = Resources.Load<MenuBaseData>("Hub/Tavern");
        // 1 is the top of a default Slider's range, which asks for the largest crew the ship
        // allows.
        page.CrewAmmountSlider.value = 1;
        Assert.True(page.RecruitButton.Interactable);

        TestHost.Tap(page.RecruitButton.gameObject);
        Assert.Equal(10, account.HardCurrencyProperty.Property);
        // With 10 gold, recruiting is refused and the crew stays at 0.
        Assert.Equal(0, Singleton<Database>.Instance.GetShipData("El_Gigante").GetShipStats().CurrentCrew);
        account.HardCurrencyProperty.Property = 100000;
        page.CrewAmmountSlider.value = 1;
        TestHost.Tap(page.RecruitButton.gameObject);
        int crew = Singleton<Database>.Instance.GetShipData("El_Gigante").GetShipStats().CurrentCrew;
        // The full crew is 25 at 200 gold each: 100000 − 5000 leaves 95000.
        Assert.Equal(25, crew);
        Assert.Equal(100000 - crew * 200, account.HardCurrencyProperty.Property);
        // With the ship at its maximum crew, the recruit button is no longer interactable.
        Assert.False(page.RecruitButton.Interactable);
    }

    [Fact]
    public void AFirstMateIsHiredWithEnoughGoldOnlyAndTakesCommand()
    {
        Account account = Boot(10);
        FirstMatesPage page = Inactive<FirstMatesPage>();
        page.FirstMatesPrefab = Inactive<CommanderUI>(true);
        page.FirstMatesPrefab.Perks = new[] { page.FirstMatesPrefab.gameObject.AddComponent<Text>() };
        page.FirstMatesPrefab.HardCurrencyButton = Button(page.FirstMatesPrefab, "Hire");
        page.FirstMatesPrefab.SelectButton = Button(page.FirstMatesPrefab, "Select");
        page.FirstMatesPrefab.LevelRequiredButton = Button(page.FirstMatesPrefab, "Tier");
        page.Content = page.transform;
        page.gameObject.SetActive(true);
        page.MenuData = Resources.Load<MenuBaseData>("Hub/Tavern");
        CommanderUI[] cards = page.GetComponentsInChildren<CommanderUI>();
        Assert.DoesNotContain(cards, c => ("\n" + c.Perks[0].text).Contains("\n:")); // each perk line has its header
        // Card 0 is already hired and can be selected, card 1 can be hired for gold, and card 2 is
        // locked behind a level.
        Assert.True(cards[0].SelectButton.gameObject.activeSelf);
        Assert.True(cards[1].HardCurrencyButton.gameObject.activeSelf);
        Assert.True(cards[2].LevelRequiredButton.gameObject.activeSelf);

        TestHost.Tap(cards[1].HardCurrencyButton.gameObject);
        // 10 gold is too little, so commander 1 stays locked.
        Assert.Equal(10, account.HardCurrencyProperty.Property);
        Assert.False(account.CommandorUnlocked(1));
        account.HardCurrencyProperty.Property = 100;
        TestHost.Tap(cards[1].HardCurrencyButton.gameObject);
        // 100 − 24 = 76. Hiring also makes that first mate the current commander, and its card now
        // offers select.
        Assert.Equal(100 - 24, account.HardCurrencyProperty.Property);
        Assert.True(account.CommandorUnlocked(1));
        Assert.Equal("Edward", account.CurrentCommander.Name);
        Assert.True(cards[1].SelectButton.gameObject.activeSelf);
        // Selecting card 0 switches command back to the first mate.
        TestHost.Tap(cards[0].SelectButton.gameObject);
        Assert.Equal("Anne", account.CurrentCommander.Name);
    }

    [Fact]
    public void DeliveredGoodsUpgradeTheWarehouseOnceItIsBuilt()
    {
        Account account = Boot(0);
        // Delivering everything asked for leaves 2 of the 12 lumber and none of the 5 stone, so
        // this upgrade takes 10 lumber and 5 stone.
        account.AddInventoryItem(InventoryType.HubInventory, new InventoryItem(ItemType.Lumber, 12));
        account.AddInventoryItem(InventoryType.HubInventory, new InventoryItem(ItemType.Stone, 5));
        MenuBaseData data = Warehouse().MenuData;
        Building building = Inactive<Building>();
        building.menuData = data;
        // The non-public buildings field is set by reflection with one object per level; at level
        // 1, a clone of the second one, "Storehouse", is expected.
        typeof(Building).GetField("buildings", BindingFlags.NonPublic | BindingFlags.Instance)
            .SetValue(building, new[] { new GameObject("Shed"), new GameObject("Storehouse") });
        building.gameObject.SetActive(true);
        TransferGoodsUI transfer = Inactive<TransferGoodsUI>();
        transfer.CloseButtons = new UIButton[0];
        transfer.DeliverButton = TestHost.Add<UIButton>("Deliver");
        transfer.DeliverSlider = TestHost.Add<Slider>();
        transfer.ItemImage = TestHost.Add<Image>();
        HubMenuUpgrade upgrade = Inactive<HubMenuUpgrade>();
        upgrade.ResourceItemPrefab = Inactive<HubResourceItem>();
        upgrade.ResourceItemPrefab.Button = upgrade.ResourceItemPrefab.gameObject.AddComponent<UIButton>();
        upgrade.ResourceItemPrefab.ItemIcon = upgrade.ResourceItemPrefab.gameObject.AddComponent<Image>();
        upgrade.TransferGoodsUI = transfer;
        upgrade.UpgradeButton = TestHost.Add<UIButton>("Upgrade");
        upgrade.gameObject.SetActive(true);
        upgrade.MenuData = data;
        // The upgrade button stays off until the goods are delivered.
        Assert.False(upgrade.UpgradeButton.Interactable);

        // Each resource tile opens the transfer panel. A slider value of 1 then delivers the full
        // amount that tile asks for.
        foreach (HubResourceItem goods in upgrade.GetComponentsInChildren<HubResourceItem>())
        {
            TestHost.Tap(goods.Button.gameObject);
            Assert.True(transfer.gameObject.activeSelf);
            transfer.DeliverSlider.value = 1;
            TestHost.Tap(transfer.DeliverButton.gameObject);
        }
        Assert.Equal(2, account.GetItemCount(InventoryType.HubInventory, ItemType.Lumber));
        Assert.Equal(0, account.GetItemCount(InventoryType.HubInventory, ItemType.Stone));
        Assert.True(upgrade.UpgradeButton.Interactable);
        TestHost.Tap(upgrade.UpgradeButton.gameObject);
        // The tap starts a timed build: the upgrade is active, but the level stays at 0 until the
        // build time has passed.
        Assert.True(data.UpgradeActive());
        Assert.Equal(0, data.GetLevel());
        Assert.True(Engine.RunUntil(() => data.GetLevel() == 1, 70 * 30));
        // At level 1, WarehouseStackSize becomes 275 and the building's model is replaced by a
        // clone of "Storehouse".
        Assert.Equal(275, account.WarehouseStackSize.Property);
        Assert.Equal("Storehouse(Clone)", building.transform.GetChild(0).name);

        // The next build finishes while the game is closed: the level is up as soon as it starts.
        TestHost.Restart();
        // Level 2 is recorded with a finish time 700 seconds in the past. data.Save followed by
        // SecurePlayerPrefs.Save makes it persist, so on the next start the level is already
        // applied.
        data = Resources.Load<MenuBaseData>("Hub/Warehouse");
        data.SaveData.NextUpgradeLevel = 2;
        data.SaveData.UpgradeTime = ProtectedTime.GetUTCTime().AddSeconds(-700).Ticks;
        data.Save();
        SecurePlayerPrefs.Save();
        TestHost.Restart();
        Assert.Equal(2, Resources.Load<MenuBaseData>("Hub/Warehouse").GetLevel());
    }

    [Fact]
    public void GoodsMoveFromTheHoldToTheWarehouseAndTheCargoListFollows()
    {
        Account account = Boot(0);
        account.AddInventoryItem(InventoryType.ShipInventory, new InventoryItem(ItemType.Lumber, 10));
        account.AddInventoryItem(InventoryType.ShipInventory, new InventoryItem(ItemType.Stone, 5));
        CargoHoldUI cargo = Inactive<CargoHoldUI>();
        cargo.InventorySlot = Inactive<InventorySlot>(true);
        cargo.Content = cargo.transform;
        cargo.gameObject.SetActive(true);
        WarehouseMenu menu = Warehouse();
        MissionMap.PortUI port = Inactive<MissionMap.PortUI>();
        port.ButtonTransferAll = TestHost.Add<UIButton>("TransferAll");
        port.gameObject.SetActive(true);
        Engine.Step();
        // The cargo list shows the hold's goods in the order they were added.
        Assert.Equal(new[] { ItemType.Lumber, ItemType.Stone }, Shown(cargo));

        var stone = menu.ShipInventory.InventorySlotsClone.First(x => x.Type == ItemType.Stone);
        // Tapping a hold slot on the warehouse screen moves its whole stack of 5 stone, and the
        // cargo list drops it.
        TestHost.Tap(stone.gameObject);
        Assert.Equal(5, account.GetItemCount(InventoryType.HubInventory, ItemType.Stone));
        Assert.Equal(0, account.GetItemCount(InventoryType.ShipInventory, ItemType.Stone));
        Assert.Equal(new[] { ItemType.Lumber }, Shown(cargo));

        // Transfer-all moves the 10 lumber, leaving the hold and the cargo list empty.
        TestHost.Tap(port.ButtonTransferAll.gameObject);
        Assert.Equal(10, account.GetItemCount(InventoryType.HubInventory, ItemType.Lumber));
        Assert.Empty(account.ShipInventory.Property);
        Assert.Empty(Shown(cargo));
    }

    private static Account Boot(int gold)
    {
        TestHost.NewSave();
        // Database and Account are booted on the fresh save, and MenuManager is added for the
        // screens that open menus.
        TestHost.Boot("Database", "Account");
        TestHost.Add<MenuManager>();
        Account account = Singleton<Account>.Instance;
        account.HardCurrencyProperty.Property = gold;
        return account;
    }

    // A market page as the hub holds it, on the Market data: taps the good's tile, then "+" until it stops.
    private static T Market<T>(ItemType good) where T : MarketBuyPage
    {
        T page = Inactive<T>();
        page.MarketProductPrefab = Inactive<MarketResourceItem>(true);
        page.MarketProductPrefab.Button = page.MarketProductPrefab.gameObject.AddComponent<UIButton>();
        // The tier prefab's Content is the tier itself, so product tiles are copied inside it.
        page.MarketTierPrefab = Inactive<MarketTier>(true);
        page.MarketTierPrefab.Content = page.MarketTierPrefab.transform;
        page.Content = page.transform;
        page.BuyButton = TestHost.Add<UIButton>("Buy");
        page.MarketCurrentItem = Inactive<MarketCurrentItem>();
        page.MarketCurrentItem.AddButton = TestHost.Add<UIButton>("Add");
        page.MarketCurrentItem.gameObject.SetActive(true);
        page.gameObject.SetActive(true);
        page.MenuData = Resources.Load<MenuBaseData>("Hub/Market");

        var tile = page.GetComponentsInChildren<MarketResourceItem>().First(x => x.Stats.ItemType == good);
        TestHost.Tap(tile.Button.gameObject);
        // The cap of 100 taps stops the loop even if Add never disables.
        for (int i = 0; i < 100 && page.MarketCurrentItem.AddButton.Interactable; i++)
        {
            TestHost.Tap(page.MarketCurrentItem.AddButton.gameObject);
        }
        return page;
    }

    // The shipyard as the hub holds it, registered under "Shop" for the pages that look it up.
    private static GarageMenu Shop(UIButton next = null)
    {
        GarageMenu shop = Inactive<GarageMenu>();
        shop.ID = "Shop";
        // ShipPrefab is the GaragePlayer on the Hub/GarageShip asset.
        shop.ShipPrefab = Resources.Load<GameObject>("Hub/GarageShip").GetComponent<GaragePlayer>();
        shop.NextButton = next;
        shop.gameObject.SetActive(true);
        return shop;
    }

    // A text inside a list row prefab, so each copied row has its own.
    private static Text Label(Component row)
    {
        Text text = TestHost.Add<Text>("Label");
        text.transform.SetParent(row.transform);
        return text;
    }

    // A button inside a list row prefab, so each copied row has its own.
    private static UIButton Button(Component row, string name)
    {
        UIButton button = TestHost.Add<UIButton>(name);
        button.transform.SetParent(row.transform);
        return button;
    }

    private static MenuInfo Menu(string id, GameObject rect)
    {
        return new MenuInfo { Id = id, Name = id, MenuRect = rect.GetComponent<RectTransform>() };
    }

    // The warehouse screen: the warehouse's slots beside the hold's, on the Warehouse data.
    private static WarehouseMenu Warehouse()
    {
        WarehouseMenu menu = Inactive<WarehouseMenu>();
        // Six slots on each side, both parented to the menu.
        menu.WarehouseInventory = Slots<WarehouseInventory>(menu.transform, 6);
        menu.ShipInventory = Slots<ShipInventory>(menu.transform, 6);
        menu.gameObject.SetActive(true);
        menu.MenuData = Resources.Load<MenuBaseData>("Hub/Warehouse");
        return menu;
    }

    private static T Slots<T>(Transform parent, int count) where T : Inventory
    {
        T inventory = Inactive<T>();
        inventory.transform.SetParent(parent);
        inventory.gameObject.AddComponent<ScrollRect>();
        for (int i = 0; i < count; i++)
        {
            // Each slot is a child of the inventory, which fills slots from its own children.
            new GameObject("Slot" + i).AddComponent<InventorySlot>().transform.SetParent(inventory.transform);
        }
        inventory.gameObject.SetActive(true);
        return inventory;
    }

    private static ItemType[] Shown(CargoHoldUI cargo)
    {
        // Only slots holding something are counted, so empty slots are ignored.
        return cargo.GetComponentsInChildren<InventorySlot>().Where(x => x.CurrentAmount > 0).Select(x => x.Type).ToArray();
    }

    // A component on an inactive object, so its inspector fields can be set before Awake.
    private static T Inactive<T>(bool rect = false) where T : Component
    {
        // A RectTransform is used only when the object must serve as a menu rect or a UI row
        // prefab.
        var go = rect ? new GameObject(typeof(T).Name, typeof(RectTransform)) : new GameObject(typeof(T).Name);
        go.SetActive(false);
        return go.AddComponent<T>();
    }
}
