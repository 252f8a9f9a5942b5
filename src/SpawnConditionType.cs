/// <summary>
/// Spawn condition targets, which are either enemy ships or allied ships.
/// </summary>
public enum SpawnConditionType {
	EnemyShips,
	AllyShips
}
