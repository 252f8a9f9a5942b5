/*
 * A power-up reward. AssignValue picks one of the enum values 0 to 5 and looks up its database
 * entry for the icon. GetTreasury hands the type to the PowerUpsManager singleton, and the value
 * is a fixed 250.
 */
using UnityEngine;
using WelbeVel.Serialize;
using I2.Loc;

namespace WelbeVel.MiniGames.Treasury
{
    public class PowerUpsTreasure : TreasureItem
    {
        /// <summary>
        /// Not serialized, so it holds the enum's zero value until AssignValue runs.
        /// </summary>
        protected PowerUpType PowerUpType;
        protected Database.PowerUp _currentPowerUp;

        [SerializeField]
        protected GameObject _cardPrefab;

        [SerializeField, Header("Card info")]
        protected Vector4 _cardHDRIColor = new Vector4(4.39f, 2.97f, 7.08f, 3.48f);

        public override string Name
        {
            get { return ScriptLocalization.Get("TreasureChest/PowerUps"); }
        }
        public static new string ItemName
        {
            get { return ScriptLocalization.Get("TreasureChest/PowerUps"); }
        }

        public override Sprite Icon
        {
            get { return _currentPowerUp.Icon; }
        }

        public override int Amount
        {
            get { return 1; }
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
            if (_currentPowerUp == null)
            {
                // Picks a power-up first if none was assigned before granting.
                AssignValue(0);
            }

            Singleton<PowerUpsManager>.Instance.AddPowerUp(PowerUpType);
        }

        public override int AssignValue(int gold)
        {
            // Range(0, 6) yields 0 to 5, which is cast straight to the enum.
            var _type = Random.Range(0, 6);
            this.PowerUpType = (PowerUpType)_type;
            _currentPowerUp = Database.Instance.GetPowerUp(this.PowerUpType);

            return GetFixedValue();
        }

        public override void DebugContent()
        {
            Debug.Log("PowerUp: " + this.PowerUpType);
        }

        public override bool Duplicate(TreasureItem item)
        {
            // The same type reports a duplicate without merging; the argument must be a
            // PowerUpsTreasure.
            return this.PowerUpType == ((PowerUpsTreasure)item).PowerUpType;
        }

        public override int GetFixedValue()
        {
            return 250;
        }
    }
}
