/*
 * One line in an achievement's condition list: a title whose colour, and a pair of complete and
 * incomplete objects, show whether the condition is met.
 */
using UnityEngine;
using UnityEngine.UI;

namespace WelbeVel.Achievements
{
	public class AchievementConditionItemUI : MonoBehaviour
	{
		public Text TitleText;
		public Color CompleteColor;
		public Color InCompleteColor;

		public GameObject Complete;
		public GameObject InComplete;
		


		public virtual void SetTitle(string value)
		{
			if (TitleText != null)
			{
				TitleText.text = value;
			}
		}

		/// <summary>
		/// True selects CompleteColor and shows Complete; false does the reverse.
		/// </summary>
		public virtual void SetState(bool value)
		{
			if (TitleText != null)
			{
				TitleText.color = value ? CompleteColor : InCompleteColor;
			}

			if (Complete != null)
			{
				Complete.SetActive(value);
			}

			if (InComplete != null)
			{
				InComplete.SetActive(!value);
			}
		}
	}
}
