/*
 * Builds the daily achievements page on AchievementUI, driven by the manager's daily condition
 * list rather than menu tabs. Each condition becomes a row in the big or the regular list
 * depending on CanShowOnlyBigUI, and rows share one index pool aligned with the condition array. A
 * countdown to the first condition's DailyEndTime is redrawn every frame, and the page rebuilds
 * when a new daily set is announced.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Analytics;
using WelbeVel.Quests;
using WelbeVel.TimeTools;

namespace WelbeVel.Achievements
{
	public class DailyAchievementsUI : AchievementUI
	{
		public AchievementItemUI AchievemenBigPrefab;
		public Transform AchievemenBigContent;

		[Space]
		public Text TimeText;

		protected List<AchievementItemUI> _achievementBigItems = new List<AchievementItemUI>();
		protected AchievementCondition[] _achievementConditions;

		protected override void OnEnable()
		{
			base.OnEnable();
			AchievementManager.OnNewDailyAchievementUpdate += MenuUpdate;
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			AchievementManager.OnNewDailyAchievementUpdate -= MenuUpdate;
		}

		protected override void MenuUpdate()
		{
			UpdatAchievementUIList();

			UpdateTimeText();
		}

		protected virtual void Update()
		{
			UpdateTimeText();
		}

		protected virtual void UpdateTimeText()
		{
			if (TimeText != null && _achievementConditions != null && _achievementConditions.Length > 0)
			{
				// Remaining ticks, clamped at zero, become a DateTime whose time-of-day fields are
				// printed; for example, 90 minutes left prints 01:30:00.
				var endTime = new System.DateTime(System.Math.Max(_achievementConditions[0].DailyEndTime - ProtectedTime.GetUTCTime().Ticks, 0));
				TimeText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", endTime.Hour,
					endTime.Minute, endTime.Second);
			}
		}

		protected override void UpdatAchievementUIList()
		{
			_achievementConditions = AchievementManager.GetDailyAchievementsCondition();

			for (int i = 0; i < _achievementConditions.Length; i++)
			{
				var achievement = _achievementConditions[i].AchievementData;
				var condition = _achievementConditions[i];

				if (achievement == null || condition == null)
				{
					if (achievement == null)
					{
						Debug.LogError("Achievement " + i + " is NULL");
					}
					else if (condition == null)
					{
						Debug.LogError("Achievement Condition " + achievement.name + " is NULL");
					}

					// Stops at the first missing condition, leaving later ones without rows.
					break;
				}


				condition.RefreshCondition();
				AchievementItemUI item = null;

				// Both lists draw from the same pool, so a row whose condition switches between
				// big and regular is destroyed and rebuilt under the other parent.
				if (condition.CanShowOnlyBigUI)
				{
					item = GetAchievemenItem(i, AchievemenBigPrefab, AchievemenBigContent);
				}
				else
				{
					item = GetAchievemenItem(i, AchievementPrefab, Content);
				}

				if (condition.IsComplete())
				{
					item.SetStateText(ScriptLocalization.Get("General/Complete"), false);
					item.SetState(GovernorQuestItem.GovernorQuestState.Finished);
					item.SetLocked(true);
					// Finished rows always hide the progress bar; other states follow
					// CanShowUIProgressBar.
					item.SetProgressActive(false);
				}
				else if (condition.CanClaim())
				{
					item.SetStateText(ScriptLocalization.Get("General/Claim"), false);
					item.SetState(GovernorQuestItem.GovernorQuestState.Claim);
					item.SetLocked(false);
					item.SetProgressActive(condition.CanShowUIProgressBar);
				}
				else
				{
					item.SetStateText(ScriptLocalization.Get("General/Inprogress"), false);
					item.SetState(GovernorQuestItem.GovernorQuestState.Active);
					item.SetLocked(false);
					item.SetProgressActive(condition.CanShowUIProgressBar);
				}

				item.SetIndex(i);
				item.SetTitleText(condition.Title);
				item.SetObjectiveText(condition.Description);

				item.SetProgress(condition.CurrentAmount, condition.MaxAmount);
				item.SetRewards(condition.GetRewards());
				item.SetStars(condition.CanShowUIStars, condition.CurrentStar);
				item.AddConditions(condition.GetConditions());
				item.UpdateText();
			}
		}

		/// <summary>
		/// Row index equals condition index, because rows are requested with the condition's
		/// position i.
		/// </summary>
		protected override void OnAchievementClick(int index)
		{
			var achievementItem = _achievementItems[index];
			var condition = _achievementConditions[index];

			if (condition.CanClaim())
			{
				// After the claim, the row's effect plays and the whole daily list is rebuilt.
				condition.Claim(achievementItem.AchievemenItem.TreasureFxLocation, () => { achievementItem.AchievemenItem.PlayClaimFx(false);
					UpdatAchievementUIList(); });
			}
		}
	}
}
