/*
 * Base for menu pages bound to a MenuBaseData. While enabled, a page runs MenuUpdate whenever its
 * data, the account or the language changes. Setting MenuData moves the data-change subscription
 * to the new data and calls Init once, on the first non-null data. It also refreshes the page
 * straight away once Awake has run.
 */
using UnityEngine;

namespace WelbeVel.Hub
{
    public abstract class PageBase : MonoBehaviour, IMenuData
    {
        private MenuBaseData _menuData;
        private bool _initialized;
        private bool _awake;

        public MenuBaseData MenuData
        {
            get { return _menuData; }
            set { SetMenuData(value); }
        }

        protected virtual void OnEnable()
        {
            if (_menuData != null)
            {
                _menuData.OnDataChange += PreMenuUpdate;
                PreMenuUpdate();
            }

            Account.Instance.OnChanged += PreMenuUpdate;
            EventManager.OnLanguageChanged += PreMenuUpdate;
        }

        protected virtual void OnDisable()
        {
            if (_menuData != null)
            {
                _menuData.OnDataChange -= PreMenuUpdate;
            }

            Account.Instance.OnChanged -= PreMenuUpdate;
            EventManager.OnLanguageChanged -= PreMenuUpdate;
        }

        protected virtual void SetMenuData(MenuBaseData MenuData)
        {
            if (_menuData != null)
            {
                _menuData.OnDataChange -= PreMenuUpdate;
            }

            // MenuDataSwitched runs before the field is replaced, so _menuData still holds the old
            // data during that call.
            if (MenuData != null && MenuData != _menuData)
            {
                MenuDataSwitched(_menuData, MenuData);
            }

            MenuBaseData lastMenuData = _menuData;
            _menuData = MenuData;

            if (MenuData != null)
            {
                // While the page is disabled the handler stays off, and OnEnable adds it when the
                // page turns on. The unsubscribe above keeps it from being added twice when the
                // same data is set again.
                if (isActiveAndEnabled)
                {
                    _menuData.OnDataChange += PreMenuUpdate;
                }

                if (!_initialized)
                {
                    _initialized = true;
                    Init();
                }

                // Before Awake no refresh happens here; OnEnable runs the update once the object
                // is enabled.
                if (lastMenuData != MenuData && _awake)
                {
                    PreMenuUpdate();
                }
            }
        }

        protected virtual void Awake()
        {
            _awake = true;
        }

        protected virtual void Init()
        {

        }

        private void PreMenuUpdate()
        {
            // Unity's overloaded equality reports a destroyed object as null, so events still
            // holding this handler do nothing after the page is destroyed.
            if (this == null)
            {
                return;
            }

            MenuUpdate();
        }

        protected virtual void MenuUpdate()
        {

        }

        protected virtual void MenuDataSwitched(MenuBaseData oldData, MenuBaseData newData)
        {

        }
    }
}
