/*
 * Shows a notification icon on a hub menu button while any achievement in the menu's achievement
 * tabs can be claimed. It rechecks when menu data is assigned and on every achievement completion
 * or claim, and clicking the button hides the icon.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.UI;

namespace WelbeVel.Achievements
{
	public class AchievementNotificationUI : MonoBehaviour , Hub.IMenuData
	{
		public Image Icon;
		protected Hub.MenuBaseData _MenuBaseData;
		public UIButton Button;

		/// <summary>
		/// Assigning menu data refreshes the icon at once.
		/// </summary>
		public Hub.MenuBaseData MenuData
		{
			set
			{
				_MenuBaseData = value;
				OnUpdateAchievement(null);
			}
			get
			{
				return _MenuBaseData;
			}
		}

		protected virtual void OnEnable()
		{
			AchievementManager.OnAchievementComplete += OnUpdateAchievement;
			AchievementManager.OnAchievementClaim += OnUpdateAchievement;

			if (Button != null)
			{
				Button.onClick.AddListener(OnClick);
			}
		}

		protected virtual void OnDisable()
		{
			AchievementManager.OnAchievementComplete -= OnUpdateAchievement;
			AchievementManager.OnAchievementClaim -= OnUpdateAchievement;

			if (Button != null)
			{
				Button.onClick.RemoveListener(OnClick);
			}
		}

		protected virtual void OnUpdateAchievement(AchievementCondition achievementCondition)
		{
			if (Icon == null || MenuData == null)
			{
				return;

			}
			var achievements = MenuData.GetMenuTabs<AchievementTab>();

			// While the button is selected the scan is skipped and the icon hidden, so the open
			// menu shows no badge.
			if (!Button.Selected)
			{
				foreach (var achievementTab in achievements)
				{
					foreach (var achievement in achievementTab.Achievements)
					{
						var condition = AchievementManager.GetAchievementCondition(achievement.Value.AchievementId);

						if (condition != null && condition.CanClaim())
						{
							Icon.gameObject.SetActive(true);
							return;

						}
					}
				}
			}
			
			Icon.gameObject.SetActive(false);
		}

		/// <summary>
		/// Hides the icon only; the next completion or claim event can show it again.
		/// </summary>
		protected virtual void OnClick()
		{
			if (Icon == null)
			{
				return;
			}

			Icon.gameObject.SetActive(false);
		}
	}

}
