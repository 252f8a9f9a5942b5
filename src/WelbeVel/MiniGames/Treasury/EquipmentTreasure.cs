/*
 * An equipment reward carried as a saved seed string. SetEquipmentData or SetDataBasedOnChest
 * fills both the seed and the EquipmentData it decodes to, and the display members read from that
 * data. GetTreasury adds the seed to the account's owned equipment. One of the two setters must
 * run first, since item starts out null.
 */
using UnityEngine;
using WelbeVel.Equipment;
using I2.Loc;

namespace WelbeVel.MiniGames.Treasury
{
    public class EquipmentTreasure : TreasureItem
    {

        [SerializeField]
        protected string _name;

        [SerializeField]
        protected GameObject _cardPrefab;

        string seed;

        /// <summary>
        /// Name, Icon, AmountText, GetColor and DebugContent all dereference this field.
        /// </summary>
        WelbeVel.Equipment.EquipmentData item;

        [SerializeField, Header("Card info")]
        protected Vector4 _cardHDRIColor = new Vector4(-1.62f, 2.08f, 6.69f, 3.48f);

        public override string Name
        {
            get { return Tools.StringTools.ToSentenceCase(ScriptLocalization.Get("Equipment/" + item.Type)); }
        }

        public static new string ItemName
        {
            get { return ScriptLocalization.Get("TreasureChest/Ship"); }
        }

        public override string AmountText
        {
            get { return Tools.StringTools.ToSentenceCase(ScriptLocalization.Get("General/Tier")) + " " + item.Tier; }
        }

        public override Sprite Icon
        {
            get { return item.Icon; }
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
            Account.Instance.OwnedEquipment.Property.Add(seed);
        }

        public void SetEquipmentData(EquipmentData _item, GameObject cardPrefab)
        {
            item = _item;
            // Re-saving keeps the seed in step with the given data.
            seed = item.Save();
            _cardPrefab = cardPrefab;
        }

        public override int AssignValue(int gold)
        {
            // The value is 1 whatever gold is passed, and item is not set here.
            return 1;
        }

        public override void SetDataBasedOnChest(TreasureChest chest)
        {
            // The tier range comes from the chest's item count: 3 gives 1 to 4, 4 gives 2 to 5,
            // and any other count, such as 1 or 2, keeps 0 to 2.
            int minTier = 0, maxTier = 2;
            switch (chest.TotalTreasureItems)
            {
                case 3:
                    minTier = 1;
                    maxTier = 4;
                    break;
                case 4:
                    minTier = 2;
                    maxTier = 5;
                    break;
            }
            // The generated seed is decoded straight back so the display members can read it.
            seed = EquipmentData.Generate(minTier, maxTier, EquipmentType.NotAnEquip);
            item = new EquipmentData(seed, true);
        }

        public Color GetColor()
        {
            Color color;
            // Rarities without a case here show the common color.
            switch (item.Rarity)
            {
                case EquipmentRarity.Rare:
                    color = EquipmentManager.RareColor;
                    break;
                case EquipmentRarity.Epic:
                    color = EquipmentManager.EpicColor;
                    break;
                case EquipmentRarity.Legendary:
                    color = EquipmentManager.LegendaryColor;
                    break;
                default:
                    color = EquipmentManager.CommonColor;
                    break;
            }

            return color;
        }

        public override void DebugContent()
        {
            Debug.Log("Equipment Item: " + item.Type + ", Tier: " + item.Tier + ", Rarity: " + item.Rarity);
        }

        public override bool Duplicate(TreasureItem item)
        {
            // Never reports a duplicate, whatever the other item is.
            return false;
        }
    }
}
