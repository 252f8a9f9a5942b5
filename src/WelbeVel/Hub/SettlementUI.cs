/*
 * Runs the settlement hub screen: a faction flag, an affinity bar with an arrow and rank text, and
 * a difficulty header, all driven by the SettlementAddon in the menu data. SetMenuData resolves
 * the faction, passes the menu data to the switch menus and listed objects, adds or updates a
 * component for each addon, then refreshes affinity and header. Affinity comes from NationsManager
 * with 0.5 as the default and is tweened into the bar. While enabled, the screen follows
 * NationsManager data changes and localization changes. At very low affinity, a popup offers a
 * reward video that restores some affinity.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using WelbeVel.Quests;
using DG.Tweening;
using WelbeVel.Ads;
using WelbeVel.UI;
using System;

namespace WelbeVel.Hub
{
    public class SettlementUI : HubMenuBase
    {
        [Header("Settlement")]
        public Image FractionFlagIcon, FractionFlag;
        public Image BarFill, Arrow, AffinityDevidePrefab;
        public Text AffinityText;

        [Header("Popup"), MenuName]
        public string AffinityLowPopup;

        protected QuestPopup questPopup;

        [Header("Headers")]
        public Image Header;
        public Sprite[] HeadersLvl;

        [Space]
        public UISwitchMenu[] UISwitchMenus;
        public GameObject[] MenuDataObjects;

        protected SettlementAddon _settlementAddon;

        protected override void Awake()
        {
            base.Awake();

            if (Arrow != null)
            {
                // Starts the arrow and bar at the midpoint, the same 0.5 passed as the default to
                // NationsManager.GetAffinity.
                SetAffinity(0.5f);
            }

            // Dividers are created once per component, in Awake, not on every data change.
            SetAffinityDeviders();
        }

        protected override void SetMenuData(MenuBaseData menuData)
        {
            base.SetMenuData(menuData);
            _settlementAddon = menuData.GetAddon<SettlementAddon>();

            // Without the addon, it logs and stops, so flags, switch menus, addon components,
            // affinity and header keep their previous state.
            if (_settlementAddon == null)
            {
                Debug.LogError("Settlement Addon is missing in the Menu Data");
                return;
            }

            Database.Faction faction = Database.Instance.GetFaction(_settlementAddon.Faction);

            if (faction != null)
            {
                if (FractionFlagIcon != null)
                    FractionFlagIcon.sprite = faction.Icon;

                if (FractionFlag != null)
                    FractionFlag.sprite = faction.Settlement;
            }

            foreach (UISwitchMenu menu in UISwitchMenus)
            {
                if (menu != null)
                {
                    SetSwitchMenuMenuData(menu, menuData);
                }
            }

            SpawnAddonComponent(menuData);
            UpdateAffinity();
            SetObjsMenuMenuData(MenuDataObjects, menuData);
            SetHeader();
        }

        public virtual void SpawnAddonComponent(MenuBaseData menuData)
        {
            foreach (MenuAddon addon in menuData.Addons)
            {
                if (addon != null && addon.AddonComponentType != null)
                {
                    // Reuses a component of the addon's type when GetComponent finds one,
                    // otherwise adds it; each addon then configures that component.
                    Component component = gameObject.GetComponent (addon.AddonComponentType) ?? gameObject.AddComponent(addon.AddonComponentType);

                    addon.UpdateComponent(component);
                }
            }
        }

        protected override void OnEnable ()
        {
            base.OnEnable ();

            NationsManager.OnDataChanged += UpdateAffinity;
            LocalizationManager.OnLocalizeEvent += SetLocalizationText;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (UISwitchMenu != null)
            {
                // Resets the base switch menu to its first tab, so the screen reopens there.
                UISwitchMenu.SetSelection(0);
            }

            NationsManager.OnDataChanged -= UpdateAffinity;
            LocalizationManager.OnLocalizeEvent -= SetLocalizationText;
        }

        protected void UpdateAffinity ()
        {
            float affinity = NationsManager.GetAffinity (_settlementAddon.Faction, 0.5f);

            if (MenuData != null)
            {
                AnimateFractionFillAmount (affinity);
            }

            // Six steps split the range: affinity 0.08 gives 0.48, which rounds to 0 and opens the
            // popup, while 0.09 gives 0.54 and does not. The check repeats on every data change.
            if(Mathf.RoundToInt(affinity * 6) == 0)
            {
                // The message box is cast with as, so questPopup is null if Custom2 does not
                // produce a QuestPopup.
                questPopup = MenuManager.Instance.MessageBox(ScriptLocalization.Get("Quests/Affinity message"), ScriptLocalization.Get("Quests/Affinity is Low"), MessageType.Custom2, OnMessageBoxConformClick, OnMessageBoxCancelClick) as QuestPopup;
            }
        }

        protected void SetLocalizationText ()
        {
            if (AffinityText != null && MenuData != null)
            {
                AffinityText.text = NationsManager.GetAffinityRankName(NationsManager.GetAffinity(_settlementAddon.Faction, 0.5f));
            }
        }

        protected void AnimateFractionFillAmount (float value)
        {
            if (BarFill == null)
            {
                return;
            }

            // Killing the running tween stops two tweens from driving the bar at once.
            if (_fillTween != null)
            {
                _fillTween.Kill ();
            }
                
            // Tweens from the bar's current fill to the target over 1 second. SetUpdate(true)
            // makes it ignore Time.timeScale.
            _fillTween = DOVirtual.Float (BarFill.fillAmount, value, 1f, (float a) =>
            {
                SetAffinity (a);
            }).SetUpdate(true);
        }

        protected void SetAffinity (float value)
        {
            if (BarFill != null)
            {
                BarFill.fillAmount = value;

                RectTransform rect = BarFill.rectTransform;

                if (Arrow != null)
                {
                    RectTransform arrowRect = (RectTransform)Arrow.transform;
                    // The arrow spans the bar's centre plus or minus half its width.
                    float halfWidth = rect.rect.width / 2f;
                    var pos = arrowRect.anchoredPosition3D;
                    // Clamping keeps the arrow just inside the bar's ends; on a 200-wide bar
                    // centred at 0, a value of 0.5 gives x = 0 and 0 gives x = -198.
                    pos.x = Mathf.Lerp(rect.anchoredPosition3D.x - halfWidth, rect.anchoredPosition3D.x + halfWidth, Mathf.Clamp(value, 0.01f, 0.99f));
                    arrowRect.anchoredPosition3D = pos;
                }

                if (AffinityText != null)
                {
                    // The rank text follows the animated value, so the name can change during the
                    // tween.
                    AffinityText.text = NationsManager.GetAffinityRankName(value);
                }
            }
        }

        protected void SetAffinityDeviders ()
        {
            if (AffinityDevidePrefab == null || BarFill == null)
            {
                return;
            }

            // One divider per RelationType name.
            int steps = Enum.GetNames(typeof(RelationType)).Length;

            for (int i = 0; i < steps; i++)
            {
                GameObject div = Instantiate (AffinityDevidePrefab.gameObject, BarFill.transform);

                RectTransform rect = BarFill.rectTransform;

                Vector3 pos = rect.anchoredPosition3D;

                float halfWidth = rect.rect.width / 2f;

                // Dividers sit at i / steps; with 4 names, at 0, 0.25, 0.5 and 0.75 of the width,
                // and none at the right end.
                pos.x = Mathf.Lerp(rect.anchoredPosition3D.x - halfWidth, rect.anchoredPosition3D.x + halfWidth, (float)i / steps);
                pos.y = 0;
                ((RectTransform)div.transform).anchoredPosition3D = pos;
            }
        }

        protected void SetHeader()
        {
            if (Header != null && HeadersLvl != null && HeadersLvl.Length > 0)
            {
                // Difficulty 1 selects the first header; lower values clamp to the first and
                // higher ones to the last.
                Header.sprite = HeadersLvl[Mathf.Clamp((int)_settlementAddon.Difficulty - 1, 0, HeadersLvl.Length - 1)];
            }
        }

        protected void OnMessageBoxCancelClick()
        {
            // Declining closes the whole settlement frame, not only the popup.
            MenuManager.Instance.CloseMenu ("SettlementFrame");
        }

        protected void OnMessageBoxConformClick()
        {
            // When the ShowRewardVideo callback runs, it passes 0.15 to
            // NationsManager.SetAffinity, saves, and closes the popup named by AffinityLowPopup.
            // Since 0.15 × 6 = 0.9 rounds to 1, that value is above the popup threshold.
            VideoAdHandler.ShowRewardVideo(() =>
            {
                NationsManager.SetAffinity (_settlementAddon.Faction, 0.15f);
                NationsManager.Save ();
                MenuManager.Instance.CloseMenu (AffinityLowPopup);
            });
        }
    }
}
