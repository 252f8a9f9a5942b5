/*
 * Runs a daily login reward track. It loads and saves progress as JSON in SecurePlayerPrefs,
 * unlocks at most one Locked reward each time the stored unlock time has passed, and generates a
 * new set once every entry is collected. Awake builds MaxDays prefab tiles plus
 * FinalCollectButton, and OnEnable refreshes them through UpdateUI, which first calls
 * CheckRewardsState. A click on an unlocked tile waits 0.6 s and hands the reward to
 * DailyRewardsData.ClaimReward; its callback refreshes the UI and may close the menu. _saveData,
 * _needsASave, _showNewRewardsFx and _effectWaitButton carry state between these steps.
 */
using System;
using System.Runtime.Serialization;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Analytics;
using WelbeVel.Serialize;
using WelbeVel.TimeTools;
using WelbeVel.UI;

namespace WelbeVel.DailyReward
{
    public class DailyRewardsUI : MonoBehaviour
    {
        public DailyRewardsData DailyRewardsData;

        [Space]
        public DailyRewardCollectButton CollectButtonPrefab;
        public Transform SpawnParent;

        [Space]
        public DailyRewardCollectButton FinalCollectButton;
        public Text DaysCountDown;
        public GameObject DaysCountDownObject;

        [Space]
        public ScrollRect ScrollRect;

        [MenuName]
        public string DailyRewardMenuName;

        public bool CloseWindowAfterClaim;
        protected RewardsSaveData _saveData;
        protected DailyRewardCollectButton[] _collectButtons;
        protected bool _showNewRewardsFx;
        protected bool _needsASave;
        protected Tween _closeWindow;

        protected int _effectWaitButton = -1;

        [Header("Localization"), TermsPopup]
        public string DaysToGoLocalization = "Daily Rewards/DaysToGo";

        [TermsPopup]
        public string DayToGoLocalization = "Daily Rewards/DayToGo";

        [Header("Settings")]
        public int MaxDays = 5;

        protected void Awake()
        {
            CreateButtons();
        }

        protected void OnEnable()
        {
            UpdateUI(true);
        }

        protected void OnDisable()
        {
            if (_closeWindow != null)
            {
                _closeWindow.Kill();
            }
        }

        /// <summary>
        /// return true if state contains a unlocked reward.
        /// </summary>
        public bool CheckRewardsState()
        {
            if (_saveData == null)
            {
                Load();
            }

            if (_saveData.GenerateRewards == null)
            {
                // A set holds MaxDays + 1 rewards, one per tile, with the last one for
                // FinalCollectButton.
                _saveData.GenerateRewards = DailyRewardsData.GenerateRewards(_saveData.Day, MaxDays + 1);
            }

            bool allCollected = true;
            bool canUnlockReward, canUnlockNextReward;
            bool anyRewardUnlocked = false;
            // Both flags are true only when the stored unlock time is already past. A fresh save
            // has LastUnlockTime 0, so the first call can unlock the first Locked reward right
            // away.
            canUnlockReward = canUnlockNextReward = _saveData.LastUnlockTime < ProtectedTime.GetUTCTime().Ticks;

            // unlock reward if it is time.
            for (int i = 0; i < _saveData.GenerateRewards.Length; i++)
            {
                // finished an loop? (Is all collectd?)
                if (_saveData.GenerateRewards[i].State != RewardState.Collected)
                {
                    allCollected = false;
                }

                // canUnlockReward drops to false after the first hit, so each call moves at most
                // one reward, the earliest in array order, from Locked to UnLocked.
                if (canUnlockReward && _saveData.GenerateRewards[i].State == RewardState.Locked)
                {
                    canUnlockReward = false;
                    _saveData.GenerateRewards[i].State = RewardState.UnLocked;
                }

                if (_saveData.GenerateRewards[i].State == RewardState.UnLocked)
                {
                    anyRewardUnlocked = true;
                }
            }

            if (allCollected)
            {
                // Every reward was Collected. The cycle start advances by the track length: with
                // MaxDays 5, Day 0 becomes 6 and the tiles show days 7 to 12. A fresh set is
                // generated and flagged for saving and for the glow effect.
                _saveData.Day += MaxDays + 1;
                _saveData.GenerateRewards = DailyRewardsData.GenerateRewards(_saveData.Day, MaxDays + 1);
                canUnlockNextReward = true;
                _needsASave = true;
                _showNewRewardsFx = true;

                // unlock first element if needed.
                for (int i = 0; i < _saveData.GenerateRewards.Length; i++)
                {
                    // The collected set had nothing Locked, so canUnlockReward is still true if
                    // the timer had passed, and the first Locked reward of the new set opens at
                    // once.
                    if (canUnlockReward && _saveData.GenerateRewards[i].State == RewardState.Locked)
                    {
                        canUnlockReward = false;
                        _saveData.GenerateRewards[i].State = RewardState.UnLocked;
                        anyRewardUnlocked = true;
                        break;
                    }
                }
            }

            if (canUnlockNextReward)
            {
                // The next unlock is set one day after the current UTC time whenever the timer had
                // passed or a new cycle started.
                _saveData.LastUnlockTime = ProtectedTime.GetUTCTime().AddDays(1).Ticks;
                _needsASave = true;
            }

            if (_needsASave)
            {
                Save();
            }

            return anyRewardUnlocked;
        }

        protected void SetDaysCountDown(int index)
        {
            if (DaysCountDown != null)
            {
                // The singular term is used when index is below 1. The countdown object is shown
                // only when at least one reward is still Locked.
                DaysCountDown.text = index + " " + ScriptLocalization.Get(index < 1 ? DayToGoLocalization : DaysToGoLocalization);
            }

            if (DaysCountDownObject != null)
            {
                DaysCountDownObject.SetActive(index > 0);
            }
        }

