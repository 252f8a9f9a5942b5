/*
 * Wheel slot with a fixed soft-currency Amount and labels built from it.
 */
using UnityEngine;
using I2.Loc;
using WelbeVel;

namespace WelbeVel.SpinTheWheel
{
    public class SoftCurrencyWheelItem : WheelItemBase
    {
        [Header("Money")]
        public int Amount = 50;

        /// <summary>
        /// PopupMessage and ItemName build the same text: Amount followed by the localized
        /// LocalisedID text, or by singleItemName when no ID is set.
        /// </summary>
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

        public override string ItemName { get
            {
                if (!string.IsNullOrEmpty(LocalisedID))
                {
                    return Amount  + " " + ScriptLocalization.Get(LocalisedID);
                }

                return Amount +" " + singleItemName;
            }
        }

        public override void GetReward()
        {
        }
    }
}
