/// <summary>
/// Holds achievement identifiers as string constants under readable names, covering chest counts,
/// quest counts and seaman ranks. Callers pass these strings wherever an achievement ID is
/// expected, so a code typo becomes a missing-member error rather than a wrong string. Because the
/// members are const, a changed value reaches other assemblies only when those assemblies are
/// rebuilt.
/// </summary>
public static class GPGSIds {
	public const string achievement_50_davy_jones_treasure_chests = "ACHIEVEMENT_ID_50_CHESTS";
	public const string achievement_great_seaman = "ACHIEVEMENT_ID_GREAT_SEAMAN";
	public const string achievement_addlepate = "ACHIEVEMENT_ID_ADDLEPATE";
	public const string achievement_100_quests = "ACHIEVEMENT_ID_100_QUESTS";
	public const string achievement_250_quests = "ACHIEVEMENT_ID_250_QUESTS";
	public const string achievement_able_seaman = "ACHIEVEMENT_ID_ABLE_SEAMAN";
	public const string achievement_10_davy_jones_treasure_chests = "ACHIEVEMENT_ID_10_CHESTS";
	public const string achievement_100_davy_jones_treasure_chests = "ACHIEVEMENT_ID_100_CHESTS";
	public const string achievement_500_quests = "ACHIEVEMENT_ID_500_QUESTS";
	public const string achievement_seadog = "ACHIEVEMENT_ID_SEADOG";
	public const string achievement_10_quests = "ACHIEVEMENT_ID_10_QUESTS";
}
