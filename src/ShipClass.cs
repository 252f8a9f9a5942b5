/// <summary>
/// Ship classes from Gunboat to Leviathan, followed by four named special ships.
/// </summary>
public enum ShipClass
{
    Gunboat,
    Brig,
    Corvette,
    Frigate,
    Carrack,
    Galleon,
    ManOWar,
    Leviathan,

    Blackbeard,
    Roger,
    Neptune,
    Whitebeard
}
