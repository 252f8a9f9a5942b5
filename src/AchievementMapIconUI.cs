/*
 * Shows a badge on a settlement map icon while any achievement in the icon's shop tabs can be
 * claimed. It rechecks the badge on each map icon update and whenever the achievement manager
 * reports a completion or a claim.
 */
using UnityEngine;
using WelbeVel.Achievements;
using WelbeVel.Hub;

public class AchievementMapIconUI : SettlementMapIconUI
{
	[Header("Achievement Map Icon")] public RectTransform AchievementRect;

	protected override void OnEnable()
	{
		base.OnEnable();
		AchievementManager.OnAchievementComplete += SetAchievementNotification;
		AchievementManager.OnAchievementClaim += SetAchievementNotification;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		AchievementManager.OnAchievementComplete -= SetAchievementNotification;
		AchievementManager.OnAchievementClaim -= SetAchievementNotification;
	}

	public override void UpdateMapIcon()
	{
		base.UpdateMapIcon();

		if (ShopData == null)
		{
			return;
		}

		SetAchievementNotification(null);
	}

	/// <summary>
	/// Ignores its argument and scans every achievement tab, returning at the first claimable
	/// condition; the badge is hidden only when none is found.
	/// </summary>
	protected void SetAchievementNotification(AchievementCondition achievementCondition)
	{
		if (ShopData == null)
		{
			return;
		}

		var achievements = ShopData.GetMenuTabs<AchievementTab>();

		foreach (var achievementTab in achievements)
		{
			foreach (var achievement in achievementTab.Achievements)
			{
				var condition = AchievementManager.GetAchievementCondition(achievement.Value.AchievementId);

				if (condition != null && condition.CanClaim())
				{
					AchievementRect.gameObject.SetActive(true);
					return;
				}
			}
		}

		AchievementRect.gameObject.SetActive(false);
	}
}
