using UnityEngine;

public enum QuestCategoryType {
	/// <summary>
	/// MainQuests is 0, so an unset category reads as a main quest.
	/// </summary>
	MainQuests,     /* story related quests */
    GovernorQuests, /* cannot be sold-off, relates to 1 particular settlement */
    ContractQuests, /* player encounters this type of quests in the settlements, numerous ones */
    TreasureQuests,
    SideQuests      /*formerly known as random quests */
}
