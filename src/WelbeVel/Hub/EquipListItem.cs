/*
 * A list entry for an equipment item that adds an icon image to BuySelectListItem. OnLevelRequired
 * sends the player to the upgrade page through HubEvents.
 */
using UnityEngine;
using UnityEngine.UI;

using WelbeVel.Equipment;
using WelbeVel.Garage;
using WelbeVel.MiniGames.Treasury;
using WelbeVel.UI;
using WelbeVel.Utility;

namespace WelbeVel.Hub
{
    public class EquipListItem : BuySelectListItem
    {
        [Header("Equip info")]
        public Image EquipIconImage;

        private string seed;

        public void OnLevelRequired()
        {
            HubEvents.OpenUpgradePage();
        }
    } // End of EquipListItem Class
}
