using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using WelbeVel;
using WelbeVel.Quests;
using WelbeVel.UI;

/// <summary>
/// Quest objective UI.
/// </summary>
public class QuestObjectiveUIErik : MonoBehaviour
{
    public EventManager.Event OnClaim;

	/// <summary>
	/// The reward icon.
	/// </summary>
	[SerializeField]
	Image rewardIcon;
	
	/// <summary>
	/// The reward amount text.
	/// </summary>
	[SerializeField]
	Text rewardAmountText;
	
	/// <summary>
	/// The quest progress text.
	/// </summary>
	[SerializeField]
	Text questProgressText;
	
	/// <summary>
	/// The quest objective text.
	/// </summary>
	[SerializeField]
	Text questObjectiveText;
	
	/// <summary>
	/// The quest progress bar.
	/// </summary>
	[SerializeField]
	Image questProgressBar;
	
	/// <summary>
	/// The quest progress bar color in progress.
	/// </summary>
	[SerializeField]
	Color questProgressColor;
	
	/// <summary>
	/// The quest progress bar color in complete state.
	/// </summary>
	[SerializeField]
	Color questProgressCompleteColor;
	
	/// <summary>
	/// The ui elements which are displayed when the player's inventory is full and the quest can't be claimed.
	/// </summary>
	[SerializeField]
	GameObject[] inventoryFullUI;

	/// <summary>
	/// The UI elements which are displayed when the quest is complete and the player can claim the quest.
	/// </summary>
	[SerializeField]
	GameObject[] questCompleteUI;

	/// <summary>
	/// The ui parent of the panel where we ask for confirmation to abandon the quest.
	/// </summary>
	[SerializeField]
	GameObject abandonQuestPanel;

	/// <summary>
	/// The ui button which shows the confirm to abandon quest panel.
	/// </summary>
	[SerializeField]
	Button abandonQuestButton;

	/// <summary>
	/// The ui button which actually abandons quest.
	/// </summary>
	[SerializeField]
	Button confirmAbandonButton;

	/// <summary>
	/// The ui button which hides the confirm to abandon quest panel.
	/// </summary>
	[SerializeField]
	Button cancelAbandonButton;

	/// <summary>
	/// The ui element which displays the info of the quest.
	/// </summary>
	public GameObject questDisplay;

	/// <summary>
	/// The ui text which displays the time when the next quest can be obtained on the timer.
	/// </summary>
	[SerializeField]
	Text timer;

	/// <summary>
	/// the ui element which displays the timer for next quest being active.
	/// </summary>
	public GameObject questWaitTimer;

	/// <summary>
	/// The ui element which displays the rewards of the quest when it is completed.
	/// </summary>
	public GameObject questRewardsDisplay;

	/// <summary>
	/// The abandon quest tween.
	/// </summary>
	DOTweenAnimation abandonQuestTween;

	/// <summary>
	/// True when the panel where we confirm quest abandon is showing.
	/// </summary>
	bool abandonPanelActive;

	/// <summary>
	/// The watched quest in the ui.
	/// </summary>
	Quest quest;

	/// <summary>
	/// Flag which checks whether the quest is claimable or not, based on the player's progress.
	/// </summary>
	bool claimable;

	/// <summary>
	/// The wait time for next quest. This value is not saved and is updated exclusively when player dies in game. 
	/// Wait time is increased based on the elapsed time.
	/// </summary>
	public float waitTimeForNextQuest;

    /// <summary>
    /// These callbacks are assigned by the owner of this panel. Each one receives this instance so
    /// a single handler can serve several quest slots.
    /// </summary>
    public Action<QuestObjectiveUIErik> OnAbandoned;

    public Action<QuestObjectiveUIErik> OnTimerGoing;

     public Action<QuestObjectiveUIErik> SaveTimers; 

    public Action<QuestObjectiveUIErik> SetTimers;

