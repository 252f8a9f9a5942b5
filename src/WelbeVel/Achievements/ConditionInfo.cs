/*
 * A sub-condition's display title and whether it is met, passed to
 * AchievementItemUI.AddConditions.
 */
using System;

namespace WelbeVel.Achievements
{
	[Serializable]
	public class ConditionInfo
	{
		public string Title;
		public bool IsComplete;
	}
}
