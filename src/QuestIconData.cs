using UnityEngine;

/// <summary>
/// Serializable pair linking a LocationID to a QuestCategoryType value.
/// </summary>
[System.Serializable]
public class QuestIconData
{
	public LocationID LocationID;
	public QuestCategoryType QuestCategory;
}