    public Action<QuestObjectiveUIErik> CheckTimers;
	#region MonoBehaviour Methods
	/// <summary>
	/// Sets the quest.
	/// </summary>
	/// <param name="_claimable">If set to <c>true</c>.</param>
	public void SetQuest(bool _claimable)
	{
		// Restores the quest and reward views and hides the wait timer, so calling this also ends
		// the cooldown display.
		SetTimerUnActive();

		//store claimable flag
		claimable = _claimable;

        // start with the abandon quest panel NOT active
        abandonQuestTween = abandonQuestPanel.GetComponent<DOTweenAnimation>();
        // The panel starts hidden to match abandonPanelActive = false below. The toggle assumes
        // the flag and the panel state agree.
        abandonQuestPanel.SetActive(false);

        // confirm abandon quest button
        confirmAbandonButton.onClick.RemoveAllListeners();
        // Listeners are cleared before adding because SetQuest runs again when the cooldown ends.
        // Otherwise each click would fire its handler once per call.
        confirmAbandonButton.onClick.AddListener(OnConfirmAbandonQuest);

        // cancel abandon quest button
        cancelAbandonButton.onClick.RemoveAllListeners();
        cancelAbandonButton.onClick.AddListener(OnToggleAbandonQuestPanel);
		
		// start with the abandon panel not active
		abandonPanelActive = false;
		
		// by default abandon quest button toggles the abandon quest panel on and off
		abandonQuestButton.onClick.RemoveAllListeners();
		abandonQuestButton.onClick.AddListener(OnToggleAbandonQuestPanel);
	}

	/// <summary>
	/// Claim reward button click callback.
	/// </summary>
	public void Claim()
	{
		if (OnClaim != null)
		{
            OnClaim();
		}
		
		// claim quest from QuestManager
		QuestManager.ClaimQuest(quest, transform.position, LocationID.None);
	}
	#endregion

	/// <summary>
	/// Raises the toggle abandon quest panel event.
	/// </summary>
	void OnToggleAbandonQuestPanel()
	{
		// toggle panel state between true or false
		abandonPanelActive = !abandonPanelActive;

        // activate the confirm abandon quest panel
        if (abandonPanelActive == false)
        {
            abandonQuestPanel.SetActive(false);
        }
        else
        {
            abandonQuestPanel.SetActive(true);
            // Rewinding first makes the show animation restart from its beginning every time the
            // panel opens.
            abandonQuestTween.DORewind();
            abandonQuestTween.DOPlayForward();
        }
	}

	/// <summary>
	/// Callback to abandon the quest.
	/// </summary>
	void OnConfirmAbandonQuest()
	{
		// always remove panel
		abandonPanelActive = false;
		abandonQuestPanel.SetActive(false);

        // With no quest set, only the OnAbandoned callback runs.
        if (quest != null)
        {
            QuestManager.AbandonQuest(quest);
        }

        if (OnAbandoned != null) 
        {
            OnAbandoned(this);
        }
	}

    /// <summary>
    /// The countdown advances only while an owner has hooked OnTimerGoing. UpdateTimer clears the
    /// hook when the wait runs out.
    /// </summary>
    void Update()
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
    /// timePassed is in seconds, the same unit that GetTime formats.
    /// </summary>
    public void UpdateTimer(float timePassed)
    {
        waitTimeForNextQuest -= timePassed;

        // Once the wait drops below zero, the per-frame hook is removed and the quest view comes
        // back as claimable.
        if (waitTimeForNextQuest < 0)
        {
            OnTimerGoing = null;
            SetQuest(true);
        }

        timer.text = GetTime();
    }

	#region Quest Timers save
	public void OnSetTimers()
	{
		if(SetTimers != null)
		{
			SetTimers(this); 
		}
	}

	public void OnSaveQuestTimers()
	{
		if (SaveTimers != null) 
		{
			SaveTimers (this); 
		}
	}

	public void SaveQuestTimers(int i)
	{
		// The key is the object name plus the slot index, so same-named slots need distinct
		// indices. For example, "Quest" with index 2 gives "Quest2" and "LastDayQuest2".
		SecurePlayerPrefs.SetFloat(this.gameObject.name + i.ToString(), this.waitTimeForNextQuest);
		SaveCurrentTimne (i);
	}

	void SaveCurrentTimne(int i)
	{
		// The save moment is stored as separate calendar parts so that CheckDailyTimers can
		// measure offline time on the next load.
		SecurePlayerPrefs.SetInt("Lastyear" + this.gameObject.name + i.ToString(), System.DateTime.Now.Year);
		SecurePlayerPrefs.SetInt("LastDay" + this.gameObject.name + i.ToString(), System.DateTime.Now.DayOfYear);
		SecurePlayerPrefs.SetInt("LastHour" + this.gameObject.name + i.ToString(), System.DateTime.Now.Hour);
		SecurePlayerPrefs.SetInt("LastMinute" + this.gameObject.name + i.ToString(), System.DateTime.Now.Minute);
		SecurePlayerPrefs.SetInt("LastSecond" + this.gameObject.name + i.ToString(), System.DateTime.Now.Second);
	}

