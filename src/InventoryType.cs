/// <summary>
/// Inventory owners: the hub, the player's ship or an enemy ship.
/// </summary>
public enum InventoryType
{
	HubInventory,
	ShipInventory,
	EnemyShip
}
