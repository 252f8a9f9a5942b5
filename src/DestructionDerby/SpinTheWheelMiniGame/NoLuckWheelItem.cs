/*
 * Wheel slot whose GetReward override grants nothing when the wheel lands on it.
 */
using UnityEngine;
using I2.Loc;
using WelbeVel;
using WelbeVel.SpinTheWheel;

namespace DestructionDerby.SpinTheWheelMiniGame
{
    public class NoLuckWheelItem : WheelItemBase
    {
        public override void GetReward()
        {
        }
    }
}
