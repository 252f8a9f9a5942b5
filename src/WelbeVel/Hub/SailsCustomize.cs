/*
 * Reuses the flag customisation screen for sails. The sails list and its own unlock key replace
 * the flag ones, and the chosen ID is stored as the SailId of the garage's current ship. The base
 * update runs only when the menu data holds a SailsTab.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace WelbeVel.Hub
{
    public class SailsCustomize : FlagsCustomize
    {
        protected SailsTab _sailsTab;

        protected override BuySelectListItem ListItemPrefab
        {
            get { return this.ListItem; }
        }

        protected override List<Database.Flag> ShopList
        {
            get { return Database.Instance.Sails; }
        }
        
        public override string SaveID
        {
            get { return "SailsUnlocks";}
        }

        protected override void MenuUpdate()
        {
            _sailsTab = MenuData.GetMenuTab<SailsTab>();

            if (_sailsTab != null)
            {
                base.MenuUpdate();
            }
        }

        protected override void AnalyticsEvent(string eventID)
        {
            Analytics.AnalyticsManager.CreateEvent("Set Flags/Flags Customization", eventID);
        }

        protected override void SetID(string ID)
        {
            GarageMenu.CurrentItem.ShipSaveStats.SailId = ID;
        }

        protected override int GetIndex()
        {
            // Returns the position of the current SailId among the unlocked IDs, or -1 when it is
            // not there.
            return _unLockedItem.IndexOf(GarageMenu.CurrentItem.ShipSaveStats.SailId);
        }
    }
}
