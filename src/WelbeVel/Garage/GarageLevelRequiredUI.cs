/*
 * Shows a tier label and decides whether this level-required notice is visible for the ship
 * selected in the garage. It recomputes whenever GarageMenu changes item or the language changes,
 * and hides itself after any purchase. OnDestroy removes the three subscriptions made in Start. A
 * button can call OnOpenUpgradePage to raise HubEvents.OpenUpgradePage.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.IAP;
namespace WelbeVel.Garage
{
    public class GarageLevelRequiredUI : MonoBehaviour
    {
        public Text LevelRequiredText;
        public GarageMenu GarageMenu;

        protected virtual void Start()
        {
            GarageMenu.OnItemChanged += OnItemChanged;
            GarageMenu.OnItemPurchased += OnItemPurchased;

            // Runs once immediately, so the notice is right before the first change event arrives.
            OnItemChanged();

            // Re-running the full update on a language change re-localizes the tier text.
            EventManager.OnLanguageChanged += OnItemChanged;
        }

        protected virtual void OnDestroy()
        {
            GarageMenu.OnItemChanged -= OnItemChanged;
            GarageMenu.OnItemPurchased -= OnItemPurchased;

            EventManager.OnLanguageChanged -= OnItemChanged;
        }

        protected virtual void OnItemPurchased (GaragePlayer garagePlayer)
        {
            gameObject.SetActive (false);
        }

        protected virtual void OnItemChanged ()
        {
            // With no item or no ship data, both the text and the visibility are left as they
            // were.
            if (GarageMenu.CurrentItem != null && GarageMenu.CurrentItem.PlayerShipData != null)
            {
                var data = GarageMenu.CurrentItem.PlayerShipData;

                int level = data.LevelRequired;

                var product = IAPManager.Instance.GetProduct(GarageMenu.CurrentItem.PlayerShipData.IAPId);
                // A product that IAPManager does not know counts as not purchased.
                bool isPurchased = (product != null) ? product.IsPurchased : false;

                if(LevelRequiredText != null)
                {
                    // Tier is shown 1-based: a LevelRequired of 0 reads as the localized "Tier"
                    // followed by 1.
                    LevelRequiredText.text = ScriptLocalization.Get("General/Tier") + " " + (level + 1);
                }
               

                if (data.UnlockType == UnlockType.LevelRequired)
                {
                    // Visible only for level-locked ships that are neither bought through IAP nor
                    // unlocked in save stats, and whose required level is above the player's
                    // level. Because the subscriptions stay active while hidden, a later item
                    // change can show it again.
                    gameObject.SetActive(!isPurchased && !GarageMenu.CurrentItem.ShipSaveStats.Unlocked && GarageMenu.MenuData.GetLevel() < level);
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
        }

        public void OnOpenUpgradePage ()
        {
            HubEvents.OpenUpgradePage ();
        }
    }
}