        protected virtual void CreateButtons()
        {
            // One slot per generated reward. UpdateUI indexes GenerateRewards by tile index, so
            // the set must have at least MaxDays + 1 entries.
            _collectButtons = new DailyRewardCollectButton[MaxDays + 1];
            // create buttons

            for (int i = 0; i < MaxDays; i++)
            {
                _collectButtons[i] = Instantiate(CollectButtonPrefab, SpawnParent);
                SetupButton(i);
            }

            _collectButtons[MaxDays] = FinalCollectButton;
            SetupButton(MaxDays);
        }

        protected void SetupButton(int index)
        {
            _collectButtons[index].ButtonIndex = index;
            var tempInt = index;
            // Copying the index keeps each click handler bound to its own tile.
            _collectButtons[index].OnClick += () => { OnCollectButtonClick(tempInt); };
        }

        protected void UpdateUI(bool focusScrollRect = false)
        {
            CheckRewardsState();

            int counter = 1;
            int daysForNextReward = 0;

            // update buttons
            for (int i = 0; i < _collectButtons.Length; i++)
            {
                // A tile whose claim is still in progress is left untouched until the claim
                // callback clears _effectWaitButton and refreshes again.
                if (_effectWaitButton == i)
                {
                    continue;
                }

                var saveData = _saveData.GenerateRewards[i];
                var reward = DailyRewardsData.GetReward(saveData);
                var collectButton = _collectButtons[i];

                collectButton.SetDay(_saveData.Day + i + 1);
                // counter counts only uncollected tiles. With tiles Collected, Collected,
                // UnLocked, the unlocked tile gets 1 × 0.8 = 0.8 s, and the next Locked tile would
                // get 1.6 s.
                collectButton.UnlockDelay = counter * 0.8f;
                collectButton.SetIcon(reward.GetIcon(saveData), reward.ImageScale);
                collectButton.SetItemAmountText(reward.GetItemAmount(saveData));
                collectButton.SetName(reward.GetName(saveData));
                collectButton.Setstate(saveData.State);

                if (_showNewRewardsFx)
                {
                    collectButton.PlayGlowEffect();
                }

                if (focusScrollRect && saveData.State == RewardState.UnLocked)
                {
                    FocusScrollRect(collectButton.transform as RectTransform);
                    focusScrollRect = false;
                }

                if (saveData.State != RewardState.Collected)
                {
                    counter++;
                }

                if (saveData.State == RewardState.Locked)
                {
                    daysForNextReward++;
                }
            }

            SetDaysCountDown(daysForNextReward);
            _showNewRewardsFx = false;
        }

        public void FocusScrollRect(RectTransform item)
        {
            if (ScrollRect == null || ScrollRect.content == null || item == null)
            {
                return;
            }
        }

        #region Data

        public void Load()
        {
            // Reads progress from the "DailyRewardsUI" key; if deserialization yields null, a new
            // record with Day 0 and LastUnlockTime 0 is used.
            _saveData = SerializeToString.JsonDeserializeFromString<RewardsSaveData>(SecurePlayerPrefs.GetString("DailyRewardsUI", string.Empty)) ?? new RewardsSaveData();
        }

        public void Save()
        {
            SecurePlayerPrefs.SetString("DailyRewardsUI", SerializeToString.JsonSerializeToString(_saveData));
            SecurePlayerPrefs.Save();
            _needsASave = false;
        }

        #endregion Data

        protected void OnCollectButtonClick(int index)
        {
            var rewardSaveData = _saveData.GenerateRewards[index];
            var collectButton = _collectButtons[index];
            RewardBase reward = DailyRewardsData.GetReward(rewardSaveData);

            if (rewardSaveData.State == RewardState.UnLocked)
            {
                _needsASave = true;
                // The claim starts 0.6 s later in unscaled time, while _effectWaitButton keeps
                // UpdateUI from refreshing this tile until the claim's callback runs.
                DOVirtual.DelayedCall(0.6f, () =>
                {
                    DailyRewardsData.ClaimReward(rewardSaveData, collectButton.Icon.transform.position, () =>
                     {
                         _effectWaitButton = -1;
                         UpdateUI();
                         TryToCloseWindow();
                     });
                }, true).SetUpdate(true);

                _effectWaitButton = index;
                // The event name uses the cycle start Day, not the day shown on the tile; for
                // example, Day 6 and a reward named Gems give "DailyLogin_Day_6_ItemName_Gems".
                AnalyticsManager.CreateEvent("DailyLogin_Day_" + _saveData.Day + "_ItemName_" + reward.GetName(rewardSaveData), null);
            }
        }

        protected void TryToCloseWindow()
        {
            if (!CloseWindowAfterClaim)
            {
                return;
            }

            bool canClose = true;
            // Loops over every generated reward.
            for (int i = 0; i < _saveData.GenerateRewards.Length; i++)
            {
                // Any reward still waiting to be claimed keeps the window open.
                if (_saveData.GenerateRewards[i].State == RewardState.UnLocked)
                {
                    canClose = false;
                }
            }

            if (canClose)
            {
                // Closes the menu 1.5 s later in unscaled time; OnDisable kills this tween if the
                // panel is disabled first.
                _closeWindow = DOVirtual.DelayedCall(1.5f, () =>
                {
                    MenuManager.Instance.CloseMenu(DailyRewardMenuName);
                }, true).SetUpdate(true);
            }
        }

        #region SaveData

        [Serializable, DataContract]
        public class RewardsSaveData
        {
            [DataMember]
            public GeneratedRewardSaveData[] GenerateRewards;

            [DataMember]
            public int Day;

            [DataMember]
            public long LastUnlockTime;
        }

        #endregion
    }
}
