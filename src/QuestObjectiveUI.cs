/*
 * Drives one quest card: it shows a quest's reward, objective icon, description, progress bar and
 * claim state, and lets the player accept, abandon or claim it. SetQuest and SetReceivableQuest
 * fill the card from a Quest and then call UpdateQuest, which re-reads progress from the quest or
 * the account inventories. While subscribed, the quest's OnAmountUpdated and OnQuestRemoved events
 * call UpdateQuest and QuestComplete. The subscribed flag, kept by SubscribeToQuest,
 * UnsubscribeQuest, OnEnable and OnDisable, stops handlers being attached twice. A countdown mode
 * hides the quest behind a timer; Update invokes OnTimerGoing each frame, and UpdateTimer restores
 * the card through SetQuest(bool) when the time runs out.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.Hub;
using WelbeVel.Quests;
using WelbeVel.UI;
using Random = UnityEngine.Random;

public class QuestObjectiveUI : MonoBehaviour {

	/// <summary>
	/// Raised inside Claim before the quest is handed to QuestManager.
	/// </summary>
	public EventManager.Event OnClaim;
	/// <summary>
	/// Receives this card only after QuestManager.CreateQuest returns a non-null result.
	/// </summary>
	public EventManager.GenericDelegate<QuestObjectiveUI> OnAccept;

	[SerializeField] Image rewardIcon;
	[SerializeField] Image objectiveIcon;
	[SerializeField] Image questIcon;

	public Quest Quest { get { return quest; } }
	[SerializeField] Text rewardAmountText;
	[SerializeField] Text questProgressText;
	[SerializeField] Text questObjectiveText;
	[SerializeField] Text settlementText;

	[SerializeField] GameObject questProgressBarGroup;
	[SerializeField] Image questProgressBar;
	[SerializeField] Color questProgressColor;
	[SerializeField] Color questProgressCompleteColor;

	[SerializeField] GameObject[] inventoryFullUI;
	[SerializeField] GameObject questLogFull;

	[SerializeField] GameObject questClaimBackGround;

	[SerializeField] GameObject[] questCompleteUI;

	[SerializeField] UIButton abandonQuestButton;
	[SerializeField] public GameObject abandonQuestPanel;
	[SerializeField] GameObject acceptQuestPanel;
	[SerializeField] UIButton confirmAbandonButton;
	[SerializeField] UIButton cancelAbandonButton;
	[SerializeField] UIButton TurnInButton;
	[SerializeField] GameObject TurnInButtonBackGround; 

	[SerializeField] UIButton acceptQuestButton;

	DOTweenAnimation abandonQuestTween;
	private bool abandonPanelActive;

    private bool actived;

	private Quest quest;
	/// <summary>
	/// Keeps the last assigned quest after ResetQuest or QuestComplete has cleared the quest field.
	/// </summary>
	public Quest OldQuest;
	/// <summary>
	/// When false, UpdateQuest still shows inventory warnings but returns before turning on
	/// questCompleteUI.
	/// </summary>
	private bool claimable;
	private bool receivable;

	/// <summary>
	/// A null or already claimed quest is only cleared and detached. Otherwise OnClaim fires, the
	/// effect plays on this card, QuestManager.ClaimQuest gets the card's world position, and the
	/// card clears itself and hides.
	/// </summary>
	public void Claim()
    {
        if (quest == null || quest.RewardClaimed)
        {
			ResetQuest();
			UnsubscribeQuest();
            return;
        }

        if (OnClaim != null)
		{
			OnClaim();
		}

		EventManager.PlayQuestCompleteEffect(GetComponent<RectTransform>());
		QuestManager.ClaimQuest(quest, this.transform.position, LocationID.None);
		ResetQuest();

		gameObject.SetActive(false);
	}

	/// <summary>
	/// If CreateQuest returns null, the card keeps its quest, so the player can try again.
	/// </summary>
	public void AcceptQuest()
	{
		if ( quest != null && QuestManager.CreateQuest(quest) != null )
		{
			ResetQuest();

			if ( OnAccept != null )
			{
				OnAccept(this);
			}
		}
	}

	public void ResetQuest()
	{
		quest = null;
	}

	public Text timerDisplay;
	public GameObject questDisplay;
	public GameObject questWaitTimer;
	public GameObject questRewardsDisplay;
	public Action<QuestObjectiveUI> OnAbandoned;
	public Action<QuestObjectiveUI> OnTimerGoing;
	public float waitTimeForNextQuest;
	private bool subscribed = false;
	private bool canShowQuestIsFull = true;
	private bool tutorialQuest = false;
	private bool shouldShowQuestLogFull=false;
	LocationID _location = LocationID.None;
	/// <summary>
	/// Binds a live quest to the card. If the quest differs from the current one, the old quest is
	/// detached before the field is replaced, so its events stop reaching this card. Each button's
	/// listeners are cleared before one is added, so calling this again never makes a single click
	/// run twice. Enabling the object comes before UpdateQuest; OnEnable then sees subscribed is
	/// already true and does not subscribe a second time.
	/// </summary>
	public void SetQuest(Quest _quest, bool _claimable, bool isHQ, bool hideLocationText, bool showQuestIsFull, LocationID location = LocationID.None)
	{
		canShowQuestIsFull = showQuestIsFull;
		receivable = false;
		if (subscribed && quest != _quest)
		{
			UnsubscribeQuest();
		}
		quest = _quest;
		OldQuest = quest;
		claimable = _claimable;
		_location = location;
		if (acceptQuestButton != null)
		{
			acceptQuestButton.gameObject.SetActive(false);
		}
		if(settlementText!=null && _quest.QuestData!=null)
		{
			settlementText.gameObject.SetActive(!hideLocationText);
			settlementText.text = _quest.QuestData.GetLocationText();
		}
		abandonQuestButton.gameObject.SetActive(!tutorialQuest && _quest.QuestData.ShowAbandonQuestButton);
		abandonQuestTween = abandonQuestPanel.GetComponent<DOTweenAnimation>();
		abandonQuestPanel.SetActive(false);
		confirmAbandonButton.onClick.RemoveAllListeners();
		confirmAbandonButton.onClick.AddListener(OnConfirmAbandonQuest);
		cancelAbandonButton.onClick.RemoveAllListeners();
		cancelAbandonButton.onClick.AddListener(OnToggleAbandonQuestPanel);
		abandonPanelActive = false;
		// SubscribeToQuest reads the quest field, so it must run after the assignment above.
		if(!subscribed)
		{
			SubscribeToQuest();
		}
		abandonQuestButton.onClick.RemoveAllListeners();
		if(!tutorialQuest)
		{
			abandonQuestButton.onClick.AddListener(OnToggleAbandonQuestPanel);
		}

		rewardIcon.sprite = Singleton<Database>.Instance.GetItem(quest.RewardType).Icon;

        if (questIcon != null)
        {
            questIcon.sprite = Singleton<Database>.Instance.GetQuestIcon(quest.QuestType, quest.MainQuestID != MainQuestID.None);
        }

		// Kill shows the faction icon. Collect and Deliver show the item icon unless ItemType is
		// None. The two Reach types hide it, and Custom shows the QuestData icon only when one is
		// set. Any other type leaves the icon as it was.
		switch (quest.QuestType)
		{
			case QuestType.Kill:
				objectiveIcon.gameObject.SetActive(true);
				objectiveIcon.sprite = Singleton<Database>.Instance.GetFaction(quest.FactionType).Icon;
				break;
			case QuestType.Collect:
			case QuestType.Deliver:
				objectiveIcon.gameObject.SetActive(quest.ItemType != ItemType.None);
				objectiveIcon.sprite = Singleton<Database>.Instance.GetItem(quest.ItemType).Icon;
				break;
			case QuestType.ReachLocation:
			case QuestType.ReachLevel:
				objectiveIcon.gameObject.SetActive(false);
				break;
			case QuestType.Custom:
				objectiveIcon.sprite = quest.QuestData.ObjectiveIcon;
				objectiveIcon.gameObject.SetActive(quest.QuestData.ObjectiveIcon != null);
				break;
		}
		// With DoubleResources active, a reward of 50 shows as "x100". The product is computed as
		// a long.
		bool powerup = PowerUpsManager.Instance.HasActivePowerUp(PowerUpType.DoubleResources);
		rewardAmountText.text = "x" + ((long)(quest.Reward) * (powerup ? 2 : 1));
		questObjectiveText.text = quest.GetLocalisedDescription();


		// Warnings are cleared here. UpdateQuest turns them back on if the quest is complete.
		for (int i = 0; i < inventoryFullUI.Length; i++)
		{
			inventoryFullUI[i].SetActive(false);
		}
		for (int i = 0; i < questCompleteUI.Length; i++)
		{
			questCompleteUI[i].SetActive(false);
		}

		ToggleQuestLogFullMessage();
		gameObject.SetActive(true);

        UpdateQuest();
	}

	public void SetObjectiveCategoryColor(Color categoryColor)
	{
		questObjectiveText.color = categoryColor;
	}
    
	/// <summary>
	/// Re-attaches a quest that was assigned while the card was disabled, or detached by OnDisable.
	/// The language handler runs once at once so the text matches the current language. The accept
	/// listener is added here and removed in OnDisable, which pairs them up across enable cycles.
	/// </summary>
	void OnEnable()
    {
        if (!subscribed && quest != null)
        {
            SubscribeToQuest();
        }
		HubEvents.OnQuestListUpdated += ToggleQuestLogFullMessage;
		EventManager.OnLanguageChanged += OnLanguageChanged;
		OnLanguageChanged();

		ToggleQuestLogFullMessage();

		acceptQuestButton.onClick.AddListener(OnAcceptQuestButton);
	}

	void OnDisable()
    {
        if (subscribed && quest != null)
        {
            UnsubscribeQuest();
        }

		HubEvents.OnQuestListUpdated -= ToggleQuestLogFullMessage;
		EventManager.OnLanguageChanged -= OnLanguageChanged;
		acceptQuestButton.onClick.RemoveListener(OnAcceptQuestButton);

	}

	/// <summary>
	/// The log counts as full at exactly 4 quests. shouldShowQuestLogFull records that state even
	/// when canShowQuestIsFull hides the message, and UpdateQuest uses it to hold back the
	/// inventory-full warning.
	/// </summary>
	void ToggleQuestLogFullMessage()
	{
		bool questLogIsFull = false;
		if(QuestManager.Quests.Count == 4)
		{
			questLogIsFull = true;
		}
		questLogFull.SetActive(questLogIsFull && canShowQuestIsFull);
		shouldShowQuestLogFull = questLogIsFull;
	}

	/// <summary>
	/// The flag stays set, so later SetQuest calls also leave the abandon button hidden and
	/// unbound.
	/// </summary>
	public void TutorialDisableAbandonQuest()
	{
		tutorialQuest = true;
		abandonQuestButton.onClick.RemoveAllListeners();
		abandonQuestButton.gameObject.SetActive(false);
	}

	public void SetReceivableQuest(bool isSettlement, bool isDaily)
	{
		// Generates an Easy quest with no faction and no location, then shows it as an offer.
		SetReceivableQuest(QuestGenerator.GenerateQuest(isSettlement,isDaily,FactionType.None,LocationID.None,WelbeVel.Quests.Difficulty.Easy), isSettlement, isDaily);
	}

	/// <summary>
	/// Shows a quest as an offer rather than as an active quest. It is never claimable, has no
	/// abandon button, and the accept button appears only after UpdateQuest has run.
	/// </summary>
	public void SetReceivableQuest(Quest _quest, bool isSettlement, bool isDaily)
	{
		
		receivable = true;
		quest = _quest;
		OldQuest = quest;
		claimable = false;
		acceptQuestPanel.SetActive(false);
		abandonQuestButton.gameObject.SetActive(false);
		abandonQuestButton.onClick.RemoveAllListeners();

		rewardIcon.sprite = Singleton<Database>.Instance.GetItem(quest.RewardType).Icon;

        if (questIcon != null)
        {
            questIcon.sprite = Singleton<Database>.Instance.GetQuestIcon(quest.QuestType, quest.MainQuestID != MainQuestID.None);
        }

		switch (quest.QuestType)
		{
			case QuestType.Kill:
				objectiveIcon.gameObject.SetActive(true);
				objectiveIcon.sprite = Singleton<Database>.Instance.GetFaction(quest.FactionType).Icon;
				break;
			case QuestType.Collect:
			case QuestType.Deliver:
				objectiveIcon.gameObject.SetActive(quest.ItemType != ItemType.None);
				objectiveIcon.sprite = Singleton<Database>.Instance.GetItem(quest.ItemType).Icon;
				break;
			case QuestType.ReachLocation:
			case QuestType.ReachLevel:
				objectiveIcon.gameObject.SetActive(false);
				break;
		}
		bool powerup = PowerUpsManager.Instance.HasActivePowerUp(PowerUpType.DoubleResources);
		rewardAmountText.text = "x" + ((long)(quest.Reward) * (powerup ? 2 : 1));
		questObjectiveText.text = quest.GetLocalisedDescription();

		for (int i = 0; i < inventoryFullUI.Length; i++)
		{
			inventoryFullUI[i].SetActive(false);
		}
		for (int i = 0; i < questCompleteUI.Length; i++)
		{
			questCompleteUI[i].SetActive(false);
		}

		gameObject.SetActive(true);
		ToggleQuestLogFullMessage();
		UpdateQuest();

		acceptQuestButton.gameObject.SetActive(true);
	}

	/// <summary>
	/// QuestData is refreshed for the card's location before anything is read. The this==null test
	/// uses Unity's overloaded equality, so it is true once the component has been destroyed; in
	/// that case the event handlers are detached and the method stops.
	/// </summary>
	void UpdateQuest()
	{
		quest.QuestData.UpdateQuest(_location);
		if(this==null || questProgressBar==null || questProgressBar.gameObject==null)
        {
			Debug.LogError("A gameobject is missing it's probably because this hasn't unsubscribed yet ");
			UnsubscribeQuest();
			return;
        }
		// Only quests with no MainQuestID get progress and claim handling. Kill, ReachLevel and
		// Custom use CurrentAmount, Collect counts hub inventory items, Deliver counts ship
		// inventory items, and ReachLocation stays at 0.
		if (quest.MainQuestID == MainQuestID.None)
		{
			int currentValue = 0;
			switch (quest.QuestType)
			{
				case QuestType.Kill:
				case QuestType.ReachLevel:
				case QuestType.Custom:
					currentValue = (int)quest.CurrentAmount;
					break;
				case QuestType.Collect:
					currentValue = Singleton<Account>.Instance.GetItemCount(InventoryType.HubInventory, quest.ItemType);
					break;
				case QuestType.Deliver:
					currentValue = Singleton<Account>.Instance.GetItemCount(InventoryType.ShipInventory, quest.ItemType);
					break;
				case QuestType.ReachLocation:
					break;
			}

			questProgressText.gameObject.SetActive(quest.QuestData.ShowProgressBar);
			questProgressBarGroup.SetActive(quest.QuestData.ShowProgressBar);

			if(quest.QuestData.ShowProgressBar)
			{
				questProgressText.text = currentValue + "/" + quest.Amount;
				questProgressBar.gameObject.SetActive(true);
				// Progress of 3 of 5 fills 0.6. Progress of 7 of 5 is clamped to 1.
				questProgressBar.fillAmount = Mathf.Clamp01(currentValue / (float)quest.Amount);
				questProgressBar.color = questProgressColor;
			}

			questClaimBackGround.SetActive(!quest.QuestData.ShowClaimButton);
			TurnInButton.gameObject.SetActive(quest.QuestData.ShowClaimButton);
			// Whether the claim button can be pressed depends only on QuestData, not on
			// currentValue.
			TurnInButton.Interactable = quest.QuestData.IsQuestIsComplete(_location);
			// The reward is doubled as in SetQuest. Non-Deliver quests check the hub inventory
			// first and fall back to the ship; Deliver quests check only the ship.
			if (currentValue >= quest.Amount)
			{
				questProgressBar.color = questProgressCompleteColor;


				bool enoughSpace = true;
				int freeSlots;
				bool powerup = PowerUpsManager.Instance.HasActivePowerUp(PowerUpType.DoubleResources);
				if (quest.QuestType != QuestType.Deliver)
				{
					enoughSpace = Singleton<Account>.Instance.InventoryHasSpace(InventoryType.HubInventory, quest.RewardType, (int)((long)quest.Reward*(powerup ? 2 : 1)), out freeSlots);
					if (!enoughSpace)
					{
						enoughSpace = Singleton<Account>.Instance.InventoryHasSpace(InventoryType.ShipInventory, quest.RewardType, (int)((long)quest.Reward * (powerup ? 2 : 1)), out freeSlots);
					}
				}
				else
				{
					enoughSpace = Singleton<Account>.Instance.InventoryHasSpace(InventoryType.ShipInventory, quest.RewardType, (int)((long)quest.Reward * (powerup ? 2 : 1)), out freeSlots);
				}
				

				for (int i = 0; i < inventoryFullUI.Length; i++)
				{
					inventoryFullUI[i].SetActive(!enoughSpace && !shouldShowQuestLogFull);
				}

				if(!claimable)
                {
					return;
                }

				for (int i = 0; i < questCompleteUI.Length; i++)
				{
					questCompleteUI[i].SetActive(enoughSpace);
				}
			}
		}
		else
		{
			// Main-story quests show no progress text or bar.
			questProgressText.text = string.Empty;
			questProgressBar.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// subscribed is set only when a quest exists, so with a null quest the flag stays false and
	/// OnEnable tries again later.
	/// </summary>
	void SubscribeToQuest()
    {
        if(quest != null)
        {
            quest.OnAmountUpdated += UpdateQuest;
            quest.OnQuestRemoved += QuestComplete;
            subscribed = true;
        }
    }

    /// <summary>
    /// Marks the quest's Actived flag before removing the handlers. The subscribed flag is cleared
    /// even when quest is null.
    /// </summary>
    void UnsubscribeQuest()
    {
        if(quest != null)
        {
			quest.Actived = true;
			quest.OnAmountUpdated -= UpdateQuest;
            quest.OnQuestRemoved -= QuestComplete;
        }
        subscribed = false;
    }

	void OnLanguageChanged()
	{
		if (quest != null)
		{
			questObjectiveText.text = quest.GetLocalisedDescription();
		}
	}

	/// <summary>
	/// Runs when the quest reports its removal. The card remembers it in OldQuest, detaches, clears
	/// the quest and hides. A destroyed card only detaches.
	/// </summary>
	void QuestComplete()
	{
		if(this==null || this.gameObject==null)
        {
			UnsubscribeQuest();
			return;
        }
		if (quest != null)
		{
			OldQuest = quest;
			UnsubscribeQuest();
			ResetQuest();
		}

		gameObject.SetActive(false);
	}

	/// <summary>
	/// Returns from timer mode and rebinds the abandon panel buttons without changing the bound
	/// quest.
	/// </summary>
	public void SetQuest(bool _claimable)
	{
		SetTimerUnActive();
		
		claimable = _claimable;
		abandonQuestTween = abandonQuestPanel.GetComponent<DOTweenAnimation>();
		abandonQuestPanel.SetActive(false);
		confirmAbandonButton.onClick.RemoveAllListeners();
		confirmAbandonButton.onClick.AddListener(OnConfirmAbandonQuest);
		cancelAbandonButton.onClick.RemoveAllListeners();
		cancelAbandonButton.onClick.AddListener(OnToggleAbandonQuestPanel);
		abandonPanelActive = false;

		abandonQuestButton.onClick.RemoveAllListeners();
		if (!tutorialQuest)
		{
			abandonQuestButton.onClick.AddListener(OnToggleAbandonQuestPanel);
		}
	}

	/// <summary>
	/// Opening rewinds the tween before playing it forward, so the animation starts over on every
	/// open.
	/// </summary>
	void OnToggleAbandonQuestPanel()
	{
		abandonPanelActive = !abandonPanelActive;
		if (!abandonPanelActive)
		{
			abandonQuestPanel.SetActive(false);
		}
		else
		{
			abandonQuestPanel.SetActive(true);
			abandonQuestTween.DORewind();
			abandonQuestTween.DOPlayForward();
		}
	}

	
	/// <summary>
	/// The panel closes first. The quest goes to QuestManager.AbandonQuest, and OnAbandoned is
	/// raised even when no quest is bound.
	/// </summary>
	void OnConfirmAbandonQuest()
	{
		abandonPanelActive = false;
		abandonQuestPanel.SetActive(false);
		if (quest != null)
		{
			QuestManager.AbandonQuest(quest);
		}

		if (OnAbandoned != null)
		{
			OnAbandoned.Invoke(this);
		}
	}

	protected void OnAcceptQuestButton()
	{
		// The confirmation panel opens unless the log holds exactly 4 quests, the same full count
		// used by ToggleQuestLogFullMessage.
		if(QuestManager.Quests.Count != 4)
        {
			acceptQuestPanel.SetActive(true);
		}
	}

    private void Update()
    {
        if (OnTimerGoing != null)
        {
            OnTimerGoing(this);
        }
    }

    public void SetTimerActive(float TimeForNextQuest)
    {
        questDisplay.SetActive(false);
        questRewardsDisplay.SetActive(false);
        questWaitTimer.SetActive(true);
        waitTimeForNextQuest = TimeForNextQuest;
    }

    public void SetTimerUnActive()
    {
        questDisplay.SetActive(true);
        questRewardsDisplay.SetActive(true);
        questWaitTimer.SetActive(false);
    }

    /// <summary>
    /// Subtracts the elapsed time. At zero or below, the card leaves the DailyQuestPage timer list
    /// and restores its quest view. Otherwise the display shows the remaining time.
    /// </summary>
    public void UpdateTimer(float timePassed)
    {
        waitTimeForNextQuest -= timePassed;

        if (waitTimeForNextQuest <= 0)
        {
            DailyQuestPage.DailyQuestPageInstance.StopTimer(this);
            SetQuest(true);
        }
        else
        {
            timerDisplay.text = GetTime();
        }
    }

    /// <summary>
    /// Enters timer mode only while time remains, and returns whether it did.
    /// </summary>
    public bool SetQuestTimers(int i)
    {
        if (waitTimeForNextQuest > 0)
        {
            SetTimerActive(waitTimeForNextQuest);
            return true;
        }

        return false;
    }

    /// <summary>
    /// With newTimer 3600 and secondsPassed 600, 3000 seconds remain. A negative result makes
    /// SetQuestTimers return false.
    /// </summary>
    public void CheckDailyTimers(int secondsPassed,int newTimer)
    {
        waitTimeForNextQuest = 0;
        waitTimeForNextQuest = newTimer - secondsPassed;
    }

    /// <summary>
    /// The time is cut down to whole seconds, so 3725.9 becomes 3725 and shows as "01:02:05".
    /// </summary>
    private string GetTime()
    {
        return GetHours((int)waitTimeForNextQuest) + ":" + GetMinutes((int)waitTimeForNextQuest) + ":" + GetSeconds((int)waitTimeForNextQuest);
    }

    /// <summary>
    /// Hours do not wrap at 24, so 90000 seconds gives "25". Values below 10 get a leading zero.
    /// </summary>
    private string GetHours(int seconds)
    {

        if (seconds / 3600 < 10)
        {
            return "0" + (seconds / 3600).ToString();
        }

        return (seconds / 3600).ToString();
    }

    private string GetMinutes(int seconds)
    {

        // Whole minutes past the hour, so 3725 seconds gives 62 % 60 = 2, shown as "02".
        if ((seconds / 60) % 60 < 10)
        {
            return "0" + ((seconds / 60) % 60).ToString();
        }

        return ((seconds / 60) % 60).ToString();
    }

    private string GetSeconds(int seconds)
    {

        if (seconds % 60 < 10)
        {
            return "0" + (seconds % 60).ToString();
        }

        return (seconds % 60).ToString();
    }
}
