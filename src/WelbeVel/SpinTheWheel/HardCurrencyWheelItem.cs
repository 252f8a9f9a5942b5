/*
 * Wheel slot that pays hard currency, scaled from the level-based value DailySpin passes to
 * SetValue.
 */
using UnityEngine;
using I2.Loc;
using WelbeVel;

namespace WelbeVel.SpinTheWheel
{
    public class HardCurrencyWheelItem : WheelItemBase
    {
        [Header("Money")]
        public int Amount = 50;
        public float Modifier = 1;

        public override string PopupMessage
        {
            get
            {
                if (!string.IsNullOrEmpty(LocalisedID))
                {
                    return Amount + " " + ScriptLocalization.Get(LocalisedID);
                }

                return Amount + " " + singleItemName;
            }
        }

        public override string ItemName { get { return Amount + " x"; } }

        public override void GetReward()
        {
            // Currency is added at the winning image's position when one is set, otherwise at this
            // slot's own position.
            Transform i = WinningItem != null ? WinningItem.transform : transform;
            Singleton<Account>.Instance.HardCurrencyProperty.AddCurrency(Amount, i.position);
        }

        public override void SetValue(float value)
        {
            // For example, value 200 with Modifier 1.5 gives Amount 300.
            Amount = Mathf.RoundToInt(value * Modifier);
            this.OnLanguageChanged();
        }
    }
}
