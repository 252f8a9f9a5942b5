/*
 * Fills a reward popup for a currency grant with an icon from the inspector-set CurrencyIcons
 * table, a localized title chosen by currency type, a localized message and the amount. Each text
 * field is optional and is skipped when unassigned.
 */
using I2.Loc;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ReceivedCurrencyMessage : MonoBehaviour
{
    public Text CurrencyText;
    public Text MessageText;
    public Text TitleText;
    public Image CurrencyImage;

    public CurrencyIcon[] CurrencyIcons;

    public void SetCurrency(CurrencyType currencyType, int amount)
    {
        // Array.Find takes the first entry for this type; with no entry it returns null, and the
        // image keeps its current sprite.
        var currencyIcon = Array.Find(CurrencyIcons, a => a.CurrencyType == currencyType);

        if (currencyIcon != null)
            CurrencyImage.sprite = currencyIcon.Sprite;

        // Types other than HardCurrency and IAPCurrency leave the title empty.
        string currencyName = string.Empty;

        switch (currencyType)
        {
            case CurrencyType.HardCurrency:
                currencyName = ScriptLocalization.Get("SpecialReward/Free Gold");
                break;
            case CurrencyType.IAPCurrency:
                currencyName = ScriptLocalization.Get("SpecialReward/Free Gems");
                break;
            default:
                break;
        }

        if (TitleText != null)
            TitleText.text = currencyName;

        if (MessageText != null)
            MessageText.text = ScriptLocalization.Get("SpecialReward/You received");

        if (CurrencyText != null)
            CurrencyText.text = amount.ToString();

    }

    [Serializable]
    public class CurrencyIcon
    {
        public CurrencyType CurrencyType;
        public Sprite Sprite;
    }
}
