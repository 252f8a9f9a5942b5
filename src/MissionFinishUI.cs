/*
 * Runs the end-of-combat screen. On enable it applies the outcome chosen by FailType to the
 * account: loot, gold, quest progress, experience and dynamic difficulty. It then fills the result
 * panels and pauses the game with Time.timeScale 0, which is why every tween here runs on unscaled
 * time through SetUpdate(true). The buttons go through VideoAdHandler: a watched video either
 * doubles the gold reward in place or loads the menu, possibly saving convoy ally health, dropping
 * inventory after a loss or suppressing the next advertisement.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using DG.Tweening;
using WelbeVel;
using WelbeVel.Utility;
using WelbeVel.Quests;
using WelbeVel.Analytics;
using WelbeVel.Ads;
using WelbeVel.UI;
using Facebook;

public class MissionFinishUI: MonoBehaviour {

	/// <summary>
	/// One row of counters; SetBarStats and PulseEffect skip any reference left null. The Current
	/// counts hold the displayed value that tweens start from and write back to.
	/// </summary>
	[System.Serializable]
	public class StatsBar {
		public Text CashText;
		public Transform CashObject;
		public Text GoldText;
		public Transform GoldObject;
		public CanvasGroup CanvasGroup;

		[HideInInspector]
		public float CurrentCashCount;
		[HideInInspector]
		public float CurrentGoldCount;
	}

    public enum eFailType { Failed, Complete }
    [Space]
    public eFailType FailType;

    [Space]
    public UIButton RewardVideo;
    public GameObject RewardVideoDisabled;

    public GameObject MissionStats;
    public StatsBar CurrentCurrency;
    public StatsBar Reward;
    public StatsBar CrewLost;

    [Header("Produce")]
    public GameObject SlotPrefab;
    public Transform Container;

    public GameObject LootBar;

    /// <summary>
    /// Enemy read in OnEnable; SetEndScreenResult and RewardVideoComplete later read its gold
    /// reward.
    /// </summary>
    private MissionMap.EnemyShipData curData;
    private InventoryItem[] rewards;
    private List<InventorySlot> slots;
    protected List<Tween> _tweenPool = new List<Tween>();

    /// <summary>
    /// Duration of each counter tween in seconds, and also the delay before the balance pulse after
    /// a rewarded video.
    /// </summary>
    public float Speed = 1f;
    public int GoldReward = 2;

    #region MonoBehaviour Functions
    
    /// <summary>
    /// Applies rewards and difficulty changes on every enable. The account changes before any UI is
    /// set, so the balance shown below already includes the gold just won.
    /// </summary>
    void OnEnable() {
        Account _account = Singleton<Account>.Instance;
        
        curData = PlayerData.CurrentEnemy;
        // With no current enemy nothing is applied, yet the panel is still filled and the game
        // still pauses.
        if(curData != null) {
            switch(FailType) {
                case eFailType.Complete:
                    rewards = EventManager.RequestObtainedLoot();
                    if(curData.GoldReward != null) {
                        _account.HardCurrency += (int)curData.GoldReward.Amount;
                    }
                    if(rewards != null) {
                        for(int i = 0; i < rewards.Length; i++) {
                            _account.AddInventoryItem(InventoryType.ShipInventory, rewards[i]);
                        }
                    }

                    QuestManager.HandleProgression(curData.Faction, 1);

                    AnalyticsManager.CreateEvent("Combat Complete", "Level " + curData.Level);
                    if(curData.IsMainQuest) {
                        AnalyticsManager.CreateEvent("Quests", "Completed Main Quest " + _account.CurrentMainQuestIndex);
                        // The map unlocked uses the index before the increment: finishing main
                        // quest 3 adds TreasureID 3 and moves the index to 4.
                        _account.ActiveTreasureMaps.Property.Add((TreasureID)_account.CurrentMainQuestIndex);
                        _account.CurrentMainQuestIndex++;
                        HubEvents.QuestCompleted();

                        _account.GainExperience((int)WelbeVel.Quests.QuestManager.MainQuest.Experience);

                        SecurePlayerPrefs.SetInt("AcceptedMainQuest", 0);

                        QuestManager.ClearMainQuest();
                    } else if(curData.IsStoryQuest) {
                        AnalyticsManager.CreateEvent("Quests", "Completed Story Quest " + _account.CurrentStoryQuestIndex);
                        _account.CurrentStoryQuestIndex++;
                        
                        _account.GainExperience((int)WelbeVel.Quests.QuestManager.StoryQuest.Experience);
                        HubEvents.QuestCompleted();
                        QuestManager.CheckStoryQuest();
                    } else {
                        // Only regular, non-quest wins raise the rating counter that RateScreen
                        // compares against 3.
                        PlayerPrefs.SetInt("AskToRate", PlayerPrefs.GetInt("AskToRate", 0) + 1);
                        _account.GainExperience(curData.Experience);

                        // A win after losses resets the modifier to 2 but adds only 1 to
                        // difficulty, since the modifier is applied only on losses. Example:
                        // modifier -3 becomes 2, and difficulty rises by 1.
                        if(_account.DynamicDifficultyModifier < 0) {
                            _account.DynamicDifficultyModifier = 2;
                        }
                        _account.DynamicDifficulty += 1;
                    }
                    break;
                case eFailType.Failed:
                    AnalyticsManager.CreateEvent("Combat Failed", "Level " + curData.Level);
                    if(curData.IsStoryQuest) {
                        // Failing one of the first three story quests returns to the mission map
                        // at once, skipping the panel setup, the health update and the pause
                        // below.
                        if(QuestManager.StoryQuest.StoryQuestID == StoryQuestID.StoryQuest1 ||
                          QuestManager.StoryQuest.StoryQuestID == StoryQuestID.StoryQuest2 ||
                          QuestManager.StoryQuest.StoryQuestID == StoryQuestID.StoryQuest3) {
                            Singleton<LoadInScenes>.Instance.LoadMissionMap();
                            return;
                        }
                    }
                    // Main quest losses leave difficulty alone. Otherwise a loss after wins flips
                    // the modifier to -2, and each further loss lowers it by one before it is
                    // added. From 2, three losses give -2, -3 and -4, lowering difficulty by 9;
                    // from 0, the first loss gives -1.
                    if(!curData.IsMainQuest) {

                        if(_account.DynamicDifficultyModifier > 0) {
                            _account.DynamicDifficultyModifier = -2;
                        } else {
                            _account.DynamicDifficultyModifier -= 1;
                        }

                        _account.DynamicDifficulty += _account.DynamicDifficultyModifier;
                    }
                    break;
            }
        }
        
        CurrentCurrency.GoldText.text = _account.HardCurrency.ToString();

        CurrentCurrency.CurrentGoldCount = _account.HardCurrency;

        SetEndScreenResult();
        // Health carried out of combat is stored as a fraction: a loss leaves 0.1, and a win keeps
        // CurrentHealth01.
        PlayerHealth playerHealth = FindObjectOfType<PlayerHealth>();
        float remainingHealth = playerHealth.CurrentHealth01 - PlayerData.GetHealthModifier();
        if(FailType == eFailType.Failed) {
            PlayerData.SetHealthModifier(0.1f);
        } else {
            PlayerData.SetHealthModifier(playerHealth.CurrentHealth01);
        }

        Time.timeScale = 0f;
        AnalyticsManager.CreateScreen("End Result");
    }

    protected void Awake() {
        if(RewardVideo != null) {
            RewardVideo.onClick.AddListener(OnClick);
        }
    }
    
    #endregion

    protected virtual void SetEndScreenResult() {
        switch(FailType) {
            case eFailType.Complete:
                // Without an enemy the stats panel is hidden, while loot slots can still be built
                // from rewards.
                if(curData == null) {
                    if(MissionStats != null) {
                        MissionStats.SetActive(false);
                    }
                } else {
                    Reward.GoldText.text = "+" + curData.GoldReward.Amount.ToString();

                    Reward.CurrentGoldCount = curData.GoldReward.Amount;
                }

                if(rewards != null) {
                    int _count = rewards.Length;

                    for(int i = 0; i < _count; i++) {
                        // None entries get no slot, yet LootBar visibility below uses the full
                        // array length, None entries included.
                        if(rewards[i].Type == ItemType.None) {
                            continue;
                        }

                        // SetParent keeps the world transform by default, which can alter the
                        // local scale, hence the reset to one.
                        Transform _slot = Instantiate(SlotPrefab).transform;
                        _slot.SetParent(Container);
                        _slot.localScale = Vector3.one;
                        InventorySlot slot = _slot.GetComponent<InventorySlot>();
                        slot.Initialize(rewards[i], 0);
                    }

                    LootBar.SetActive(_count > 0);
                } else {
                    LootBar.SetActive(false);
                }

                EventManager.MissionWon();
                
                break;
            case eFailType.Failed:
                if(LootBar != null) {
                    LootBar.SetActive(false);
                }

                EventManager.MissionLost();
                break;
        }
    }

    /// <summary>
    /// Tweens a bar's cash and gold counters from their current values to the targets over Speed
    /// seconds after delay. Each step writes the rounded value to the text and back into the bar,
    /// so a later call continues from there. invert changes only the cash prefix to '- '. With
    /// fade, the group snaps to alpha 0 and fades in over 0.5 seconds. Example: gold from 0 to 250
    /// reads '+ 0' rising to '+ 250'.
    /// </summary>
    protected void SetBarStats(StatsBar statsBar, float delay, float cash = 0, float gold = 0, bool invert = false, bool fade = true) {
        Tween _tween;
        if(statsBar.CashText != null) {
            _tween = DOVirtual.Float(statsBar.CurrentCashCount, cash, Speed, (a) => {
                statsBar.CurrentCashCount = a;
                statsBar.CashText.text = (invert ? "- " : "+ ") + Mathf.Round(a).ToString();
            }).SetUpdate(true).SetDelay(delay);
            _tweenPool.Add( _tween );
        }

        if(statsBar.GoldText != null) {
            _tween = DOVirtual.Float(statsBar.CurrentGoldCount, gold, Speed, (a) => {
                statsBar.CurrentGoldCount = a;
                statsBar.GoldText.text = "+ " + Mathf.Round(a).ToString();
            }).SetUpdate(true).SetDelay(delay);
            _tweenPool.Add( _tween );
        }

        if(statsBar.CanvasGroup != null && fade) {
            statsBar.CanvasGroup.alpha = 0;
            statsBar.CanvasGroup.DOFade(1, 0.5f).SetDelay(delay).SetUpdate(true);
        }
    }

    /// <summary>
    /// Pops a counter to a new value: its text first shows the stored count, then switches to the
    /// new value when the punch starts after delay. A counter is skipped if its object is missing
    /// or its value is unchanged, and the stored count is not updated. Example: stored gold 40 and
    /// new value 80 show '+40', then '80' at the pop.
    /// </summary>
    protected void PulseEffect(StatsBar CurrentCurrency, int newCashCurrency, int newGoldCurrency, float delay) {
        Tween _tween;
        if(CurrentCurrency.CashObject != null && newCashCurrency != CurrentCurrency.CurrentCashCount) {
            if(CurrentCurrency.CashText != null) {
                CurrentCurrency.CashText.text = CurrentCurrency.CurrentCashCount.ToString();
            }

            _tween = CurrentCurrency.CashObject.DOPunchScale(new Vector3(0.4f, 0.4f, 0.4f), 0.6f, 5, 1)
                .SetDelay(delay).SetUpdate(true).OnStart(() => {
                    if(CurrentCurrency.CashText != null) {
                        CurrentCurrency.CashText.text = newCashCurrency.ToString();
                    }
            });
            _tweenPool.Add( _tween );
        }

        if(CurrentCurrency.GoldObject != null && newGoldCurrency != CurrentCurrency.CurrentGoldCount) {
            if(CurrentCurrency.GoldText != null) {
                CurrentCurrency.GoldText.text = "+" + CurrentCurrency.CurrentGoldCount.ToString();
            }

            _tween = CurrentCurrency.GoldObject.DOPunchScale(new Vector3(0.4f, 0.4f, 0.4f), 0.6f, 5, 1)
                .SetDelay(delay).SetUpdate(true).OnStart(() => {
                    if(CurrentCurrency.GoldText != null) {
                        CurrentCurrency.GoldText.text = newGoldCurrency.ToString();
                    }
            });
            _tweenPool.Add( _tween );
        }
    }

    protected void OnClick() {
        AnalyticsManager.CreateEvent("VideoRewards", "Watch Double Reward after Win");
        VideoAdHandler.ShowRewardVideo(RewardVideoComplete);
    }

    public void KillAllTweens() {
        foreach(Tween _tween in _tweenPool) {
            if(_tween != null) {
                _tween.Kill();
            }
        }
        _tweenPool.Clear();
    }

    /// <summary>
    /// Credits the gold reward a second time, then pulses the reward row to double the amount and,
    /// Speed seconds later, the balance row to the new total. Example: a reward of 40 and a balance
    /// of 140 give a balance of 180, with the reward shown as 80. The button is then disabled and
    /// the next advertisement suppressed.
    /// </summary>
    protected virtual void RewardVideoComplete() {
        Singleton<Account>.Instance.HardCurrency += (int)curData.GoldReward.Amount;

        PulseEffect(Reward, 0, (int)(curData.GoldReward.Amount * 2), 0);
        PulseEffect(CurrentCurrency, 0, Singleton<Account>.Instance.HardCurrency, Speed);

        RewardVideo.Interactable = false;
        RewardVideoDisabled.SetActive(true);

        Singleton<LoadInScenes>.Instance.ShowAdvertisement = false;

        AnalyticsManager.CreateEvent("VideoRewards", "Complete Double Reward after Win");
    }

    public void OnPortClick() {
        AnalyticsManager.CreateEvent("VideoRewards", "Watch Fast Travel");
        VideoAdHandler.ShowRewardVideo(GoToPort);
    }

    /// <summary>
    /// A convoy settlement quest saves ally health before the menu loads. After a loss the account
    /// drops its inventory; after a win the next advertisement is suppressed.
    /// </summary>
    public void GoToPort() {
        var quest = QuestManager.GetCurrentSettlementQuestData();
        if(quest != null) {
            var c = quest.QuestData as SettlementQuestMissionData;
            if(c != null) {
                // The comparison is exact, so types derived from SettlementConvoyQuest do not save
                // ally health.
                if(c.SettlementQuestData.GetType() == typeof(SettlementConvoyQuest)) {
                    EventManager.SaveAllyHealth();
                }
            }
        }

        if(FailType == eFailType.Failed) {
             Singleton<Account>.Instance.DropInventoryOnDeath();
        } else {
            Singleton<LoadInScenes>.Instance.ShowAdvertisement = false;
            AnalyticsManager.CreateEvent("VideoRewards", "Complete Fast Travel");
        }
        
        Singleton<LoadInScenes>.Instance.LoadMenu();
    }

    public void OnKeepCargoClick() {
        AnalyticsManager.CreateEvent("VideoRewards", "Watch Keep Cargo after Death");
        VideoAdHandler.ShowRewardVideo(KeepCargo);
    }

    /// <summary>
    /// Matches the loss exit of GoToPort without DropInventoryOnDeath, which is what keeps the
    /// cargo; it also suppresses the next advertisement.
    /// </summary>
    void KeepCargo() {
        var quest = QuestManager.GetCurrentSettlementQuestData();
        if(quest != null) {
            var c = quest.QuestData as SettlementQuestMissionData;
            if(c != null) {
                if(c.SettlementQuestData.GetType() == typeof(SettlementConvoyQuest)) {
                    EventManager.SaveAllyHealth();
                }
            }
        }
        AnalyticsManager.CreateEvent("VideoRewards", "Complete Keep Cargo after Death");
        
        Singleton<LoadInScenes>.Instance.ShowAdvertisement = false;
        Singleton<LoadInScenes>.Instance.LoadMenu();
    }
}
