/*
 * Quest reward that adds hard currency, either a fixed amount or one scaled by the player's level
 * and optionally clamped.
 */
using DG.Tweening;
using System;
using UnityEngine;
using WelbeVel.MiniGames.Treasury;


namespace WelbeVel.Quests
{
    [Serializable]
    [CreateAssetMenu(fileName = "Money Reward", menuName = "Warships/Rewards/Money Reward")]
    public class MoneyReward : QuestReward
    {
        [SerializeField]
        protected Sprite _sprite;
        [Header("Xp Multiply")]
        [SerializeField]
        protected bool UseXpMultiply = false;
        [SerializeField]
        protected int _minAmount = 0;
        [SerializeField]
        [I2.Loc.TermsPopup]
        protected string _name = "Header/Gold";
        [SerializeField]
        protected int _amount = 1;
        [SerializeField]
        protected int _maxAmount = 100;
        public override string Key { get { return "Gold"; } }
        public override string Name { get { return I2.Loc.ScriptLocalization.Get(_name); } }
        public override Sprite Icon { get { return _sprite; } }
        public override string Amount { get { return GetAmount().ToString(); } }
        /// <summary>
        /// With UseXpMultiply the amount is _amount * (Level + 1), clamped to [_minAmount,
        /// _maxAmount] only when _maxAmount &gt; 0. For example, _amount 5 at level 9 gives 50, and
        /// at level 29 gives 150, clamped to 100.
        /// </summary>
        protected int GetAmount()
        {
            int amount = _amount;
            if (UseXpMultiply)
            {
                amount = _amount * (Account.Instance.Level + 1);
                if (_maxAmount > 0)
                {
                    amount = Mathf.Clamp(amount, _minAmount, _maxAmount);
                }
            }

            return amount;
        }

        /// <summary>
        /// Computes the amount now and passes it on. The explicit overload grants whatever amount
        /// it is given and ignores key.
        /// </summary>
        public override void ClaimReward(UnityEngine.Vector3 UILocation, Action onComplete)
        {
            ClaimReward(UILocation, GetAmount(), string.Empty, onComplete);
        }

        public override void ClaimReward(Vector3 UILocation, int amount, string key = "", Action onComplete = null)
        {
            Account.Instance.HardCurrencyProperty.AddCurrency(amount, UILocation);
            if (onComplete != null)
            {
                // SetUpdate(true) makes DOTween run the delay independent of Time.timeScale, so
                // the callback fires even while the game is paused.
                DOVirtual.DelayedCall(1, onComplete.Invoke).SetUpdate(true);
            }
        }
    }
}
