/*
 * Special-offer button whose product follows the ship selected in the garage menu. While enabled,
 * it listens for item changes. It shows a "+N% REWARDS" label for ships with a reward multiplier
 * above 1 and formats the countdown text with a localized prefix.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Garage;
using WelbeVel.IAP.Products;
using WelbeVel.IAP.SpecialOffers.UI;

public class IAPSpecialButton : IAPButtonSpecialOffer
{
    public GarageMenu      GarageMenu;
    public GameObject      RewardModifierObject;
    public Text            RewardModifier;

    /// <summary>
    /// Subscribes only while enabled and refreshes immediately, since the selection may have
    /// changed while disabled.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        if (GarageMenu != null)
        {
            GarageMenu.OnItemChanged += OnItemChanged;
            OnItemChanged();
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (GarageMenu != null)
        {
            GarageMenu.OnItemChanged -= OnItemChanged;
        }
    }

    protected void OnItemChanged()
    {
        if (GarageMenu.CurrentItem != null)
        {
            SetProduct(GarageMenu.CurrentItem.PlayerShipData.IAPId);

            if (GarageMenu.CurrentItem.PlayerShipData.RewardMultiplier > 1)
            {
                RewardModifierObject.SetActive(true);
                // The multiplier's excess over 1 is shown as a percentage: a multiplier of 2 gives
                // "+100% REWARDS".
                var value = (GarageMenu.CurrentItem.PlayerShipData.RewardMultiplier - 1) * 100;
                RewardModifier.text = "+" + value + "% REWARDS";
            }
            else
            {
                RewardModifierObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Prefixes the time with the localized timer caption in a smaller size and shows the time in
    /// red.
    /// </summary>
    protected override void SetTimeText(string time)
    {
        if (TimerText != null)
        {
            TimerText.text = "<size=14>" + ScriptLocalization.Get("IAP Screen/Special Offer Timer Text") + "</size><color=red> " + time + "</color>";
        }
    }
}
