/*
 * A daily reward that grants a random amount of the currency held in Account's
 * IapCurrencyProperty. GenerateRewards rolls the amount and derives a priority from it.
 * ClaimReward adds that stored amount at the tile's world position and invokes the callback one
 * second later. Name is looked up through the localization term in _name.
 */
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using WelbeVel.Tools;

namespace WelbeVel.DailyReward
{
    public class GemReward : RewardBase
    {
        [SerializeField]
        protected Sprite _icon;

        [Header("Amount")]
        public MinMaxInt AmountMinMax;
        public int RewardPriority;

        [Header("Gem Reward")]
        [SerializeField, TermsPopup]
        protected string _name = "GemMine/Gems";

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

        public override bool CanGenerateRewards()
        {
            return true;
        }

        public override void ClaimReward(GeneratedRewardSaveData data, Vector3 UIWorldPos, System.Action callBack)
        {
            Account.Instance.IapCurrencyProperty.AddCurrency(data.ItemAmount, UIWorldPos);
            DOVirtual.DelayedCall(1, callBack.Invoke);
        }

        public override GeneratedRewardSaveData GenerateRewards()
        {
            GeneratedRewardSaveData saveData = new GeneratedRewardSaveData();
            saveData.id = id;
            // Unity's integer Random.Range excludes Max: with AmountMinMax 10 to 20 the amount is
            // 10 to 19, and with RewardPriority 2 the priority is 20 to 38.
            saveData.ItemAmount = Random.Range(AmountMinMax.Min, AmountMinMax.Max);
            saveData.RewardPriority = saveData.ItemAmount * RewardPriority;
            return saveData;
        }
    }
}
