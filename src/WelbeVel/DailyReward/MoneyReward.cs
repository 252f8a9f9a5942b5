/*
 * A daily reward that grants a random amount of the currency held in Account's
 * HardCurrencyProperty. GenerateRewards rolls the amount and derives a priority from it.
 * ClaimReward adds the stored amount at the tile's world position and invokes the callback one
 * second later. The icon is drawn at a reduced scale.
 */
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using WelbeVel.Tools;

namespace WelbeVel.DailyReward
{
    public class MoneyReward : RewardBase
    {
        [SerializeField]
        protected Sprite _icon;

        [Header("Amount")]
        public MinMaxInt AmountMinMax;
        public int RewardPriority;

        [Header("Gem Reward")]
        [SerializeField, TermsPopup]
        protected string _name = "Header/Gold";

        public override string Name
        {
            get
            {
                return ScriptLocalization.Get(_name);
            }
        }

        public override Sprite Icon
        {
            get
            {
                return _icon;
            }
        }

        public override float ImageScale
        {
            get
            {
                // DailyRewardsUI passes this to SetIcon, so the gold icon is drawn at 60% of its
                // normal size.
                return 0.6f;
            }
        }

        public override bool CanGenerateRewards()
        {
            return true;
        }

        public override void ClaimReward(GeneratedRewardSaveData data, Vector3 UIWorldPos, System.Action callBack)
        {
            Account.Instance.HardCurrencyProperty.AddCurrency(data.ItemAmount, UIWorldPos);
            DOVirtual.DelayedCall(1, callBack.Invoke);
        }

        public override GeneratedRewardSaveData GenerateRewards()
        {
            GeneratedRewardSaveData saveData = new GeneratedRewardSaveData();
            saveData.id = id;
            // Max is excluded: AmountMinMax 100 to 200 yields 100 to 199, and with RewardPriority
            // 3 the priority becomes 300 to 597.
            saveData.ItemAmount = Random.Range(AmountMinMax.Min, AmountMinMax.Max);
            saveData.RewardPriority = saveData.ItemAmount * RewardPriority;
            return saveData;
        }
    }
}
