/*
 * Button that buys PowerUpAmount charges of a special power for Price in the chosen currency,
 * showing the formatted price when PriceText is assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.UI;
using WelbeVel.Utility;
using WelbeVel.Analytics;

[RequireComponent(typeof(UIButton))]
public class PurchaseSpecialPower : MonoBehaviour {

    public SpecialType SpecialType;
    public int PowerUpAmount = 1;
    public int Price;
	public Text PriceText;
    public CurrencyType currencyType = CurrencyType.SoftCurrency;

    protected UIButton UIButton;

    #region MonoBehaviour functions

    protected void Awake() {
        UIButton = GetComponent<UIButton>();
        UIButton.onClick.AddListener(OnClick);
		if(PriceText != null)
			PriceText.text = UtilityFunctions.ConvertToMoney(Price);
    }

    #endregion

    #region Click functions

    protected void OnClick() {
        // PurchaseItem decides success; only when it returns true are the charges added and
        // AccountChanged raised, so a refused purchase changes nothing here.
        if(WelbeVel.Singleton<Account>.Instance.PurchaseItem(Price, currencyType, transform.position)) {
            WelbeVel.Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType] += PowerUpAmount;
            WelbeVel.Singleton<Account>.Instance.AccountChanged();
        }
    }

    #endregion
}
