/*
 * A UI row for a governor quest. Callers push title, objective, state and rank strings through
 * setters, then UpdateText copies them into the Text fields and colors state and rank red or green
 * unless the quest is Finished. SetState looks up per-state colors and alpha in QuestStateInfos
 * and decides whether the button can be clicked. Pressing the button shows ButtonClick styling
 * without changing CurrentState, and releasing it restores the styling of CurrentState. Reward
 * slots are filled from quest rewards or treasure chest entries, and PlayClaimFx runs a flash, a
 * sound and an optional switch to Finished.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.UI;
using WelbeVel.MiniGames.Treasury;
using WelbeVel.Audio;
using DG.Tweening;

namespace WelbeVel.Quests
{
    public class GovernorQuestItem : MonoBehaviour
    {
        /// <summary>
        /// ButtonClick is a short-lived press look that is applied without being stored. Available,
        /// ButtonClick and Claim are the only states in which the button can be clicked.
        /// </summary>
        public enum GovernorQuestState { Available, Active, InActive, Finished, ButtonClick, Claim }

        [Header("Quest UI")]
        public Image BackGroundImage;
        public Image TitleBackGroundImage;
        public Image MissionIconImage;
        [Space]
        public Text TitleText;
        public Text ObjectiveText;
        public Text StateText;
        public Text StateInfoText;
        public Text RankText;
        [Space]
        public UIButton QuestButton;

        [Header("Treasure UI")]
        public TreasureUIInfo[] TreasureUI;
        public CanvasGroup TreasureCanvasGroup;

        [Header("State")]
        public QuestStateInfo[] QuestStateInfos;
        public Sprite IconNormal;
        public Sprite IconLocked;
        public Sprite IconComplete;

        [Header("Claim fx")]
        public Image ClaimFxImage;
        public AudioClip ClaimAudioClip;

        /// <summary>
        /// Text plus a flag that makes UpdateText color it red or green.
        /// </summary>
        protected struct TextData
        {
            public string Value;
            public bool IsRed;
        }
        /// <summary>
        /// Cached values. Setters only store them and UpdateText pushes them to the UI, so call
        /// UpdateText after setting them.
        /// </summary>
        protected TextData _rank;
        protected TextData _state;
        protected string _title;
        protected string _objective;

        /// <summary>
        /// Falls back to this object's position when no treasure canvas group is assigned.
        /// </summary>
        public Vector3 TreasureFxLocation
        {
            get { return TreasureCanvasGroup != null ? TreasureCanvasGroup.transform.position : transform.position; }
        }
        /// <summary>
        /// Stays Available, the first enum value, until SetState stores a state.
        /// </summary>
        public GovernorQuestState CurrentState { get; protected set; }
        public int TierLevel { get; protected set; }
        public int ItemIndex { get; protected set; }

        /// <summary>
        /// Hides the claim flash each time the row is enabled and subscribes the press and release
        /// handlers. OnDisable removes the same handlers, so enabling again does not add
        /// duplicates.
        /// </summary>
        protected virtual void OnEnable()
        {
            if (ClaimFxImage != null)
            {
                ClaimFxImage.gameObject.SetActive(false);
            }

            if (QuestButton != null)
            {
                QuestButton.onDown.AddListener(QuestButtonOnDown);
            }
            if (QuestButton != null)
            {
                QuestButton.onUp.AddListener(QuestButtonOnUp);
            }
        }
        protected virtual void OnDisable()
        {
            if (QuestButton != null)
            {
                QuestButton.onDown.RemoveListener(QuestButtonOnDown);
            }
            if (QuestButton != null)
            {
                QuestButton.onUp.RemoveListener(QuestButtonOnUp);
            }
        }

        /// <summary>
        /// Finished always shows the complete icon whatever the flag says, so CurrentState must be
        /// set before this call for that to apply.
        /// </summary>
        public void SetLocked(bool value)
        {
            if (MissionIconImage == null)
            {
                return;
            }
            if (CurrentState == GovernorQuestState.Finished)
            {
                MissionIconImage.sprite = IconComplete;
            }
            else
            {
                MissionIconImage.sprite = value ? IconLocked : IconNormal;
            }
        }
        /// <summary>
        /// Slot i shows rewards[i]. A null array, a shorter array or a null entry hides the slot,
        /// if it has a TreasureObject. For example, 3 slots with 2 rewards show slots 0 and 1 and
        /// hide slot 2.
        /// </summary>
        public void SetRewards(QuestReward[] rewards)
        {
            for (int i = 0; i < TreasureUI.Length; i++)
            {
                var item = TreasureUI[i];
                if (rewards != null && i < rewards.Length)
                {
                    var reward = rewards[i];
                    if (reward != null)
                    {
                        if (item.NameText != null)
                        {
                            item.NameText.text = reward.Name;
                        }
                        if (item.AmountText != null)
                        {
                            item.AmountText.text = reward.Amount;
                        }
                        if (item.TreasureImage != null)
                        {
                            item.TreasureImage.sprite = reward.Icon;
                        }
                        if (item.TreasureObject != null)
                        {
                            item.TreasureObject.SetActive(true);
                        }
                    }
                    else if (item.TreasureObject != null)
                    {
                        item.TreasureObject.SetActive(false);
                    }
                }
                else if (item.TreasureObject != null)
                {
                    item.TreasureObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Works like SetRewards but finds each chest by name in the global treasury. Unknown names
        /// hide the slot, and amounts show as "x" plus the count, such as "x3". treasureChests is
        /// read without a null check, so callers pass an array, possibly empty.
        /// </summary>
        public void SetTreasure(TreasureInfo[] treasureChests)
        {
            for (int i = 0; i < TreasureUI.Length; i++)
            {
                var item = TreasureUI[i];
                if (i < treasureChests.Length)
                {
                    var treasure = treasureChests[i];

                    var chest = Singleton<Database>.Instance.GlobalTreasuryItems.GetTreasureChest(treasure.Name);
                    if (chest != null)
                    {
                        if (item.NameText != null)
                        {
                            item.NameText.text = chest.ItemName;
                        }
                        if (item.AmountText != null)
                        {
                            item.AmountText.text = "x" + treasure.Amount;
                        }
                        if (item.TreasureImage != null)
                        {
                            item.TreasureImage.sprite = chest.Icon;
                        }
                        if (item.TreasureObject != null)
                        {
                            item.TreasureObject.SetActive(true);
                        }
                    }
                    else if (item.TreasureObject != null)
                    {
                        item.TreasureObject.SetActive(false);
                    }
                }
                else if (item.TreasureObject != null)
                {
                    item.TreasureObject.SetActive(false);
                }
            }
        }
        public void SetTitleText(string value)
        {
            _title = value;
        }
        public void SetTierLevel(int value)
        {
            TierLevel = value;
        }
        public void SetIndex(int value)
        {
            ItemIndex = value;
        }
        public void SetObjectiveText(string value)
        {
            _objective = value;
        }
        /// <summary>
        /// isRed chooses red over green when UpdateText renders the value.
        /// </summary>
        public void SetStateText(string value, bool isRed)
        {
            _state.Value = value;
            _state.IsRed = isRed;
        }
        public void SetRankText(string value, bool isRed)
        {
            _rank.Value = value;
            _rank.IsRed = isRed;
        }
        /// <summary>
        /// The state label is localized on each call, so calling again after a language change
        /// refreshes it. The rank line is prefixed with the localized "General/Rank" label.
        /// </summary>
        public void UpdateText()
        {
            if (StateText != null)
            {
                StateText.text = I2.Loc.ScriptLocalization.Get("General/State") + ":";
            }
            if (StateInfoText != null)
            {
                StateInfoText.text = SetTextColor(_state.Value, _state.IsRed);
            }
            if (RankText != null)
            {
                RankText.text = I2.Loc.ScriptLocalization.Get("General/Rank") + ": " + SetTextColor(_rank.Value, _rank.IsRed);
            }
            if (ObjectiveText != null)
            {
                ObjectiveText.text = _objective;
            }
            if (TitleText != null)
            {
                TitleText.text = _title;
            }
        }

        /// <summary>
        /// Wraps the value in rich-text color tags, for example "&lt;Color=Red&gt;3&lt;/Color&gt;",
        /// while Finished quests show plain text. Because it reads CurrentState, set the state
        /// before calling UpdateText.
        /// </summary>
        protected string SetTextColor(string value, bool isRed)
        {
            if (CurrentState == GovernorQuestState.Finished)
            {
                return value;
            }
            return isRed ? "<Color=Red>" + value + "</Color>" : "<Color=Green>" + value + "</Color>";
        }
        /// <summary>
        /// With setCurrentState false, only the styling changes and CurrentState is kept; the press
        /// look uses this. A state with no QuestStateInfos entry still changes whether the button
        /// can be clicked but keeps the previous colors.
        /// </summary>
        public virtual void SetState(GovernorQuestState state, bool setCurrentState = true)
        {
            if (setCurrentState)
            {
                CurrentState = state;
            }
            var foundState = Array.Find(QuestStateInfos, q => q.State == state);

            // Finished, Active and InActive leave the button unclickable.
            QuestButton.Interactable = state == GovernorQuestState.Available || state == GovernorQuestState.ButtonClick
                || state == GovernorQuestState.Claim;

            if (foundState != null)
            {
                SetQuestStateInfo(foundState);
            }
        }
        /// <summary>
        /// Applies the background and title background colors and the treasure alpha, skipping
        /// elements that are not assigned.
        /// </summary>
        protected virtual void SetQuestStateInfo(QuestStateInfo questStateInfo)
        {
            if (BackGroundImage != null)
            {
                BackGroundImage.color = questStateInfo.BackGroundColor;
            }
            if (TitleBackGroundImage != null)
            {
                TitleBackGroundImage.color = questStateInfo.TitleBackGroundColor;
            }
            if (TreasureCanvasGroup != null)
            {
                TreasureCanvasGroup.alpha = questStateInfo.CanvasGroupAplha;
            }
        }

        /// <summary>
        /// Disables the button first. Without ClaimFxImage, nothing else happens: there is no
        /// tween, no sound and no state change.
        /// </summary>
        public void PlayClaimFx(bool finishedState = true)
        {
            if (QuestButton != null)
            {
                QuestButton.Interactable = false;
            }
            if (ClaimFxImage != null)
            {
                ClaimFxImage.gameObject.SetActive(true);
                ClaimFxImage.transform.localScale = Vector3.zero;
                ClaimFxImage.color = Color.white;

                // Scales the flash from 0 to 1 over 0.4 s on unscaled time, so it still plays
                // while game time is paused. When it ends, Finished is set if requested, which
                // keeps the button unclickable.
                ClaimFxImage.transform.DOScale(1, 0.4f).SetUpdate(true).OnComplete(() =>
                {
                    if (finishedState)
                    {
                        SetState(GovernorQuestState.Finished);
                    }
                });
                // Fades the flash out over 0.6 s, then hides it so it does not stay over the row.
                ClaimFxImage.DOFade(0, 0.6f).SetUpdate(true).OnComplete(() =>
                {
                    ClaimFxImage.gameObject.SetActive(false);
                });
                Singleton<AudioManager>.Instance.PlayOneShot(ClaimAudioClip, 1f, SoundType.UI, 1f);
            }
        }

        /// <summary>
        /// Release restores the styling of the stored state, undoing the press look.
        /// </summary>
        protected void QuestButtonOnUp()
        {
            SetState(CurrentState);
        }
        /// <summary>
        /// Press shows ButtonClick styling without storing it as CurrentState.
        /// </summary>
        protected void QuestButtonOnDown()
        {
            SetState(GovernorQuestState.ButtonClick, false);
        }

        [Serializable]
        public class QuestStateInfo
        {
            public GovernorQuestState State;
            [Space]
            public Color BackGroundColor = Color.white;
            public Color TitleBackGroundColor = Color.white;
            /// <summary>
            /// The alpha applied to the treasure canvas group for this state.
            /// </summary>
            public float CanvasGroupAplha = 1;
        }
        [Serializable]
        public class TreasureUIInfo
        {
            public GameObject TreasureObject;
            public Image TreasureImage;
            public Text NameText;
            public Text AmountText;
        }
    }
}
