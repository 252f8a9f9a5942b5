/*
 * Adds to the daily-list achievement row a Finished object that is shown whenever the row is in
 * the finished state.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Quests;

namespace WelbeVel.Achievements
{
	public class DailyAchievementItemUI : AchievementItemUI
	{
		[Header("Daily Achievement")]
		public GameObject Finished;


		public override void SetState(GovernorQuestItem.GovernorQuestState state, bool setCurrentState = true)
		{
			base.SetState(state , setCurrentState);

			if (Finished != null)
				Finished.SetActive(state == GovernorQuestState.Finished);
		}
	}
}
