/*
 * Builds and wires the daily reward parts on one GameObject: a new controller, model and service,
 * with the view taken from a component on the same object. The order in Awake matters. MaxDays and
 * the view's rewards are set, the service gets PlayerPrefs storage, and the model loads its
 * claimed flags. Only then does controller.Init load progress and check for a reward. OnEnable and
 * OnDisable attach and detach the controller and view handlers.
 */
using WelbeVel.GamerServices.DailyReward.Controller;
using WelbeVel.GamerServices.DailyReward.Model;
using WelbeVel.GamerServices.DailyReward.Service;
using WelbeVel.Utility;
using UnityEngine;
using WelbeVel.GamerServices.DailyReward.View;

namespace WelbeVel.GamerServices.DailyReward.View
{
    public class DailyRewardMediator : MonoBehaviour
    {
        private IDailyRewardController controller;
        private IDailyRewardModel model;
        private IDailyRewardView view;
        private IDailyRewardService service;
        private ILoadSave LoadSave;

        public bool ResetAfterAbscence;

        public bool ResetAfterMaxDays;

        public RewardModel[] Rewards;

        protected virtual void Awake()
        {
            controller = new DailyRewardController();
            model = new DailyRewardModel();

            // Whichever component on this object implements IDailyRewardView becomes the view.
            view = GetComponent<IDailyRewardView>();
            service = new DailyRewardService();
            // One day per entry in Rewards.
            model.MaxDays = Rewards.Length;
            controller.Model = model;
            controller.View = view;
            controller.Service = service;
            view.Model = model;
            view.SetRewards(Rewards);
            // Must precede controller.Init, whose Load reads through this storage.
            service.LoadSave = new PlayerPrefsLoadSave();
            DailyRewardModel.OnRewardClaimed += view.UpdateView;
            model.Init();
            controller.Init(Rewards.Length, ResetAfterAbscence, ResetAfterMaxDays);

        }

        protected virtual void OnEnable()
        {
            // Unity runs Awake before the first OnEnable, so the controller exists here.
            if (controller != null)
            {
                controller.OnRewarded += controller_OnRewarded;
                controller.OnRewardedResult += controller_OnRewardedResult;
                DailyRewardModel.OnRewardClaimed += view.UpdateView;
            }
        }

        protected virtual void OnDisable()
        {
            if (controller != null)
            {
                controller.OnRewardedResult -= controller_OnRewardedResult;
                controller.OnRewarded -= controller_OnRewarded;
                DailyRewardModel.OnRewardClaimed -= view.UpdateView;
            }

            var _freeClaims = 0;
            // Counts the days below CurrentDay whose reward is still unclaimed.
            for (int i = 0; i < model.CurrentDay; i++)
            {
                if (!model.RewardClaimed(i))
                    _freeClaims++;
            }
        }

        private void controller_OnRewarded(int day)
        {
        }

        private void controller_OnRewardedResult(bool result)
        {
        }
    }
}
