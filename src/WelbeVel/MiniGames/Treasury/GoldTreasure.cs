/*
 * A gold reward whose amount equals the gold value it is given. GetTreasury credits that amount to
 * the account's hard currency, and Duplicate adds any other reward's amount onto it.
 */
using UnityEngine;
using I2.Loc;

namespace WelbeVel.MiniGames.Treasury
{
    public class GoldTreasure : TreasureItem
    {
        [SerializeField]
        protected Sprite _icon;

        /// <summary>
        /// Serialized, so an inspector value holds until AssignValue overwrites it.
        /// </summary>
        [SerializeField, Header("Gold")]
        protected int _amount = 0;

        [SerializeField]
        protected GameObject _cardPrefab;

        [SerializeField, Header("Card info")]
        protected Vector4 _cardHDRIColor = new Vector4(3.85f, 2.24f, 1, 3.48f);

        public override string Name
        {
            get { return ScriptLocalization.Get("TreasureChest/Gold"); }
        }

        public static new string ItemName
        {
            get { return ScriptLocalization.Get("TreasureChest/Gold"); }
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
            Account.Instance.HardCurrencyProperty.AddCurrency(Amount);
        }

        public override int AssignValue(int gold)
        {
            // The amount and the reported value are both the gold passed in, so gold 300 grants
            // 300 and reports 300.
            _amount = gold;
            return gold;
        }

        public override void DebugContent()
        {
            Debug.Log("Gold: " + _amount);
        }

        public override bool Duplicate(TreasureItem item)
        {
            // Like GemTreasure, this merges any item's Amount without checking its type.
            _amount += item.Amount;
            return true;
        }
    }
}
