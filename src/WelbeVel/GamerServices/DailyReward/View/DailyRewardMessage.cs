/*
 * A view that, after a delay and outside the tutorial, opens the daily reward menu when the latest
 * day's reward is unclaimed. It keeps no per-day display, so its view methods do nothing. The last
 * instance to wake is stored in Instance.
 */
using I2.Loc;
using WelbeVel.Analytics;
using WelbeVel.GamerServices.DailyReward.Model;
using WelbeVel.GamerServices.DailyReward.View;
using WelbeVel.UI;
using DG.Tweening;
using UnityEngine;

namespace WelbeVel.GamerServices.DailyReward.View
{
    /// <summary>
    /// UI that triggers the daily reward view.
    /// </summary>
    public class DailyRewardMessage : MonoBehaviour, IDailyRewardView
    {

        private IDailyRewardModel model;

        public static DailyRewardMessage Instance;

        [MenuName]
        public string RewardMenu;

        public float DelayedCall = 2f;

        public IDailyRewardModel Model
        {
            get { return model; }
            set { model = value; }
        }


        public event System.Action<int> ClaimReward;

        private void Start()
        {
            if (!AnalyticsManager.IsTutorial)
                DOVirtual.DelayedCall(DelayedCall, OnMenuLoaded, true)
                        .SetUpdate(true);
            
        }

        private void OnMenuLoaded()
        {
            // CurrentDay - 1 is the latest granted day; at day 0 the index is -1, which reads as
            // unclaimed, so the menu opens.
            if (this.Model.RewardClaimed(model.CurrentDay - 1))
                return;

            if (!this.Model.RewardClaimed(model.CurrentDay - 1))
            {
                MenuManager.Instance.OpenMenu(RewardMenu, false, true);

            }
        }

        public void SetRewards(RewardModel[] rewardModel)
        {
        }

        public void ShowAvailable()
        {

        }

        public void UpdateView()
        {

        }

        private void Awake()
        {
            Instance = this;
        }
    }
}
