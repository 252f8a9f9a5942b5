/*
 * A fixed reward whose name, amount and icon are set as public fields in the inspector. It
 * overrides only display members, so the base GetTreasury grants nothing and the base AssignValue
 * values it at 0.
 */
using UnityEngine;
using WelbeVel.Equipment;
using I2.Loc;
using WelbeVel.Garage;

namespace WelbeVel.MiniGames.Treasury
{
    public class DummyTreasure : TreasureItem
    {
        public string itemName;
        public int amount;
        public Sprite icon;

        [SerializeField]
        protected GameObject _cardPrefab;

        [SerializeField, Header("Card info")]
        protected Vector4 _cardHDRIColor = new Vector4(-1.62f, 2.08f, 6.69f, 3.48f);

        public override string Name
        {
            get { return itemName; }
        }

        /// <summary>
        /// Hides the base static ItemName; both return an empty string.
        /// </summary>
        public static string ItemName
        {
            get { return string.Empty; }
        }

        public override int Amount
        {
            get { return amount; }
        }

        public override Sprite Icon
        {
            get { return icon; }
        }

        public override Vector4 CardHDRIColor
        {
            get { return _cardHDRIColor; }
        }

        public override GameObject CardPrefab
        {
            get { return _cardPrefab; }
        }
    }
}
