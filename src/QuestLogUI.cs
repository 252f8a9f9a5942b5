/*
 * Quest log that groups entries under collapsible category headers built from QuestCategoryData
 * assets. Awake creates one header per asset, a pool of four quest entries, and separate main and
 * story entries. UpdateQuests fills them from QuestManager and moves each into the first category
 * whose SupportType accepts its data. At most one category is open at a time, tracked by
 * currentCategory, and changes in shown children are followed by ForceFitQuestContent so the
 * layouts resize. Hub events refresh entries and header counts while the object is enabled.
 */
using UnityEngine;
using DG.Tweening;
using WelbeVel.Quests;
using I2.Loc;
using UnityEngine.UI;

public class QuestLogUI : MonoBehaviour
{
	#region SerializedFields

	[SerializeField] private QuestCategoryData[] QuestCategories;
	[SerializeField] private GameObject QuestCategoryPrefab;
	[SerializeField] private GameObject QuestUIPrefab;
	[SerializeField] private RectTransform QuestCategoryParent;
	[SerializeField] private RectTransform QuestContent;
	[SerializeField] private VerticalLayoutGroup CategoryLayoutGroup;
	[SerializeField] private ContentSizeFitter CategorySizeFitter;
	[SerializeField] private RectTransform MainQuestParentRect;
	[SerializeField] private DOTweenAnimation QuestLogTween;

	#endregion

	/// <summary>
	/// Pairs a category asset with its instantiated header; its index in categoryGroups equals the
	/// asset's index in QuestCategories, which SetQuestCategory relies on for the colour.
	/// </summary>
	private class QuestCategoryGroup
	{
		public QuestCategoryType CategoryType;
		public QuestCategoryData QuestCategoryData;
		public QuestLogQuestCategory CategoryUI;
	}

    public Text ReachLevelMainQuestText;
	public GameObject NoQuestsText;
	public GameObject ClosePanel;

	public QuestObjectiveUI[] questsUI;
	private QuestCategoryGroup[] categoryGroups;

	private QuestObjectiveUI mainQuestUI;
	private QuestObjectiveUI storyQuest;
	private bool toggle;

	/// <summary>
	/// Index of the open category, or -1 when all are collapsed.
	/// </summary>
	private int currentCategory = -1;
	private int lastQuestsCount;

	private void Awake()
	{
		QuestManager.Initialise();

		categoryGroups = new QuestCategoryGroup[QuestCategories.Length];
		for (int i = 0; i < QuestCategories.Length; i++)
		{
			categoryGroups[i] = new QuestCategoryGroup();
			categoryGroups[i].QuestCategoryData = QuestCategories[i];
			categoryGroups[i].CategoryUI = Instantiate(QuestCategoryPrefab, QuestCategoryParent, false).GetComponent<QuestLogQuestCategory>();
			categoryGroups[i].CategoryUI.SetCategoryData(QuestCategories[i]);
			categoryGroups[i].CategoryType = QuestCategories[i].CategoryType;

			categoryGroups[i].CategoryUI.OnToggleClicked += OnQuestCategoryToggle;
		}

		questsUI = new QuestObjectiveUI[4];
		for (int i = 0; i < questsUI.Length; i++)
		{
			questsUI[i] = Instantiate(QuestUIPrefab, QuestContent, false).GetComponent<QuestObjectiveUI>();
			questsUI[i].gameObject.SetActive(false);
			// Abandoned entries are pulled out of their category by OnQuestAbandoned.
			questsUI[i].OnAbandoned += OnQuestAbandoned;
		}
		mainQuestUI = Instantiate(QuestUIPrefab, MainQuestParentRect, false).GetComponent<QuestObjectiveUI>();
		mainQuestUI.gameObject.SetActive(false);
		mainQuestUI.transform.localPosition = Vector3.zero;

		// The story entry starts under the main-quest parent and may be moved into a category by
		// StoryQuestUpdated.
		storyQuest = Instantiate(QuestUIPrefab, MainQuestParentRect, false).GetComponent<QuestObjectiveUI>();
		storyQuest.gameObject.SetActive(false);
		storyQuest.transform.localPosition = Vector3.zero;


		EventManager.OnLanguageChanged += UpdateMainQuest;
		ForceFitQuestContent();

	}

