/*
 * Holds the three visual states of one daily reward card, fills its texts from templates, and
 * handles its claim button. A click first runs OnClick, which DailyRewardUI wires to record and
 * pay the reward. It then closes the menu after a delay once every granted day is claimed, and
 * shows the card as claimed. Model must be set before the button is pressed, because the close
 * check reads it.
 */
using UnityEngine;
using WelbeVel.GamerServices.DailyReward;
using WelbeVel.GamerServices.DailyReward.Model;
using WelbeVel.UI;

using I2.Loc;
using TMPro;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using WelbeVel.GamerServices.DailyReward.Controller;

namespace WelbeVel.UI
{
    /// <summary>
    /// Serves as a small library for a DailyReward View.
    /// An UI that holds the references and reusable code to be used within a specific view for a day.
    /// </summary>
    public class DailyCard : MonoBehaviour
    {
        public string Titel;

        public int CardNumber;

        public int Ammount;

        public IDailyRewardModel Model;

        [MenuName]
        public string CloseMenu;

        [Space]
        public GameObject UnlockedCard;

        public GameObject CurrentCard;

        public GameObject LockedCard;

        public UIButton CurrentButton;

        public PageExpressionInfo[] CardExpression;

        [Space]
        public UnityEvent OnClick;

        protected List<Image> claimEffectImages = new List<Image>();

        public float DelayedCloseMenu = 2f;

        protected void Awake()
        {
        }

        protected virtual void OnEnable()
        {
            // Added on enable and removed on disable, so repeated enabling does not stack
            // listeners.
            CurrentButton.onClick.AddListener(ButtonClick);
        }

        protected virtual void OnDisable()
        {
            CurrentButton.onClick.RemoveListener(ButtonClick);
        }

        protected virtual void ButtonClick()
        {
            // Runs before the check below, so this card's claim already counts.
            if (OnClick != null)
                OnClick.Invoke();

            var updateView = true;
            // Example: at CurrentDay 3 the menu closes only when days 0, 1 and 2 are all claimed;
            // at day 0 the loop is empty and it always closes.
            for (int i = 0; i < Model.CurrentDay; i++)
            {
                if (!Model.RewardClaimed(Mathf.Max(i, 0)))
                    updateView = false;
            }

            if (updateView)
                DOVirtual.DelayedCall(DelayedCloseMenu, delegate () {
                    MenuManager.Instance.CloseMenu(CloseMenu);
                });

            // Switches this card to claimed at once, without waiting for the model event.
            SetButtonState(RewardState.Unlocked);
        }

        public virtual void SetPageText(PageExpressionInfo pageExpressionInfo)
        {
            // Skips entries with no template holder or no text target.
            if (pageExpressionInfo == null || pageExpressionInfo.PageText == null)
                return;

            // Example: a template Day {CardNumber}: {Ammount} on card 2 with amount 50 becomes Day
            // 2: 50.
            string pageText = pageExpressionInfo.PageExpression.Replace("{Titel}", Titel);
            pageText = pageText.Replace("{CardNumber}", CardNumber.ToString());
            pageText = pageText.Replace("{Ammount}", Ammount.ToString());
            // {Localise} is replaced with the localised day button term.
            pageText = pageText.Replace("{Localise}", ScriptLocalization.Get("Daily Rewards/Day Button"));

            pageExpressionInfo.PageText.text = pageText;
        }
        public virtual void SetPageText()
        {
            foreach (var pei in CardExpression)
                SetPageText(pei);
        }
        public virtual void SetButtonState(RewardState state)
        {
            // Exactly one of the three objects is left active; missing references are skipped, and
            // any other state, such as Collected, changes nothing.
            switch (state)
            {
                case RewardState.Current:
                    if (UnlockedCard != null)
                        UnlockedCard.SetActive(false);
                    if (CurrentCard != null)
                        CurrentCard.SetActive(true);
                    if (LockedCard != null)
                        LockedCard.SetActive(false);
                    break;

                case RewardState.Locked:
                    if (UnlockedCard != null)
                        UnlockedCard.SetActive(false);
                    if (CurrentCard != null)
                        CurrentCard.SetActive(false);
                    if (LockedCard != null)
                        LockedCard.SetActive(true);
                    break;

                case RewardState.Unlocked:
                    if (UnlockedCard != null)
                        UnlockedCard.SetActive(true);
                    if (CurrentCard != null)
                        CurrentCard.SetActive(false);
                    if (LockedCard != null)
                        LockedCard.SetActive(false);
                    break;
            }
        }
    }
}
