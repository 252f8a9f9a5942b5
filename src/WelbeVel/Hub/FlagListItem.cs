/*
 * Flag list entry whose OnLevelRequired makes subscribed hub menus show their upgrade page.
 */
using UnityEngine;
using UnityEngine.UI;

namespace WelbeVel.Hub
{
    public class FlagListItem : BuySelectListItem
    {
        [Header("Flag info")]
        public Image FlagIconImage;

        public void OnLevelRequired()
        {
            HubEvents.OpenUpgradePage();
        }
    }
}
