/*
 * On every enable, hands MenuData to each IMenuData component under Menu, inactive ones included,
 * replacing whatever they held.
 */
using UnityEngine;

namespace WelbeVel.Hub
{
    public class BasicMenu : MonoBehaviour 
    {
        public MenuBaseData MenuData;
        public GameObject Menu;

        protected IMenuData IMenuData;

        protected virtual void OnEnable()
        {
            var iMenus = Menu.GetComponentsInChildren<IMenuData>(true);
            foreach(var iMenu in iMenus)
            {
                iMenu.MenuData = MenuData;
            }
        }
    }
}
