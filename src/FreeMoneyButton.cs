/*
 * Turns a button click into a rewarded video that grants Amount of the chosen currency. The click
 * logs analytics and shows the ad. Only the completion callback adds the currency at the button's
 * position, logs completion and opens MessageMenu to show what was received.
 */
using UnityEngine;
using WelbeVel.Currency;
using WelbeVel.UI;

[RequireComponent(typeof(UIButton))] //this classes depend on this component to function properly
public class FreeMoneyButton : MonoBehaviour
{
    public CurrencyType currencyType;
    protected UIButton _button;

    [MenuName]
    public string MessageMenu;

    public int Amount = 25;

    protected void Awake()
    {
        _button = GetComponent<UIButton>();
        _button.onClick.AddListener(Onclick);
    }

    protected void Onclick()
    {
        WelbeVel.Analytics.AnalyticsManager.CreateEvent("VideoRewards", "Watch Free Gold in " + AnalyticsFacilitator.IAPLocation);

        WelbeVel.Ads.VideoAdHandler.ShowRewardVideo(AddMoneyFreeMoney);
    }

    protected void AddMoneyFreeMoney()
    {
        // Only hard and IAP currency are granted; any other type adds nothing but still logs and
        // opens the message.
        switch (currencyType)
        {
            case CurrencyType.HardCurrency:
                WelbeVel.Singleton<Account>.Instance.HardCurrencyProperty.AddCurrency(Amount, transform.position);
                break;
            case CurrencyType.IAPCurrency:
                WelbeVel.Singleton<Account>.Instance.IapCurrencyProperty.AddCurrency(Amount, transform.position);
                break;
        }

        WelbeVel.Analytics.AnalyticsManager.CreateEvent("VideoRewards", "Complete Free Gold in " + AnalyticsFacilitator.IAPLocation);

        MenuInfo info = MenuManager.Instance.OpenMenu(MessageMenu, false, true);
        // The message component is looked up only when the menu opened and has a rect.
        if (info != null && info.MenuRect)
        {
            ReceivedCurrencyMessage message = info.MenuRect.GetComponent<ReceivedCurrencyMessage>();
            message.SetCurrency(currencyType, Amount);
        }
    }
}
