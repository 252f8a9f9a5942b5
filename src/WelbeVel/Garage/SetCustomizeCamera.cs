/*
 * Points the shop camera at the part of the selected ship being customized, following the tab
 * index of the UISwitchMenu on the same object. On enable it subscribes to index changes, finds
 * the camera, remembers the ship's sail state and opens its sails, then applies the view for the
 * current tab. On disable it restores the ship's normal shop camera view and its original sail
 * state, and unsubscribes.
 */
using UnityEngine;
using UnityEngine.Events;
using WelbeVel.UI;

namespace WelbeVel.Garage
{
    [RequireComponent(typeof(UISwitchMenu))]
    public class SetCustomizeCamera : MonoBehaviour
    {
        protected UISwitchMenu _switchMenu;

        protected ShopCamera _shopCamera;

        protected bool _initialized;

        protected GarageMenu _garageMenu;

        protected PlayerShipData _curPlayerData;

        protected bool _isSailOpen;

        protected virtual void OnEnable()
        {
            _switchMenu = GetComponent<UISwitchMenu>();

            _switchMenu.OnIndexChanged.AddListener(IndexChanged);

            if (!_initialized)
            {
                Initialize();
            }

            _garageMenu = ItemSelect<GaragePlayer>.GetInstance("Shop") as GarageMenu;
            if (_garageMenu != null && _garageMenu.CurrentItem != null)
            {
                _isSailOpen = _garageMenu.CurrentItem.IsSailOpen;
                _garageMenu.CurrentItem.SetSails(true);
            }

            IndexChanged(_switchMenu.SelectedIndex);
        }

        protected virtual void OnDisable()
        {
            if (_curPlayerData != null)
            {
                _shopCamera.UpdateCameraSettings(_curPlayerData.ShopCameraSettings);
            }

            _switchMenu.OnIndexChanged.RemoveListener(IndexChanged);

            // Cleared so the next enable runs Initialize again; the cached camera is kept, so the
            // camera search is not repeated.
            _initialized = false;

            if (_garageMenu != null && _garageMenu.CurrentItem != null)
            {
                _garageMenu.CurrentItem.SetSails(_isSailOpen);
            }
        }

        protected virtual void Initialize()
        {
            if (_shopCamera == null)
            {
                // Camera.allCameras lists only enabled cameras, so an enabled camera tagged
                // MainCamera with a ShopCamera component must exist or this line throws.
                _shopCamera = System.Array.Find(Camera.allCameras, a => a.CompareTag("MainCamera")).GetComponent<ShopCamera>();
            }

            _initialized = true;
        }
        protected virtual void IndexChanged(int index)
        {
            if (!_initialized)
            {
                Initialize();
            }

            if (_garageMenu == null || _garageMenu.CurrentItem == null)
            {
                return;
            }

            // Stored before the active check so that OnDisable restores the view of the ship most
            // recently seen.
            _curPlayerData = _garageMenu.CurrentItem.PlayerShipData;

            if (!gameObject.activeSelf || _curPlayerData == null)
            {
                return;
            }

            // Index 0 is sails, 1 is flag and 2 is skin; any other index leaves the camera as it
            // was.
            switch (index)
            {
                case 0:
                    {
                        _shopCamera.UpdateCameraSettings(_curPlayerData.SailCustomizeCameraSettings);
                    }
                    break;
                case 1:
                    {
                        _shopCamera.UpdateCameraSettings(_curPlayerData.FlagCustomizeCameraSettings);
                    }
                    break;
                case 2:
                    {
                        _shopCamera.UpdateCameraSettings(_curPlayerData.SkinCustomizeCameraSettings);
                    }
                    break;
            }
        }
    }
}
