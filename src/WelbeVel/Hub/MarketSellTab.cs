/*
 * A market tab subtype that adds no members. Its SaveId still differs because the runtime class
 * name is part of it.
 */
using UnityEngine;
using WelbeVel.Hub;

namespace WelbeVel.Hub
{
    public class MarketSellTab : MarketBuyTab
    {
    }
}
