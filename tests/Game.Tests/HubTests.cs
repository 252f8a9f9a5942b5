using System.Linq;
using UnityEngine;
using WelbeVel;
using WelbeVel.Garage;
using WelbeVel.Hub;
using WelbeVel.UI;
using Xunit;

public class HubTests
{
    [Fact]
    public void ShipyardBuysAShipWithEnoughGoldOnlyAndSelectsIt()
    {
        Account account = Boot(10);
        MenuBaseData data = Resources.Load<MenuBaseData>("Hub/Shipyard");
        data.SaveData.Level = 1;
        GarageMenu shop = Inactive<GarageMenu>();
        shop.ID = "Shop";
        shop.NextButton = TestHost.Add<UIButton>("Next");
        shop.gameObject.SetActive(true);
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

        TestHost.Tap(shop.NextButton.gameObject);
        Assert.Equal("HMS_Draver", shop.CurrentShipId);
        Assert.True(buy.gameObject.activeSelf);
        TestHost.Tap(buy.gameObject);
        Assert.Equal(10, account.HardCurrencyProperty.Property);
        Assert.False(shop.CurrentItem.ShipSaveStats.Unlocked);
        Assert.False(select.gameObject.activeSelf);

        account.HardCurrencyProperty.Property = 1000;
        TestHost.Tap(buy.gameObject);
        Assert.Equal(970, account.HardCurrencyProperty.Property);
        Assert.True(Singleton<Database>.Instance.GetShipData("HMS_Draver").GetShipStats().Unlocked);
        Assert.False(Singleton<Database>.Instance.GetShipData("Charlatans_Lust").GetShipStats().Unlocked);
        Assert.False(buy.gameObject.activeSelf);
        Assert.True(select.gameObject.activeSelf);
        TestHost.Tap(select.gameObject);
        Assert.Equal("HMS_Draver", account.CurrentShipId.Property);
    }

    [Fact]
    public void MarketBuysGoodsIntoTheWarehouseUpToItsStackLimit()
    {
        Account account = Boot(1000);
        account.AddInventoryItem(InventoryType.HubInventory, new InventoryItem(ItemType.Lumber, 20));
        MarketBuyPage page = Market<MarketBuyPage>(ItemType.Lumber);
        Assert.Equal(30, page.MarketCurrentItem.Amount);
        TestHost.Tap(page.BuyButton.gameObject);
        Assert.Equal(1000 - 30 * 12, account.HardCurrencyProperty.Property);
        Assert.Equal(50, account.GetItemCount(InventoryType.HubInventory, ItemType.Lumber));
    }

    [Fact]
    public void MarketSellsGoodsFromTheWarehouse()
    {
        Account account = Boot(0);
        account.AddInventoryItem(InventoryType.HubInventory, new InventoryItem(ItemType.Lumber, 20));
        MarketSellPage page = Market<MarketSellPage>(ItemType.Lumber);
        Assert.Equal(20, page.MarketCurrentItem.Amount);
        TestHost.Tap(page.BuyButton.gameObject);
        Assert.Equal(20 * 6, account.HardCurrencyProperty.Property);
        Assert.Equal(0, account.GetItemCount(InventoryType.HubInventory, ItemType.Lumber));
    }

    private static Account Boot(int gold)
    {
        TestHost.NewSave();
        Object.Instantiate(Resources.Load<GameObject>("Boot/Database"));
        Object.Instantiate(Resources.Load<GameObject>("Boot/Account"));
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
        for (int i = 0; i < 100 && page.MarketCurrentItem.AddButton.Interactable; i++)
        {
            TestHost.Tap(page.MarketCurrentItem.AddButton.gameObject);
        }
        return page;
    }

    // A component on an inactive object, so its inspector fields can be set before Awake.
    private static T Inactive<T>(bool rect = false) where T : Component
    {
        var go = rect ? new GameObject(typeof(T).Name, typeof(RectTransform)) : new GameObject(typeof(T).Name);
        go.SetActive(false);
        return go.AddComponent<T>();
    }
}
