/*
 * Header for one collapsible quest category: it applies a QuestCategoryData's term, colour and
 * icon, shows a count badge and rotates an arrow. Clicks are not handled here; ToggleClicked
 * passes this header to OnToggleClicked so the owning log decides what opens. SetTotalQuestCount
 * hides the badge at zero. The arrow sits at 0 degrees when open and -90 when closed. A missing
 * badge or arrow reference is skipped.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Quests;

public class QuestLogQuestCategory : MonoBehaviour
{
	[SerializeField] private Text NameText;
	[SerializeField] private Localize LocalisedName;
	[SerializeField] private Image Icon;
	[SerializeField] private Text TotalQuestCount;
	[SerializeField] private GameObject TotalQuestCountObj;
	[SerializeField] private Image ArrowImage;

	public VerticalLayoutGroup QuestLayoutGroup;
	public RectTransform PageDividerTransform;
	public RectTransform HeaderTransform;
	public RectTransform QuestsParentTransform;

	public Action<QuestLogQuestCategory> OnToggleClicked;

	public void SetTotalQuestCount(int value)
	{
		if(TotalQuestCountObj != null)
			TotalQuestCountObj.SetActive(value > 0);
		if(TotalQuestCount != null)
			TotalQuestCount.text = value.ToString();
	}

	public void SetCategoryData(QuestCategoryData data)
	{
		LocalisedName.SetTerm(data.QuestCategoryLocalised);
		NameText.color = data.CategoryTextColor;

		Icon.sprite = data.CategorySprite;
	}

	public void SetArrow(bool open)
	{
		if (ArrowImage == null)
			return;

		if (open)
			ArrowImage.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
		else
			ArrowImage.transform.localEulerAngles = new Vector3(0.0f, 0.0f, -90.0f);
	}


	public void ToggleClicked()
	{
		if (OnToggleClicked != null)
		{
			OnToggleClicked(this);
		}
	}
}
