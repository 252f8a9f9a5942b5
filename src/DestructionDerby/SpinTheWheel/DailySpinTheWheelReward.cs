/*
 * MonoBehaviour whose Update has an empty body, so it does nothing per frame.
 */
using UnityEngine;

namespace DestructionDerby.SpinTheWheel
{
    public class DailySpinTheWheelReward : MonoBehaviour
    {
        public void Update()
        {

        }
    }
}
