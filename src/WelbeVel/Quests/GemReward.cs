/*
 * A quest reward asset that grants gems. Claiming adds the amount to the account's IAP currency,
 * passing along the UI position. It then runs the completion callback after a one-second delay.
 */
using I2.Loc;
using UnityEngine;
using WelbeVel.SpinTheWheel;
using DG.Tweening;

namespace WelbeVel.Quests
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "Gem Reward", menuName = "Warships/Rewards/Gem Reward")]
    public class GemReward : QuestReward
    {
        [SerializeField]
        protected Sprite _sprite;
        [SerializeField, TermsPopup]
        protected string _name = "GemMine/Gems";
        [SerializeField]
        protected int _amount = 1;


        public override string Key => "Gem";
        public override string Name => ScriptLocalization.Get(_name);
        public override string Amount => _amount.ToString();

        public override Sprite Icon
        {
            get
            {
                return _sprite;
            }
        }

        public override void ClaimReward(Vector3 UILocation, System.Action onComplete = null)
        {
            // Gems need no key, so an empty string is passed.
            ClaimReward(UILocation, _amount, string.Empty, onComplete);
        }

        public override void ClaimReward(Vector3 UILocation, int amount, string key = "", System.Action onComplete = null)
        {
            Account.Instance.IapCurrencyProperty.AddCurrency(amount, UILocation);
            if (onComplete != null)
            {
                // SetUpdate(true) counts the delay on unscaled time, so a paused timeScale does
                // not hold back the callback.
                DOVirtual.DelayedCall(1f, onComplete.Invoke).SetUpdate(true);
            }
        }

    }
}
