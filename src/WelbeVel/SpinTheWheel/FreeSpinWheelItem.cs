/*
 * Wheel slot that rewards extra spins, added through AddFreeSpin on the wheel set in
 * SpinTheWheelObject.
 */
using UnityEngine;
using I2.Loc;
using WelbeVel;
using WelbeVel.IAP.UI;
using WelbeVel.Analytics;
using WelbeVel.IAP;
using WelbeVel.IAP.Products;

namespace WelbeVel.SpinTheWheel
{
    public class FreeSpinWheelItem : WheelItemBase
    {
        [Header("Free Spin")]
        public DailySpin SpinTheWheelObject;
        /// <summary>
        /// Spin count chosen in the last GetReward. It is 0 until then, and PopupMessage reports
        /// it.
        /// </summary>
        int randomItem;
        public bool UseRandomAmount = true;
        public int Amount = 3;

        public override string PopupMessage
        {
            get
            {
                // More than one spin uses the reward text key; otherwise the free-spins key is
                // used.
                if (randomItem > 1)

                { return randomItem + " " + ScriptLocalization.Get("Daily Spins/Free Spin Reward"); }

                return randomItem + " " + ScriptLocalization.Get("Daily Spins/Free spins");
            }
        }

        public override string ItemName { get { return ScriptLocalization.Get("Daily Spins/Free Spin Reward"); } }

        public override void GetReward()
        {
            // Random.Range on floats includes both ends, so with Amount 3 the rounded result is 1,
            // 2 or 3. With UseRandomAmount off, the result is always Amount.
            randomItem = UseRandomAmount ? Mathf.RoundToInt(Random.Range(1f, Amount)) : Amount;
            if (SpinTheWheelObject != null)
            {
                SpinTheWheelObject.AddFreeSpin(randomItem);
            }
            else
            {
                Debug.LogError("Spin The Wheel Object is NULL");
            }
        }
    }
}
