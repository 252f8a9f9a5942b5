using UnityEngine;
using WelbeVel;
using WelbeVel.Garage;
using WelbeVel.Hub;
using WelbeVel.UI;
using Xunit;

public class HubTests
{
    [Fact]
    public void ShipyardBuysAShipWithEnoughGoldOnly()
    {
        Account account = Boot(10);
        GarageMenu shop = Shipyard();
        int draver = shop.Items.FindIndex(x => x.ShipID == "HMS_Draver");
        shop.SelectItem(draver);
        shop.BuyItem(CurrencyType.HardCurrency, Vector3.zero);
        Assert.Equal(10, account.HardCurrencyProperty.Property);
        Assert.False(shop.CurrentItem.ShipSaveStats.Unlocked);

        account.HardCurrencyProperty.Property = 1000;
        shop.BuyItem(CurrencyType.HardCurrency, Vector3.zero);
        Assert.Equal(970, account.HardCurrencyProperty.Property);
        Assert.True(shop.CurrentItem.ShipSaveStats.Unlocked);
        Assert.False(shop.GetItem("Charlatans_Lust").ShipSaveStats.Unlocked);
        shop.SelectItem(draver);
        Assert.Equal("HMS_Draver", account.CurrentShipId.Property);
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

    private static GarageMenu Shipyard()
    {
        var go = new GameObject("Shipyard");
        go.SetActive(false);
        GarageMenu shop = go.AddComponent<GarageMenu>();
        shop.ID = "Shop";
        go.SetActive(true);
        shop.IsTutorial = true;
        return shop;
    }
}
