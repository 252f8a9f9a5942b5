/// <summary>
/// Static events of the cargo screens: the ship hold and the warehouse side (hub or port warehouse,
/// or the beaten ship's hold when boarding) announce themselves, and the boarding screen's
/// buttons and crew sliders are passed on. Each raiser does nothing without listeners.
/// </summary>
public static class WarehouseEvents
{
    public static event EventManager.GenericDelegate<Inventory> OnRegisterShipInventory;
    public static event EventManager.GenericDelegate<Inventory> OnRegisterWarehouseInventory;
    public static event EventManager.Event OnTransferAllToWarehouse;

    public static event EventManager.Event OnBoardingTakeAll;
    public static event EventManager.Event OnBoardingLeave;
    public static event EventManager.Event OnBoardingSendToDock;
    /// <summary>
    /// Crew taken from the beaten ship, and that ship's starting crew.
    /// </summary>
    public static event EventManager.GenericDoubleDelegate<int, int> OnBoardingDefeatedCrewTransferAmount;
    public static event EventManager.GenericDelegate<int> OnBoardingPlayerCrewTransferAmount;

    public static void RegisterShipInventory(Inventory inventory)
    {
        if (OnRegisterShipInventory != null) OnRegisterShipInventory(inventory);
    }

    public static void RegisterWarehouseInventory(Inventory inventory)
    {
        if (OnRegisterWarehouseInventory != null) OnRegisterWarehouseInventory(inventory);
    }

    public static void TransferAllToWarehouse()
    {
        if (OnTransferAllToWarehouse != null) OnTransferAllToWarehouse();
    }

    public static void BoardingTakeAll()
    {
        if (OnBoardingTakeAll != null) OnBoardingTakeAll();
    }

    public static void BoardingLeave()
    {
        if (OnBoardingLeave != null) OnBoardingLeave();
    }

    public static void BoardingSendToDock()
    {
        if (OnBoardingSendToDock != null) OnBoardingSendToDock();
    }

    public static void BoardingDefeatedCrewTransferAmount(int crew, int maxCrew)
    {
        if (OnBoardingDefeatedCrewTransferAmount != null) OnBoardingDefeatedCrewTransferAmount(crew, maxCrew);
    }

    public static void BoardingPlayerCrewTransferAmount(int crew)
    {
        if (OnBoardingPlayerCrewTransferAmount != null) OnBoardingPlayerCrewTransferAmount(crew);
    }
}
