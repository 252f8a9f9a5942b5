/*
 * Extends a governor quest row with achievement details: a progress bar and count, an end date,
 * star images and a list of sub-condition lines. Condition lines are created from ConditionsPrefab
 * on demand and reused by index. Disabling the row destroys them all, hides the footer and empties
 * the progress bar, so each enable starts from a clean row.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Quests;

namespace WelbeVel.Achievements
{
	public class AchievementItemUI : GovernorQuestItem
	{
		[Header("ProgressSilder")]
		public Image ProgressSilderImage;
		public Text ProgressAmountText;
		public Text EndDateText;
		public GameObject ProgressBarGroup;


		[Header("Conditions")]
		public AchievementConditionItemUI ConditionsPrefab;
		public Transform ConditionSpawnParent;
		public GameObject Footer;


		[Header("Stars")]
		public Image[] StartsImage;
		public Color StartActive = Color.white;
		public Color StartsInActive = Color.black;

		protected List<AchievementConditionItemUI> conditionItems = new List<AchievementConditionItemUI>();

		protected Tween _fillTween;

		protected override void OnDisable()
		{
			base.OnDisable();

			foreach (var conditionItem in conditionItems)
			{
				Destroy(conditionItem.gameObject);
			}

			conditionItems.Clear();
			SetFooterActive(false);

			if(ProgressSilderImage != null)
			{
				ProgressSilderImage.fillAmount = 0;
			}
		}

		/// <summary>
		/// Returns the pooled line at index, reactivating it, or instantiates a new one. Callers
		/// ask for indices in order from zero, since a new line is appended rather than placed at
		/// index.
		/// </summary>
		protected AchievementConditionItemUI GetCondition(int index)
		{
			if (index < conditionItems.Count)
			{
				conditionItems[index].gameObject.SetActive(true);
				return conditionItems[index];
			}

			var go = Instantiate(ConditionsPrefab.gameObject, ConditionSpawnParent);
			var item = go.GetComponent<AchievementConditionItemUI>();

			conditionItems.Add(item);

			return item;
		}

		public virtual void SetStars(bool enable ,int level = 3)
		{
			for (int i = 0; i < StartsImage.Length; i++)
			{
				if (StartsImage[i] != null)
				{
					// Images with an index below level use StartActive; for example, level 2 of
					// three colours the first two. enable shows or hides all of them.
					StartsImage[i].color = i < level ? StartActive : StartsInActive;
					StartsImage[i].gameObject.SetActive(enable);
				}
			}
		}

		public virtual void SetEndDate(DateTime endDate)
		{
			if (EndDateText != null)
			{
				EndDateText.gameObject.SetActive(false);
				// The '/' in the pattern becomes the region culture's date separator.
				var realtimeFormat = endDate.ToString("dd/MM/yyyy",new CultureInfo(LocalizationManager.CurrentRegionCode));
				EndDateText.text = ScriptLocalization.Get("Achievements/End date") + $" <Color=Green>{realtimeFormat}</Color>";
			}
		}

		public virtual void SetProgress(int currentAmount , int maxAmount)
		{
			// Killing the previous fill tween stops two tweens driving the same image when
			// progress is set repeatedly.
			_fillTween?.Kill();

			if (ProgressSilderImage != null)
			{
				_fillTween = ProgressSilderImage.DOFillAmount((float) currentAmount / (float) maxAmount, 1f).SetUpdate(true);
			}

			if (ProgressAmountText != null)
			{
				ProgressAmountText.text = currentAmount + "/" + maxAmount;
			}
		}

		public virtual void SetProgressActive(bool value)
		{
			if (ProgressBarGroup != null)
			{
				ProgressBarGroup.SetActive(value);
			}
		}

		public void AddConditions(ConditionInfo[] conditionsInfo)
		{
			if (conditionsInfo == null)
			{
				return;
			}

			// Lines beyond conditionsInfo.Length left from an earlier call stay as they were.
			for (int i = 0; i < conditionsInfo.Length; i++)
			{
				var conditionItem = GetCondition(i);
				var conditionInfo = conditionsInfo[i];

				conditionItem.SetTitle(conditionInfo.Title);
				conditionItem.SetState(conditionInfo.IsComplete);
			}

			SetFooterActive(true);
		}

		protected void SetFooterActive(bool value)
		{
			if(Footer != null && Footer.activeSelf != value)
			{
				Footer.SetActive(value);
			}
		}

		public override void SetState(GovernorQuestState state, bool setCurrentState = true)
		{
			base.SetState(state , setCurrentState);
		}
	}
}
