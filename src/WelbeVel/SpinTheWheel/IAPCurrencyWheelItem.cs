/*
 * Wheel slot that pays IAP currency, set to a clamped hundredth of the level-based value.
 */
using UnityEngine;
using I2.Loc;
using WelbeVel;
using WelbeVel.IAP.UI;
using WelbeVel.Analytics;
using WelbeVel.IAP;

namespace WelbeVel.SpinTheWheel
{
    public class IAPCurrencyWheelItem : WheelItemBase
    {
        [Header("Money")]
        public int Amount = 50;
        public float Modifier = 1;
        /// <summary>
        /// -1 means unset: the first SetValue fixes the cap at 25 times Modifier, and that cap
        /// stays for later calls.
        /// </summary>
        public float MaxAmount = -1;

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
            Transform i = WinningItem != null ? WinningItem.transform : transform;
            Singleton<Account>.Instance.IapCurrencyProperty.AddCurrency(Amount, i.position);
        }

        public override void SetValue(float value)
        {
            if (MaxAmount == -1)
            {
                MaxAmount = 25 * Modifier;
            }

            // With Modifier 1, value 1000 gives 10, value 5000 gives 50 clamped to 25, and value
            // 50 gives 0.5 raised to 1.
            Amount = Mathf.RoundToInt(Mathf.Clamp(value * Modifier / 100, 1, MaxAmount));
        }
    }
}