	private void OnQuestCategoryToggle(QuestLogQuestCategory category)
	{
		// Headers are matched by reference, so the index found is the clicked header's slot.
		int categoryIndex = System.Array.FindIndex<QuestCategoryGroup>(categoryGroups, x => x.CategoryUI == category);
		if (categoryIndex == -1)
		{
			Debug.LogError("Quest Category not found");
			return;
		}

		ExpandCategory(categoryIndex);
	}

	private void OnDestroy()
	{
		EventManager.OnLanguageChanged -= UpdateMainQuest;

		for (int i = 0; i < questsUI.Length; i++)
		{
			questsUI[i].OnAbandoned -= OnQuestAbandoned;
		}

		for (int i = 0; i < QuestCategories.Length; i++)
		{
			categoryGroups[i].CategoryUI.OnToggleClicked -= OnQuestCategoryToggle;
		}
	}

	private void OnEnable()
	{
		HubEvents.OnInventoryUpated += OnInventoryUpdated;
		HubEvents.OnMainQuestUpdated += UpdateMainQuest;
		HubEvents.OnQuestListUpdated += ToggleNoQuestsText;
		HubEvents.OnStoryQuestUpdated += StoryQuestUpdated;
		MissionMap.MissionMapEvents.OnTutorialDisableAbandonQuest += OnTutorialDisableAbandonQuest;
		ClosePanel.SetActive(false);
	}

	private void OnDisable()
	{
		HubEvents.OnInventoryUpated -= OnInventoryUpdated;
		HubEvents.OnMainQuestUpdated -= UpdateMainQuest;
		HubEvents.OnQuestListUpdated -= ToggleNoQuestsText;
		HubEvents.OnStoryQuestUpdated -= StoryQuestUpdated;
		MissionMap.MissionMapEvents.OnTutorialDisableAbandonQuest -= OnTutorialDisableAbandonQuest;

	}

	void Start()
	{
		UpdateQuests();
	}

	private void StoryQuestUpdated()
	{
		if (QuestManager.StoryQuest != null)
			storyQuest.SetQuest(QuestManager.StoryQuest, false, false, false, false, LocationID.None);

		// Runs even when StoryQuest is null; SetQuestCategory then hides the entry if it holds no
		// quest or quest data.
		SetQuestCategory(storyQuest);
		GetQuestsCount();
	}

	/// <summary>
	/// Collapses every category, then opens the requested one unless it was already open, so
	/// clicking an open header closes it. Passing -1 matches no group and leaves currentCategory at
	/// -1. With category 2 open, clicking 2 closes all and sets -1; clicking 1 opens 1 and sets 1.
	/// </summary>
	private void ExpandCategory(int categoryIndex)
	{
		//Close all
		for (int i=0; i<categoryGroups.Length; i++)
		{
			int totalChildren = categoryGroups[i].CategoryUI.QuestsParentTransform.childCount;
			//Start at 1 and end at one from count to ignore the top and bottom children
			for (int j = 1; j < totalChildren - 1; j++)
			{
				// The arrow is updated inside this loop, so a category holding only its two fixed
				// children keeps its arrow unchanged.
				bool open = categoryIndex == i && currentCategory != categoryIndex;
				categoryGroups[i].CategoryUI.QuestsParentTransform.GetChild(j).gameObject.SetActive(open);
				categoryGroups[i].CategoryUI.SetArrow(open);
			}
		}

		ForceFitQuestContent();

		currentCategory = currentCategory == categoryIndex ? -1 : categoryIndex;
	}

