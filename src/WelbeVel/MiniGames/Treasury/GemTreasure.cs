/*
 * A gem reward. AssignValue turns a gold value into a gem count, GetTreasury adds that count to
 * the account's IAPCurrency, and Duplicate always folds another reward's amount into this one.
 */
using UnityEngine;
using I2.Loc;

namespace WelbeVel.MiniGames.Treasury
{
    public class GemTreasure : TreasureItem
    {
        [SerializeField]
        protected Sprite _icon;

        [SerializeField, Header("Gems")]
        protected int _amount = 0;

        [SerializeField]
        protected GameObject _cardPrefab;

        [SerializeField, Header("Card info")]
        protected Vector4 _cardHDRIColor = new Vector4(3.85f, 2.24f, 1, 3.48f);

        public override string Name
        {
            get { return ScriptLocalization.Get("TreasureChest/Gem"); }
        }

        public static new string ItemName
        {
            get { return ScriptLocalization.Get("TreasureChest/Gem"); }
        }

        public override Sprite Icon
        {
            get { return _icon; }
        }

        public override int Amount
        {
            get { return _amount; }
        }

        public override Vector4 CardHDRIColor
        {
            get { return _cardHDRIColor; }
        }

        public override GameObject CardPrefab
        {
            get { return _cardPrefab; }
        }

        public override void GetTreasury()
        {
            Account.Instance.IAPCurrency += _amount;
        }

        public override int AssignValue(int gold)
        {
            // One gem per 500 gold, rounded up: gold 1200 gives ceil(2.4) = 3, any gold from 1 to
            // 500 gives 1, and 0 gives 0; the reported value is the gold unchanged.
            _amount = Mathf.CeilToInt(gold / 500f);
            return gold;
        }

        public override bool Duplicate(TreasureItem item)
        {
            // Merges without checking the other item's type, adding its Amount as is.
            _amount += item.Amount;
            return true;
        }
    }
}
