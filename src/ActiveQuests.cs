/*
 * Fills the page's quest slots with the quests of the settlement's location on each menu update,
 * marks every slot claimable and passes the HQ flag only at the hub.
 */
using UnityEngine;
using WelbeVel.Quests;

public class ActiveQuests : QuestPage
{
	private void SetQuests()
	{
		var quests = QuestManager.GetQuestsByLocationID(_settlementAddon.Location);
		if (_settlementAddon.Location == LocationID.Hub) {
			SetMissionMapQuests(quests, true, true);
		} else {
			SetMissionMapQuests(quests, true, false);
		}
    }

	private void SetMissionMapQuests(Quest[] quests, bool claimable, bool isHQ)
	{
		int count = QuestSlots.Length;
		int M_QuestCount = quests.Length;

		// With 5 slots and 3 quests, slots 0–2 get a quest and slots 3–4 are hidden; quests past
		// the last slot are not shown.
		for (int i = 0; i < count; i++) 
		{
			if (i < M_QuestCount) 
			{
				QuestSlots [i].SetQuest(quests[i], claimable, isHQ, true, false, _settlementAddon.Location);
				QuestSlots [i].gameObject.SetActive (true);
			}
			else
				QuestSlots [i].gameObject.SetActive (false);
		}
	}

	private void AcceptQuest(QuestObjectiveUI quest)
	{

	}

	protected override void MenuUpdate()
	{
        base.MenuUpdate();

		if (_settlementAddon != null)
		{
			SetQuests();
		}
	}
}
