/*
 * A goods reward. AssignValue asks RewardManager for produce matching the gold value, clamps the
 * amount, and reports the goods' worth at base price. GetTreasury adds the goods to the hub
 * inventory, and Duplicate merges equal item types.
 */
using UnityEngine;
using I2.Loc;

namespace WelbeVel.MiniGames.Treasury
{
    public class GoodsTreasure : TreasureItem
    {
        [Header("Goods")]
        public ItemType ItemType;
        [SerializeField]
        protected int _amount = 0;

        [SerializeField]
        protected GameObject _cardPrefab;

        [SerializeField, Header("Card info")]
        protected Vector4 _cardHDRIColor = new Vector4(1.81f, 2.88f, 1, 3.48f);

        public override string Name
        {
            get { return ScriptLocalization.Get("Resources/" + this.ItemType); }
        }

        public static new string ItemName
        {
            get { return ScriptLocalization.Get("TreasureChest/Goods"); }
        }

        public override Sprite Icon
        {
            get
            {
                // Null when the database has no entry for this item type.
                var item = Database.Instance.GetItem(this.ItemType);
                if (item != null)
                {
                    return item.Icon;
                }
                return null;
            }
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
            Account.Instance.AddInventoryItem(InventoryType.HubInventory, new InventoryItem(this.ItemType, Amount));
        }

        public override int AssignValue(int gold)
        {
            var maxThreshold = 250;
            var produce = RewardManager.GetProduce(gold);

            // The amount is held between 1 and 250: produce of 400 gives 250, and produce of 0
            // gives 1, so the reward never comes out empty.
            _amount = (int)Mathf.Clamp(produce.Amount, 1, maxThreshold);
            this.ItemType = produce.Type;

            // The reported value is recomputed from the clamped amount, e.g. 250 units at base
            // price 4 report 1000, so it can differ from the gold passed in.
            return _amount * System.Array.Find(Database.Instance.GlobalStats.ItemStats, x => x.ItemType == ItemType).BasePrice;
        }

        public override void DebugContent()
        {
            Debug.Log("Goods: " + this.ItemType + " times " + _amount);
        }

        public override bool Duplicate(TreasureItem item)
        {
            // The argument must be a GoodsTreasure or the cast throws.
            var newProjectile = (GoodsTreasure)item;
            if (this.ItemType == newProjectile.ItemType)
            {
                _amount += newProjectile.Amount;
                return true;
            }

            return false;
        }
    }
}
