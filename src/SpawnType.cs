/// <summary>
/// Spawnable unit names: fifteen named ships, then a ground turret and ground facilities.
/// </summary>
public enum SpawnType
{
	USS_Erie,
	USS_Cleveland,
	USS_Des_Moines,
	USS_Nicholas,
	USS_Gearing,
	USS_Montana,
	USS_New_Mexico,
	USS_Lexington,
	Hashidate,
	Aoba,
	Kitakami,
	Minekaze,
	Shimakaze,
	Nagato,
	Yamato,
	Hiryu,
	GroundTurret,
	GroundFacilities,
}