    #region Update UI
	/// <summary>
	/// Fills pool slots in QuestManager order and places each one in its category. Unused slots go
	/// back to QuestContent and are hidden, so they no longer sit among a category's children. Then
	/// it refreshes the main and story entries, the counts, the empty-log text and the layout.
	/// </summary>
	private void UpdateQuests()
	{
		int totalQuestsCount = QuestManager.TotalQuestsCount;
		lastQuestsCount = totalQuestsCount;
		int questIndex = 0;
		
		foreach (Quest quest in QuestManager.Quests)
		{
			if (questIndex < questsUI.Length)
			{
				questsUI[questIndex].gameObject.SetActive(true);
				questsUI[questIndex].SetQuest(quest, false, false, false, false, LocationID.None);
				SetQuestCategory(questsUI[questIndex]);
				questIndex++;
			}
		}
		for (; questIndex < 4; questIndex++)
		{
			if (questIndex < questsUI.Length)
			{
				questsUI[questIndex].transform.SetParent(QuestContent);
				questsUI[questIndex].gameObject.SetActive(false);
			}
		}

		if (QuestManager.MainQuest != null)
		{
			mainQuestUI.SetQuest(QuestManager.MainQuest, false, false, false, false, LocationID.None);
		}
		SetQuestCategory(mainQuestUI);
		GetQuestsCount();

		
		ToggleNoQuestsText();

		StoryQuestUpdated();
		ForceFitQuestContent();

	}

	/// <summary>
	/// The MainQuests case counts QuestManager.StoryQuest and the SideQuests case counts
	/// QuestManager.MainQuest, each as one or zero. Every other type counts all quests in
	/// QuestManager.Quests that its asset accepts, including any beyond the four pooled slots.
	/// </summary>
	public void GetQuestsCount()
    {
        foreach (QuestCategoryGroup group in categoryGroups)
        {
            int totalQuests = 0;
            switch (group.CategoryType)
            {
				case QuestCategoryType.MainQuests:
					totalQuests = QuestManager.StoryQuest != null ? 1 : 0;
                    break;

                case QuestCategoryType.SideQuests:
                    totalQuests = QuestManager.MainQuest != null ? 1 : 0;
                    break;

                default:
                    foreach (Quest quest in QuestManager.Quests)
                    {
                        if (quest != null && quest.QuestData != null && group.QuestCategoryData.SupportType(quest.QuestData))
                            totalQuests++;
                    }
                    break;
            }
            group.CategoryUI.SetTotalQuestCount(totalQuests);
        }
    }
    #endregion

    #region DynamicAlignment

    /// <summary>
    /// Disables the size fitter, forces a canvas update and rebuilds each category's vertical
    /// layout before the outer one, then re-enables the fitter so it sizes from the rebuilt layout.
    /// </summary>
    public void ForceFitQuestContent()
	{
		CategorySizeFitter.enabled = false;
		Canvas.ForceUpdateCanvases();

		for (int i = 0; i < categoryGroups.Length; i++)
		{
			categoryGroups[i].CategoryUI.QuestLayoutGroup.SetLayoutVertical();
		}
		CategoryLayoutGroup.SetLayoutVertical();

		CategorySizeFitter.enabled = true;
	}
	#endregion

