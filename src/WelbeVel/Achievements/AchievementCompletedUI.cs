/*
 * Pops up a banner when the achievement manager reports a completed achievement. The banner shows
 * title, progress and stars, slides from StartPostition to EndPostition, then fades out after
 * delayFade seconds and hides itself, while a completion sound plays at once. A new completion
 * while a banner is showing kills the running tweens and restarts the animation from the start
 * position.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Audio;

namespace WelbeVel.Achievements
{
	public class AchievementCompletedUI : MonoBehaviour
	{

		[Header("Achievement Completed UI")]
		public RectTransform AchievementRect;

		[Space]
		public Text TitleText;
		public Text ProgressText;
		[Space]
		public CanvasGroup CanvasGroup;



		[Serializable]
		public class StarInfo
		{
			public Image Star;
			public Image StarBg;
		}
		public StarInfo[] Stars;
		public Image ProgressImage;
		public Image NoStarsImage;

		[Header("Tween")]
		public Vector3 StartPostition;
		public Vector3 EndPostition;
		public float PostitionDuration = 1f;
		public Ease EasePostition;
		public float delayFade = 3f;

		[Header("Audio")]
		public AudioClip CompletedAudio;

		/// <summary>
		/// Holds the running fade and slide tweens so a later popup can kill them before starting
		/// its own.
		/// </summary>
		protected Tween[] _tweens = new Tween[3]; 

		protected virtual void OnEnable()
		{
			AchievementRect.gameObject.SetActive(false);
			AchievementManager.OnAchievementComplete += OnAchievementComplete;
		}

		protected virtual void OnDisable()
		{
			AchievementManager.OnAchievementComplete -= OnAchievementComplete;
		}


		protected virtual void OnAchievementComplete( AchievementCondition achievementCondition )
		{

			if(TitleText != null)
			{
				TitleText.text = achievementCondition.AchievementData.Title;
			}

			if(ProgressText != null)
			{
				ProgressText.text = achievementCondition.CurrentAmount + "/" + achievementCondition.MaxAmount;
			}

			SetProgress(achievementCondition.CanShowUIStars,achievementCondition.CurrentStar , achievementCondition.TotalStars);

			AchievementRect.gameObject.SetActive(true);

			foreach (var tween in _tweens)
			{
				tween?.Kill();
			}

			if(CanvasGroup != null)
			{
				CanvasGroup.alpha = 1;
			}
			AchievementRect.anchoredPosition3D = StartPostition;

			// SetUpdate(true) makes these tweens run on unscaled time, so they still play when
			// Time.timeScale is zero.
			_tweens[0] = CanvasGroup.DOFade(0f,1f).SetEase(Ease.Linear).SetDelay(delayFade).SetUpdate(true).OnComplete(()=>
				  {
					  AchievementRect.gameObject.SetActive(false);
				  });
			_tweens[1] = AchievementRect.DOAnchorPos3D(EndPostition,PostitionDuration,false).SetEase(EasePostition).SetUpdate(true);
			AudioManager.Instance.PlayOneShot(CompletedAudio, 1f, SoundType.UI, 1f);
		}

		/// <summary>
		/// lvl is a zero-based star level; it is shifted by one so stars with an index below it are
		/// lit. Example: lvl 1 with three stars lights stars 0 and 1, shows star 2 as background
		/// only, and fills the bar to 2/3. When enable is false all stars and backgrounds are
		/// hidden and NoStarsImage is shown.
		/// </summary>
		public void SetProgress(bool enable, int lvl , int totalStars = 3)
		{
			lvl++;

			for (int i = 0; i < Stars.Length; i++)
			{
				var Star = Stars[i];

				if(enable)
				{
					if (Star.Star != null)
						Star.Star.gameObject.SetActive(i < lvl);

					if (Star.StarBg != null)
						Star.StarBg.gameObject.SetActive(i >= lvl);
				}
				else
				{
					if (Star.Star != null)
						Star.Star.gameObject.SetActive(false);

					if (Star.StarBg != null)
						Star.StarBg.gameObject.SetActive(false);
				}

			}

			if (NoStarsImage != null)
				NoStarsImage.gameObject.SetActive(!enable);

			if (ProgressImage != null)
			{
				ProgressImage.fillAmount = 0;
				ProgressImage.DOFillAmount( (float)lvl / (float)totalStars,1.0f).SetUpdate(true);
			}
		}


	}
}
