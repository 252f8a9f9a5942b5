/*
 * Shows a select button for a ship in the garage only when that ship differs from the account's
 * current ship and is either unlocked or purchased. Clicking it selects the ship and hides the
 * button. Visibility is updated each time the garage's item changes.
 */
using UnityEngine;
using WelbeVel.Hub;
using WelbeVel.IAP;
using WelbeVel.IAP.Products;
using WelbeVel.UI;

namespace WelbeVel.Garage
{
    [RequireComponent(typeof(UIButton))]
    public class ShopSelectButton : MonoBehaviour
    {
        public GarageMenu GarageMenu;

        protected UIButton button;

        protected virtual void Awake()
        {
            button = GetComponent<UIButton>();
            button.onClick.AddListener(OnClick);

            // The subscription lasts for the object's lifetime and is removed in OnDestroy. This
            // requires GarageMenu to be assigned before Awake.
            GarageMenu.OnItemChanged += OnItemChanged;
        }

        protected virtual void OnDestroy()
        {
            GarageMenu.OnItemChanged -= OnItemChanged;
        }

        protected virtual void OnClick()
        {
            GarageMenu.SelectItem(GarageMenu.CurrentItemIndex);
            gameObject.SetActive(false);
        }

        protected virtual void OnItemChanged()
        {
            if (GarageMenu.CurrentItem != null && 
                    GarageMenu.CurrentItem.ShipSaveStats != null &&
                    Singleton<Account>.Instance.CurrentShipId.Property != GarageMenu.CurrentShipId)
            {
                IAPProduct iAPProduct = Singleton<IAPManager>.Instance.GetProduct(GarageMenu.CurrentItem.PlayerShipData.IAPId);

                // A ship with no IAP product counts as not purchased.
                bool isPurchased = iAPProduct != null ? iAPProduct.IsPurchased : false;

                ShipStats shipStats = GarageMenu.CurrentItem.ShipSaveStats;
                gameObject.SetActive(shipStats.Unlocked || isPurchased);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
