using UnityEngine;
using WelbeVel.Database;

[System.Serializable]
public class QuestIconData
{
	public LocationID LocationID;
	public QuestCategoryType QuestCategory;
}
