/*
 * Hub button that opens a menu, optionally after a delay, hands its MenuData to that menu and can
 * move the shop camera to its target. It listens for menu changes. When another menu opens, it
 * shrinks to zero and deactivates, and it grows back for its own hub menu or "DailyRewards". On
 * iPhone, a force-touch component opens the upgrade info menu instead and blocks the next normal
 * open. An optional slider shows level progress plus build progress.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.UI;
using I2.Loc;

namespace WelbeVel.Hub
{
    public class HubMenuButton : MonoBehaviour, IWorldUITarget
    {
        [MenuName]
        [Header("Button")]
        public string MenuId;
        public float Delay;
        public bool CloseParentMenu = true;
        public bool SaveMenuToHistory = true;
        public UIButton Button;

        public Text  NameText;
        public Image LevelSlider;

        [Header("Hub Menu")]
        public MenuBaseData MenuData;
        public CameraSetting CameraSetting;
        protected ShopCamera _shopCamera;

        [MenuName]
        [Header("Tween")]
        public string HubMenu;
        public Ease  Ease;
        protected Tween _tweenEnable;
        protected Tween _tweenDisable;

        [Header("Camera")]
        public bool UseCameraFocus = true;
        public float Duration      = 0.5f;

        private Tween clickTween;
        private Tween tween;

        public float timer;

        private iOSForceTouchButton _forceButton;
        private bool _shouldBlockMenuOpen;

        public Transform Target { get; set; }

        /// <summary>
        /// Caches the first camera carrying a ShopCamera. FocusCamera searches again later if none
        /// was found.
        /// </summary>
        protected virtual void Awake()
        {
            foreach (var item in Camera.allCameras)
            {
                _shopCamera = item.GetComponent<ShopCamera>();
                if (_shopCamera != null)
                {
                    break;
                }
            }

            if (Button != null)
            {
                Button.onClick.AddListener(OnPointerClick);
            }

            if (MenuManager.Instance != null)
            {
                MenuManager.Instance.OnMenuChanged += OnMenuChanged;
            }

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                if (Button != null)
                {
                    // On iPhone the force-touch component also forwards plain clicks to
                    // OnPointerClick, in addition to the Button listener added above.
                    _forceButton = Button.gameObject.AddComponent<iOSForceTouchButton>();
                    if (_forceButton == null)
                    {
                        Debug.LogError("HubMenuButton: Cant add component [iOSForceTouchButton] !");
                    }
                    else
                    {
                        _forceButton.OnForceClick += OnForceTouch;
                        _forceButton.OnClick      += OnPointerClick;
                    }
                }
            }
        }

        /// <summary>
        /// Hub events and localization are subscribed only while enabled. The MenuManager
        /// subscription lasts until OnDestroy.
        /// </summary>
        protected virtual void OnEnable()
        {
            HubEvents.OnMenuClosed += MenuClosed;
            HubEvents.OnMenuOpened += OnMenuChanged;
            LocalizationManager.OnLocalizeEvent += SetLocalizationText;
            SetLocalizationText();
        }

        protected virtual void OnDisable()
        {
            HubEvents.OnMenuClosed -= MenuClosed;
            HubEvents.OnMenuOpened -= OnMenuChanged;
            LocalizationManager.OnLocalizeEvent -= SetLocalizationText;
        }

        protected void SetLocalizationText()
        {
            if (NameText != null && MenuData != null)
            {
                NameText.text = ScriptLocalization.Get(MenuData.Name);
            }
        }

        /// <summary>
        /// Fill equals level progress plus the current build progress divided by the maximum level.
        /// Example: level01 0.4, build 0.5, max level 5 gives 0.4 + 0.1 = 0.5.
        /// </summary>
        protected virtual void Update()
        {
            if (LevelSlider != null)
            {
                float buildTime01 = (float)MenuData.GetCurrentBuildTime01();
                buildTime01           /= MenuData.GetMaxLevel();
                LevelSlider.fillAmount = MenuData.GetLevel01() + buildTime01;
            }
        }

        protected virtual void OnDestroy()
        {
            if (MenuManager.Instance != null)
            {
                MenuManager.Instance.OnMenuChanged -= OnMenuChanged;
            }
        }

        protected virtual void OnMenuChanged(MenuInfo menuInfo)
        {
            OnMenuChanged(menuInfo.Name);
        }

        /// <summary>
        /// Any menu other than HubMenu or "DailyRewards" hides the button. Otherwise the button is
        /// shown again.
        /// </summary>
        protected virtual void OnMenuChanged(string menuId)
        {
            if (menuId != HubMenu && menuId != "DailyRewards")
            {
                if (_tweenDisable == null || !_tweenDisable.IsPlaying() || !_tweenDisable.IsComplete())
                {
                    if (_tweenEnable != null)
                    {
                        _tweenEnable.Kill();
                    }

                    // Each button's delay is 0.2 s times its sibling index, so siblings animate
                    // one after another (index 3 waits 0.6 s). SetUpdate(true) makes the tween
                    // ignore time scale.
                    _tweenDisable = transform.DOScale(Vector3.zero, Duration).SetEase(Ease).SetDelay(transform.GetSiblingIndex() * 0.2f).SetUpdate(true);
                    _tweenDisable.OnComplete(() =>
                    {
                        // The GameObject is deactivated only once the shrink finishes.
                        gameObject.SetActive(false);
                    });

                    Button.Interactable = false;
                }
                else
                {
                    Button.Interactable = false;
                }
            }
            else
            {
                if (_tweenEnable == null || !_tweenEnable.IsPlaying())
                {
                    if (_tweenDisable != null)
                    {
                        _tweenDisable.Kill();
                    }

                    // The object must be active again before its scale tween can run.
                    gameObject.SetActive(true);
                    _tweenEnable = transform.DOScale(Vector3.one, Duration).SetEase(Ease).SetDelay(transform.GetSiblingIndex() * 0.2f).SetUpdate(true);

                    Button.Interactable = true;
                }
            }
        }

        /// <summary>
        /// Ignored while a force touch has blocked normal opening. The button stays
        /// non-interactable until a menu change re-enables it.
        /// </summary>
        public virtual void OnPointerClick()
        {
            if (!_shouldBlockMenuOpen)
            {
                MenuData.Active = true;
                if (clickTween != null)
                {
                    // Killing a pending delayed open prevents a second click from opening the menu
                    // twice.
                    clickTween.Kill();
                }

                if (Delay != 0)
                {
                    // The delayed call ignores time scale, so a paused game still opens the menu.
                    clickTween = DOVirtual.DelayedCall(Delay, () =>
                    {
                        OpenMenu(MenuId);
                    }, true).SetUpdate(true);
                }
                else
                {
                    OpenMenu(MenuId);
                }

                if (UseCameraFocus)
                {
                    FocusCamera();
                }

                Button.Interactable = false;
            }
        }

        /// <summary>
        /// Every IMenuData component on the target menu's root receives this button's MenuData
        /// before the menu opens. HubEvents.MenuOpened is raised after the MenuManager call.
        /// </summary>
        protected void OpenMenu(string menuId)
        {
            MenuInfo info = MenuManager.Instance.GetMenuInfo(menuId);
            if (info != null && info.MenuRect != null)
            {
                var comps = info.MenuRect.GetComponents<IMenuData>();
                foreach (var menu in comps)
                {
                    menu.MenuData = MenuData;
                }
            }

            MenuManager.Instance.OpenMenu(menuId, CloseParentMenu, SaveMenuToHistory);
            HubEvents.MenuOpened(menuId);
        }

        public virtual void FocusCamera()
        {
            if (_shopCamera == null)
            {
                _shopCamera = FindObjectOfType<ShopCamera>();
            }

            if (_shopCamera != null)
            {
                _shopCamera.SetCameraSettings(CameraSetting, Target);
            }
        }

        /// <summary>
        /// Clears MenuData.Active for any closed menu id, not only this button's.
        /// </summary>
        void MenuClosed(string id)
        {
            MenuData.Active = false;
        }

        /// <summary>
        /// The block flag is cleared on every force event and set again only for light or hard
        /// presses. It therefore stays set across clicks until the next force event.
        /// </summary>
        void OnForceTouch(EiOSTouchType forceType)
        {
            _shouldBlockMenuOpen = false;
            switch (forceType)
            {
                case EiOSTouchType.Light:
                case EiOSTouchType.Hard:
                    OpenMenu(UpgradeInfo.UPGRADE_INFO_MENU_ID);
                    _shouldBlockMenuOpen = true;
                    break;
            }
        }
    }
}
