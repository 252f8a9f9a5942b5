/*
 * Opens the garage's upgrade menu through MenuUtilitys when clicked, provided a GarageMenu is
 * assigned.
 */
using UnityEngine;
using WelbeVel.UI;

namespace WelbeVel.Garage
{
    [RequireComponent(typeof(UIButton))]
    public class UpgradeGarageButton : MonoBehaviour
    {
        public GarageMenu GarageMenu;

        protected UIButton _button;

        protected virtual void Awake()
        {
            _button = GetComponent<UIButton>();
            _button.onClick.AddListener(OnClick);
        }

        protected virtual void OnClick()
        {
            if (GarageMenu != null)
            {
                MenuUtilitys.SetMenuActive(GarageMenu.HubMenuUpgrade.gameObject, true);
            }
        }
    }
}