	public void SetQuestTimers(int i)
	{
		// A missing key returns 0, so only a saved positive wait brings the timer back.
		// CheckTimers runs before SetTimerActive, so any offline time it subtracts is already
		// applied when the timer is shown.
		if (SecurePlayerPrefs.GetFloat(this.gameObject.name + i.ToString(), 0f) > 0) 
		{
			this.waitTimeForNextQuest = SecurePlayerPrefs.GetFloat (this.gameObject.name + i.ToString(), 0f);
            if (CheckTimers != null)
            {
                CheckTimers(this);
            }
			SetTimerActive(waitTimeForNextQuest);
		}
	}

	public void CheckDailyTimers(int i)
	{

		// Each part may be negative; summing them into one total cancels the borrow. For example,
		// saved 10:58:00 and now 11:05:00 gives hours 1 and minutes -53, so (1*60-53)*60 = 420 s.
		int years = GetYearsPassed (i);
		int days = GetDaysPassed (i);
		int hours = GetHoursPassed (i);
		int minutes = GetMinutesPassed (i);
		int seconds = GetSecondsPassed (i);		

		if (this.waitTimeForNextQuest > 0) 
		{
			// A year counts as 365 days here.
			int elapsedSeconds = (((years * 365 + days) * 24 + hours) * 60 + minutes) * 60 + seconds;

			// A zero or negative total, as when the clock went backwards, leaves the wait
			// unchanged.
			if (elapsedSeconds > 0)
			{
				this.waitTimeForNextQuest -= elapsedSeconds;
			}
		}
	}

	string GetTime()
	{
		// Formats HH:MM:SS with fractions truncated, and hours are not wrapped at 24. For example,
		// 3725 s gives "01:02:05".
		return GetHours ((int)this.waitTimeForNextQuest) + ":" + GetMinutes ((int)this.waitTimeForNextQuest) + ":" + GetSeconds ((int)this.waitTimeForNextQuest);
	}

	string GetHours(int seconds)
	{
		if (seconds / 3600 < 10) 
		{
			return "0" + (seconds / 3600).ToString();
		} 
		else 
		{
			return (seconds / 3600).ToString();
		}
	}

	string GetMinutes(int seconds)
	{
		if ((seconds / 60) % 60 < 10) 
		{
			return "0" + ((seconds / 60) % 60).ToString();
		} 
		else 
		{
			return ((seconds / 60) % 60).ToString();
		}
	}

	string GetSeconds(int seconds)
	{
		if (seconds % 60 < 10) 
		{
			return "0" + (seconds % 60).ToString();
		} 
		else 
		{
			return (seconds % 60).ToString();
		}
	}

	int GetYearsPassed(int i)
	{
		int years = System.DateTime.Now.Year;
		// With nothing saved, the default of 0 makes the difference equal to the full current
		// value.
		years = years - SecurePlayerPrefs.GetInt ("Lastyear" + this.gameObject.name + i.ToString(), 0);
		return years;
	}

	int GetDaysPassed(int i)
	{
		int days = System.DateTime.Now.DayOfYear;
		days = days - SecurePlayerPrefs.GetInt ("LastDay" + this.gameObject.name + i.ToString(), 0);
		return days;
	}

	int GetHoursPassed(int i)
	{
		int hours = System.DateTime.Now.Hour;
		hours = hours - SecurePlayerPrefs.GetInt ("LastHour" + this.gameObject.name + i.ToString(), 0);
		return hours;
	}

	int GetMinutesPassed(int i)
	{
		int minutes = System.DateTime.Now.Minute;
		minutes = minutes - SecurePlayerPrefs.GetInt("LastMinute" + this.gameObject.name + i.ToString(), 0);
		return minutes;
	}
	int GetSecondsPassed(int i)
	{
		int seconds = System.DateTime.Now.Second;
		seconds = seconds - SecurePlayerPrefs.GetInt ("LastSecond" + this.gameObject.name + i.ToString(), 0);
		return seconds;
	}
	#endregion
}
