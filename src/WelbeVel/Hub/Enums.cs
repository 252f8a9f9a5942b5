/*
 * Hub enumerations: payment methods, building kinds, time units, activity states for actions and
 * market stacking rules.
 */
namespace WelbeVel.Hub
{
    public enum PayWith
    {
        Money,
        Ad,
        Gems,
        FirstBorn
    }


    public enum BuildingType
    {
        Hub,
        Settlement
    }

    public enum TimeType {
        Seconds,
        Minutes,
        Hours,
        Days
    }

    public enum ActiveType
    {
        None,
        Buy,
        Select,
        LevelRequired
    }

    public enum MarketType
    {
        DefaultMarket,
        LimitedStackSize
    }
}
