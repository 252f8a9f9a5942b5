/*
 * Builds a fixed pool of four quest entries plus a separate main-quest entry and fills them from
 * QuestManager. After the first fill, it files each entry under a main, faction, story or treasure
 * content panel. Awake creates the entries, Start fills then sorts them, and hub events refill
 * them while the object is enabled. UpdateMainQuest shows either the main quest in its own entry
 * or a reach-level prompt, and tells the mission map whether a new main quest is available.
 * ToggleQuestLog and Close drive a DOTween panel and the escape-key registration.
 */
using UnityEngine;
using DG.Tweening;
using WelbeVel.Quests;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine.UI;
using System;

public class QuestLogOrderedUI : MonoBehaviour 
{

	#region SerializedFields

	[SerializeField] private GameObject QuestUIPrefab;
	[SerializeField] private RectTransform SpawnQuestParentRect;
	[SerializeField] private RectTransform MainQuestContent;
	[SerializeField] private RectTransform FactionQuestContent;
	[SerializeField] private RectTransform StoryQuestContent;
    [SerializeField] private RectTransform TresureQuestContent;
	[SerializeField] private DOTweenAnimation QuestLogTween;
	#endregion

	public Text ReachLevelMainQuestText;

    public GameObject NoQuestsText;
	public GameObject ClosePanel;
	/// <summary>
	/// Pool of quest entries; slot order follows the order of QuestManager.Quests at the last
	/// UpdateQuests.
	/// </summary>
	private QuestObjectiveUI[] questsUI;

	private QuestObjectiveUI mainQuestUI;
	/// <summary>
	/// True while the log is open; flipped by ToggleQuestLog and cleared by Close.
	/// </summary>
	private bool toggle;

	private List<QuestObjectiveUI> mainQuests = new List<QuestObjectiveUI>();
	private List<QuestObjectiveUI> factionQuests = new List<QuestObjectiveUI>();
	private List<QuestObjectiveUI> storyQuests = new List<QuestObjectiveUI>();
    private List<QuestObjectiveUI> TresureQuests = new List<QuestObjectiveUI>();


    private void Awake()
	{
		// QuestManager is initialised before any entry is filled, because Start and the event
		// handlers read its quests.
		QuestManager.Initialise();

		questsUI = new QuestObjectiveUI[4];
		for (int i = 0; i < questsUI.Length; i++)
		{
			questsUI[i] = Instantiate(QuestUIPrefab, SpawnQuestParentRect, false).GetComponent<QuestObjectiveUI>();
			questsUI[i].gameObject.SetActive(false);
		}
		mainQuestUI = Instantiate(QuestUIPrefab, MainQuestContent, false).GetComponent<QuestObjectiveUI>();
		mainQuestUI.gameObject.SetActive(false);
		mainQuestUI.transform.localPosition = Vector3.zero;
		// Language changes are subscribed for the object's whole lifetime, while the hub events in
		// OnEnable follow only the enabled state.
		EventManager.OnLanguageChanged += UpdateMainQuest;
	}

	private void OnDestroy()
	{
		EventManager.OnLanguageChanged -= UpdateMainQuest;
	}

	private void OnEnable()
	{
		HubEvents.OnInventoryUpated += OnInventoryUpdated;
		HubEvents.OnMainQuestUpdated += UpdateMainQuest;
		HubEvents.OnQuestListUpdated += ToggleNoQuestsText;
		MissionMap.MissionMapEvents.OnTutorialDisableAbandonQuest += OnTutorialDisableAbandonQuest;
		ClosePanel.SetActive(false);
	}

	private void OnDisable()
	{
		HubEvents.OnInventoryUpated -= OnInventoryUpdated;
		HubEvents.OnMainQuestUpdated -= UpdateMainQuest;
		HubEvents.OnQuestListUpdated -= ToggleNoQuestsText;
		MissionMap.MissionMapEvents.OnTutorialDisableAbandonQuest -= OnTutorialDisableAbandonQuest;
	}

	void Start()
	{
		// Entries must hold their quests before sorting, because OrderQuestsOnType reads each
		// entry's Quest.
		UpdateQuests();
		OrderQuestsOnType();
	}