	#region QuestSetup
	/// <summary>
	/// Entries with no quest or quest data are hidden. Otherwise the first accepting category wins:
	/// the entry is reparented to the end, then moved to index childCount - 2, just before the
	/// previous last child. For example, a category holding only a header and a footer gets three
	/// children, and the entry moves to index 1 between them. If no category accepts the entry, it
	/// is hidden.
	/// </summary>
	private void SetQuestCategory(QuestObjectiveUI questUI)
	{
		if (questUI.Quest == null || questUI.Quest.QuestData == null)
		{
			questUI.gameObject.SetActive(false);
			return;
		}

		int index = System.Array.FindIndex<QuestCategoryGroup>(categoryGroups, x => x.QuestCategoryData.SupportType(questUI.Quest.QuestData));
		if (index != -1)
		{
			questUI.transform.SetParent(categoryGroups[index].CategoryUI.QuestsParentTransform);
			questUI.transform.SetSiblingIndex(categoryGroups[index].CategoryUI.QuestsParentTransform.childCount - 2);
			questUI.SetObjectiveCategoryColor(QuestCategories[index].CategoryTextColor);
		}
		else
		{
			questUI.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Also refreshes header counts, since it runs when the quest list changes.
	/// </summary>
	private void ToggleNoQuestsText()
	{
		if (NoQuestsText != null)
		{
			NoQuestsText.SetActive(QuestManager.TotalQuestsCount == 0);
		}
		GetQuestsCount();
	}

	/// <summary>
	/// A ReachLevel main quest shows Amount + 1 until the level reaches Amount. The main entry is
	/// shown in its own parent without passing through SetQuestCategory here, and counts are
	/// refreshed only in the branch with no main quest.
	/// </summary>
	private void UpdateMainQuest()
	{
		if (QuestManager.MainQuest != null)
		{
			if(QuestManager.MainQuest.QuestType == WelbeVel.Quests.QuestType.ReachLevel)
			{
				if (Account.Instance.Level < QuestManager.MainQuest.Amount)
				{
					ReachLevelMainQuestText.text = ScriptLocalization.Get("Quests/Reach Level").Replace("%{PLAYER_LEVEL}", (QuestManager.MainQuest.Amount + 1).ToString());
					MissionMap.MissionMapEvents.NewMainQuestAvailible(false);
				}
				else
				{
					ReachLevelMainQuestText.text = ScriptLocalization.Get("Quests/Next Main Quest");
					MissionMap.MissionMapEvents.NewMainQuestAvailible(true);
				}

				ReachLevelMainQuestText.gameObject.SetActive(true);
			}
			else
			{
				mainQuestUI.SetQuest(QuestManager.MainQuest, false, false, false, false, LocationID.None);
				mainQuestUI.gameObject.SetActive(true);
				ReachLevelMainQuestText.gameObject.SetActive(false);
			}
		}
		else
		{
			if (Account.Instance.CurrentMainQuestIndex < Database.Instance.MainQuestline.MainQuestLineProperties.Length)
			{
				var tempQuest = Database.Instance.MainQuestline.MainQuestLineProperties[Account.Instance.CurrentMainQuestIndex];
				if (Account.Instance.Level >= tempQuest.LevelRequired)
				{
					ReachLevelMainQuestText.text = ScriptLocalization.Get("Quests/Next Main Quest");
					MissionMap.MissionMapEvents.NewMainQuestAvailible(true);
				}
			}
			else
			{
				ReachLevelMainQuestText.gameObject.SetActive(false);
			}

			GetQuestsCount();
		}
	}
	#endregion

	/// <summary>
	/// Both opening and closing collapse every category first, so the log opens collapsed.
	/// </summary>
	public void ToggleQuestLog()
	{
		UpdateQuests();

		toggle = !toggle;

		if (toggle)
		{
			ExpandCategory(-1);
			QuestLogTween.gameObject.SetActive(true);
			QuestLogTween.DOPlayForward();
			ClosePanel.SetActive(true);
			EscapeHandler.Instance.Register(7, Close);
		}
		else
		{
			ExpandCategory(-1);

			QuestLogTween.DOPlayBackwards();
			ClosePanel.SetActive(false);
			EscapeHandler.Instance.UnRegister(7, false);
		}
	}

	/// <summary>
	/// Unlike ToggleQuestLog, this neither refreshes nor collapses; the next open does both.
	/// </summary>
	public void Close()
	{
		EscapeHandler.Instance.UnRegister(7, false);

		toggle = false;
		QuestLogTween.DOPlayBackwards();
		ClosePanel.SetActive(false);
	}

	private void OnInventoryUpdated()
	{
		UpdateQuests();
	}

	/// <summary>
	/// Assumes slot i holds the i-th quest of QuestManager.Quests, as UpdateQuests fills them.
	/// </summary>
	private void OnTutorialDisableAbandonQuest()
	{
		var questIndex = 0;
		foreach (Quest quest in QuestManager.Quests)
		{
			questsUI[questIndex].TutorialDisableAbandonQuest();
			questIndex++;
		}

		GetQuestsCount();
	}

	/// <summary>
	/// Reparenting to this object removes the entry from its category's children, so ExpandCategory
	/// no longer toggles it and the refit excludes it.
	/// </summary>
	private void OnQuestAbandoned(QuestObjectiveUI questObjective)
	{
		questObjective.gameObject.SetActive(false);
		questObjective.transform.SetParent(transform);

		ForceFitQuestContent();
	}
}
