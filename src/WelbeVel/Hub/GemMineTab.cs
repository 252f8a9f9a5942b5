/*
 * Gem mine tab settings: a gem amount (default 5) and a maximum hour count (default 24).
 */
using UnityEngine;

namespace WelbeVel.Hub
{
    public class GemMineTab : MenuTab
    {
        public int GemAmount = 5;
        public long MaxHours = 24L;
    }
}
