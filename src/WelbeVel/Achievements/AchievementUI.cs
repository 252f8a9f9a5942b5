/*
 * Builds a hub page that lists achievements from the menu's achievement tabs as rows made from
 * AchievementPrefab under Content. MenuUpdate, which also runs on each achievement update event,
 * walks every tab, refreshes each condition and sets each row's state text, lock, progress,
 * rewards, stars and condition lines. Rows are pooled by index, and each row's button calls
 * OnAchievementClick with that index. Claiming goes through the condition's Claim with a callback
 * that plays the row's claim effect and rebuilds the list.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using WelbeVel.Analytics;
using WelbeVel.Achievements;
using WelbeVel.Hub;
using WelbeVel.Quests;

namespace WelbeVel.Achievements
{
	public class AchievementUI : PageBase
	{
		[Header("Achievement Quest")]
		public AchievementItemUI AchievementPrefab;
		public Transform Content;


		/// <summary>
		/// Remembers which prefab and parent a pooled row was built from, so GetAchievemenItem can
		/// tell whether it may be reused.
		/// </summary>
		protected class AchievementItemInfo
		{
			public AchievementItemUI prefab;
			public AchievementItemUI AchievemenItem;
			public Transform parent;
		}


		protected List<AchievementItemInfo> _achievementItems = new List<AchievementItemInfo>();
		// The achievement each row shows, by row index across all tabs.
		private readonly List<ResourceAchievementData> _rowAchievements = new List<ResourceAchievementData>();

		/// <summary>
		/// A pooled row is reused only if it came from the same prefab and parent; otherwise it is
		/// destroyed and rebuilt in place. Indices past the end of the pool are appended, so
		/// callers request them in order.
		/// </summary>
		protected AchievementItemUI GetAchievemenItem(int index, AchievementItemUI prefab, Transform parent)
		{
			if (index < _achievementItems.Count)
			{

				if (_achievementItems[index].prefab == prefab && _achievementItems[index].parent == parent)
				{
					_achievementItems[index].AchievemenItem.gameObject.SetActive(true);
					return _achievementItems[index].AchievemenItem;
				}

				Destroy(_achievementItems[index].AchievemenItem.gameObject);
				var info = CreateAchievementItem(index , prefab , parent);
				_achievementItems[index] = info;
				return info.AchievemenItem;
			}


			var info2 = CreateAchievementItem(index , prefab , parent);
			_achievementItems.Add(info2);
			return info2.AchievemenItem;
		}

		protected AchievementItemInfo CreateAchievementItem(int index, AchievementItemUI prefab, Transform parent)
		{
			var go = Instantiate(prefab.gameObject, parent);
			go.gameObject.SetActive(true);
			go.transform.localScale = Vector3.one;
			go.transform.rotation = Quaternion.identity;

			var item = go.GetComponent<AchievementItemUI>();

			// The listener is bound to the index at creation time, so a reused row keeps calling
			// back with that same index.
			int tempIndex = index;
			item.QuestButton.onClick.AddListener((() => OnAchievementClick(tempIndex)));

			return new AchievementItemInfo(){parent = parent , prefab = prefab , AchievemenItem = item};
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			AchievementManager.OnAchievementUpdate += MenuUpdate;
		}

		

		protected override void OnDisable()
		{
			base.OnDisable();
			AchievementManager.OnAchievementUpdate -= MenuUpdate;
		}


		protected virtual void MenuUpdate(AchievementCondition achievementCondition)
		{
			MenuUpdate();
		}

		protected AchievementTab[] _achievementTab;
		/// <summary>
		/// Set while a claim is in progress so further clicks are ignored until Claim's callback
		/// clears it.
		/// </summary>
		protected bool _lockClaimButton;


		protected override void MenuUpdate()
		{

			_achievementTab = MenuData.GetMenuTabs<AchievementTab>();


			if (_achievementTab == null)
			{
				Debug.LogError("AchievementTab is missing in the Menu Data");
				return;
			}

			UpdatAchievementUIList();
		}

		protected virtual void UpdatAchievementUIList()
		{

			// index counts rows across all tabs, so a tab's first row follows the previous tab's
			// last. Example: tabs with 3 and 2 entries give rows 0 to 4.
			int index = 0;
			_rowAchievements.Clear();

			for (int i = 0; i < _achievementTab.Length; i++)
			{
				var tab = _achievementTab[i];

				if (tab == null)
				{
					continue;
				}

				for (int j = 0; j < tab.Achievements.Length; j++)
				{
					var player = tab.Achievements[j];
					var condition = AchievementManager.GetAchievementCondition(player.Value.AchievementId);

					if (player == null || condition == null)
					{
						if (player == null)
						{
							Debug.LogError("Achievement " + j + " is NULL");
						}
						else if (condition == null)
						{
							Debug.LogError("Achievement Condition " + tab.Achievements[j].Value.name + " is NULL");
						}

						// A missing entry or condition ends this tab's loop; later entries of the
						// tab get no rows, and the next tab continues from the same index.
						break;
					}

					var item = GetAchievemenItem(index, AchievementPrefab, Content);
					_rowAchievements.Add(player);
					condition.RefreshCondition();


					// Completion is checked before claimability, so a finished achievement stays
					// locked even if CanClaim would also hold.
					if (condition.IsComplete())
					{
						item.SetStateText(ScriptLocalization.Get("General/Complete"), false);
						item.SetState(GovernorQuestItem.GovernorQuestState.Finished);
						item.SetLocked(true);
					}
					else if (condition.CanClaim())
					{
						item.SetStateText(ScriptLocalization.Get("General/Claim"), false);
						item.SetState(GovernorQuestItem.GovernorQuestState.Claim);
						item.SetLocked(false);
					}
					else
					{
						item.SetStateText(ScriptLocalization.Get("General/Inprogress"), false);
						item.SetState(GovernorQuestItem.GovernorQuestState.Active);
						item.SetLocked(false);
					}

					item.SetTitleText(condition.Title);
					item.SetObjectiveText(condition.Description);

					item.SetProgress(condition.CurrentAmount, condition.MaxAmount);
					item.SetProgressActive(condition.CanShowUIProgressBar);
					item.SetRewards(condition.GetRewards());
					item.SetStars(condition.CanShowUIStars, condition.CurrentStar);
					item.AddConditions(condition.GetConditions());
					item.UpdateText();

					index++;
				}
			}
		}

		protected virtual void OnAchievementClick(int index)
		{
			if (_lockClaimButton)
			{
				return;
			}

			_lockClaimButton = true;

			var achievementItem = _achievementItems[index];
			// The click index runs across all tabs, matching the order rows were filled.
			if (index >= _rowAchievements.Count)
			{
				_lockClaimButton = false;
				return;
			}
			var achievement = _rowAchievements[index];
			var condition = AchievementManager.GetAchievementCondition(achievement.Value.AchievementId);

			if (condition.CanClaim())
			{
				// The claim effect starts from the clicked row's TreasureFxLocation; the callback
				// runs when Claim finishes, releasing the lock and rebuilding every row.
				condition.Claim(achievementItem.AchievemenItem.TreasureFxLocation,() =>
				{
					_lockClaimButton = false;
					achievementItem.AchievemenItem.PlayClaimFx(false);
					UpdatAchievementUIList();
				});
			}
			else
			{
				_lockClaimButton = false;
			}
		}

	}
}
