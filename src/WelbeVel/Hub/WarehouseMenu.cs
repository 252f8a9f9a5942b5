/*
 * The hub warehouse menu. When the menu is upgraded, it sets the account's warehouse stack size
 * from the global max-stack range at the menu's normalized level. When it is given menu data, it
 * fills the warehouse and ship inventory views from arrays built from the account inventories with
 * ToArray.
 */
using UnityEngine;
using WelbeVel.Audio;

namespace WelbeVel.Hub
{
    public class WarehouseMenu : HubMenuBase
    {
        [Header("Warehouse")]
        public WarehouseInventory WarehouseInventory;
        public ShipInventory ShipInventory;

        protected override void OnMenuUpgrade()
        {
            base.OnMenuUpgrade();

            // Interpolates by the normalized level from 0 to 1, then rounds to the nearest integer
            // for the account property.
            var stack = Singleton<Database>.Instance.GlobalStats.WarehouseMaxStackSize.Lerp(MenuData.GetLevel01());
            Singleton<Account>.Instance.WarehouseStackSize.Property = Mathf.RoundToInt(stack);
        }
        protected override void SetMenuData(MenuBaseData menuData)
        {
            base.SetMenuData(menuData);
            WarehouseInventory.Initialize(Singleton<Account>.Instance.HubInventory.Property.ToArray());
            ShipInventory.Initialize(Singleton<Account>.Instance.ShipInventory.Property.ToArray());
        }
    }
}
