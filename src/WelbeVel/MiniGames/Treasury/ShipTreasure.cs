/*
 * A ship reward. AssignValue sets one fixed ship whatever the gold and values it at 250000.
 * GetTreasury unlocks that ship through ShipStats and saves via EventManager.SaveIAPPurchase. It
 * then refreshes the ship's entry in the "Shop" garage menu if that menu is registered.
 */
using UnityEngine;
using WelbeVel.Garage;
using I2.Loc;

namespace WelbeVel.MiniGames.Treasury
{
    public class ShipTreasure : TreasureItem
    {
        [SerializeField]
        protected string _name;
        [SerializeField]
        protected Sprite _icon;

        [Header("Ship")]
        public string ShipName;
        /// <summary>
        /// Passed to UnlockShip, and false unless set in the inspector.
        /// </summary>
        public bool FullyUpgraded = false;
        /// <summary>
        /// Null until AssignValue runs, and Name returns it.
        /// </summary>
        string UIFriendlyName;

        [SerializeField]
        protected GameObject _cardPrefab;

        [SerializeField, Header("Card info")]
        protected Vector4 _cardHDRIColor = new Vector4(-1.62f, 2.08f, 6.69f, 3.48f);


        public override string Name
        {
            get { return UIFriendlyName; }
        }

        public static new string ItemName
        {
            get { return ScriptLocalization.Get("TreasureChest/Ship"); }
        }

        public override int Amount
        {
            get { return 1; }
        }

        public override Sprite Icon
        {
            get { return _icon; }
        }

        public override Vector4 CardHDRIColor
        {
            get { return _cardHDRIColor; }
        }

        public override GameObject CardPrefab
        {
            get { return _cardPrefab; }
        }

        /// <summary>
        /// Unlock the ship and give it to the player
        /// </summary>
        public override void GetTreasury()
        {
            ShipStats.UnlockShip(ShipName, FullyUpgraded);
            EventManager.SaveIAPPurchase();

            var garageMenu = (GarageMenu)ItemSelect<GaragePlayer>.GetInstance("Shop");
            // Without a registered menu, the ship is still unlocked and saved.
            if (garageMenu != null)
            {
                var index = garageMenu.Items.FindIndex(x => x.ShipID == ShipName);
                if (index != -1)
                {
                    // Reload the entry, show it in the menu, mark it purchased at that index, then
                    // signal the stat change, so the menu reflects the new ownership.
                    garageMenu.Items[index].Load(string.Empty);
                    garageMenu.Items[index].ShouldSkipInMenu = false;
                    garageMenu.ItemPurchased(index);
                    garageMenu.Items[index].ShipStatsChanged();
                }
            }
        }

        public override int AssignValue(int gold)
        {
            UIFriendlyName = "Queen Anne's Revenge";
            ShipName = "Blackbeard";
            return GetFixedValue();
        }

        public override void DebugContent()
        {
            Debug.Log("Ship: " + ShipName);
        }

        public override bool Duplicate(TreasureItem item)
        {
            // The same ship name reports a duplicate; the argument must be a ShipTreasure.
            return ShipName == ((ShipTreasure)item).ShipName;
        }

        public override int GetFixedValue()
        {
            return 250000;
        }
    }
}