	/// <summary>
	/// Checks run in a fixed priority, so a quest with a non-zero MainQuestID goes to the main
	/// panel even if it also has a faction or story ID. Quests matching none stay under
	/// SpawnQuestParentRect. This runs only from Start, so later refills change which quest a slot
	/// shows but not the panel it sits in.
	/// </summary>
	private void OrderQuestsOnType()
    {
        //Make list for each quest type then update parent for each quest to be under the right category
        if (mainQuestUI != null)
        {
            mainQuests.Add(mainQuestUI);
        }

        for (int i = 0; i < questsUI.Length; i++)
        {
            if (questsUI[i].Quest != null)
            {
                //Main quest
                if (questsUI[i].Quest.MainQuestID != 0)
                {
                    mainQuests.Add(questsUI[i]);
                    questsUI[i].transform.parent = MainQuestContent;
                    continue;
                }
                //Faction quest
                if (questsUI[i].Quest.FactionType != 0)
                {
                    factionQuests.Add(questsUI[i]);
                    questsUI[i].transform.parent = FactionQuestContent;
                    continue;
                }
                //Story quest
                if (questsUI[i].Quest.StoryQuestID != 0)
                {
                    storyQuests.Add(questsUI[i]);
                    questsUI[i].transform.parent = StoryQuestContent;
                    continue;
                }
                //Tresure quest
                if (questsUI[i].Quest.LocationID == LocationID.Treasure_Treasure)
                {
                    TresureQuests.Add(questsUI[i]);
                    questsUI[i].transform.parent = TresureQuestContent;
                    continue;
                }
                else
                {
                    //Just in case there are no other varients -- Contract Quests etc.
                }
            }
            else
            {
                Debug.Log("Quest is null");
            }
        }
    }

	/// <summary>
	/// Fills slots in enumeration order and hides the rest; quests past the fourth get no entry.
	/// With two quests, slots 0 and 1 are shown and slots 2 and 3 are hidden.
	/// </summary>
	private void UpdateQuests()
	{
		int totalQuestsCount = QuestManager.TotalQuestsCount;
		int questIndex = 0;
		
		foreach (Quest quest in QuestManager.Quests)
		{
			if (questIndex < questsUI.Length)
			{
				questsUI[questIndex].gameObject.SetActive(true);
				questsUI[questIndex].SetQuest(quest, false, false, false, false, LocationID.None);
			
				questIndex++;
			}
		}
		for (; questIndex < 4; questIndex++)
		{
			if (questIndex < questsUI.Length)
			{
				questsUI[questIndex].gameObject.SetActive(false);
			}
		}

        ToggleNoQuestsText();
		UpdateMainQuest();
	}

    private void ToggleNoQuestsText()
    {
        NoQuestsText.SetActive(QuestManager.TotalQuestsCount == 0);
    }


	private void UpdateMainQuest()
	{
		if (QuestManager.MainQuest != null)
		{
			// For a ReachLevel main quest the prompt shows Amount + 1, so Amount 5 at level 3
			// reads level 6. Once the level reaches Amount, it switches to the next-main-quest
			// text.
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
			// With no main quest, the prompt text changes only when the account level meets the
			// next questline entry's requirement, and its visibility is left as it was. Past the
			// end of the questline it is hidden.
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
		}
	}

	/// <summary>
	/// Refreshes entries on every toggle. Opening then plays the tween forward and registers Close
	/// with EscapeHandler; closing plays it backwards and unregisters.
	/// </summary>
	public void ToggleQuestLog()
	{
		UpdateQuests();

		toggle = !toggle;

		if (toggle)
		{
			QuestLogTween.gameObject.SetActive(true);
			QuestLogTween.DOPlayForward();
			ClosePanel.SetActive(true);
			EscapeHandler.Instance.Register(7, Close);
		}
		else
		{
			QuestLogTween.DOPlayBackwards();
			ClosePanel.SetActive(false);
			EscapeHandler.Instance.UnRegister(7, false);
		}
	}

	/// <summary>
	/// Closes regardless of the current toggle state; this is also what EscapeHandler invokes once
	/// registered.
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
	/// Relies on slot i holding the i-th quest of QuestManager.Quests, as UpdateQuests fills them.
	/// </summary>
	private void OnTutorialDisableAbandonQuest()
	{
		var questIndex = 0;
		foreach (Quest quest in QuestManager.Quests)
		{
			questsUI[questIndex].TutorialDisableAbandonQuest();
			questIndex++;
		}
	}
}
