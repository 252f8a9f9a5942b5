/*
 * ScriptableObject asset describing one quest-log category: its type, localisation term, text
 * colour and icon. Subclasses override SupportType to claim quests; this base claims none.
 */
using UnityEngine;
using I2.Loc;
using WelbeVel.Quests;

[System.Serializable]
[CreateAssetMenu(fileName = "QuestCategoryData", menuName = "Warships/Quests/QuestCategoryData", order = 1)]
public class QuestCategoryData : ScriptableObject
{
	public QuestCategoryType CategoryType;
	[TermsPopup]
	public string QuestCategoryLocalised;
	public Color CategoryTextColor;
	public Sprite CategorySprite;

	public virtual bool SupportType(QuestData quest)
	{
		return false;
	}
}
