/*
 * Lets the player choose a crew target for the current ship on a slider and buy the difference
 * with hard currency. UpdateMenu looks up the ship's GaragePlayer through the "Shop" item select,
 * stores its crew capacity and pushes the current crew ratio into the slider. CrewAmmountChanged
 * then clamps the slider so it cannot drop below the crew already owned, and works out the recruit
 * count, price, bonus texts and button state from it. A purchase adds the stored recruit count,
 * saves the ship and reruns CrewAmmountChanged. While the page is enabled, account and menu data
 * change events trigger a refresh.
 */
using UnityEngine.UI;
using UnityEngine;
using WelbeVel.UI;
using WelbeVel.Utility;
using WelbeVel.Analytics;
using UnityEngine.EventSystems;
using WelbeVel.MiniGames.Treasury;
using DG.Tweening;
using I2.Loc;

namespace WelbeVel.Hub
{
    public class CrewPage : MonoBehaviour, IMenuData
    {
        protected MenuBaseData _menuData;

        [Header("CrewPage")]
        public Text ReloadBonusText;
        public Text SpeedBonusText;
        public Text CrewAmmountText;
        public Slider CrewAmmountSlider;
        public Image CurrentFill;

        [Header("Button")]
        public UIButton RecruitButton;
        public Text RecruitAmmountText;

        /// <summary>
        /// Number of crew between the owned count and the slider target. The purchase and the
        /// language refresh both read it.
        /// </summary>
        protected int _recruitToAdd;
        protected int _recruitPrice;

        protected GaragePlayer _garagePlayer;

        /// <summary>
        /// Crew capacity, rounded to a whole number but kept as a float so that CurrentCrew /
        /// _maxCrew gives a ratio from 0 to 1.
        /// </summary>
        protected float _maxCrew;

        public MenuBaseData MenuData
        {
            get { return _menuData; }
            set { SetMenuData(value); }
        }

        protected virtual void Awake()
        {
            if (RecruitButton != null)
            {
                RecruitButton.onClick.AddListener(OnClickRecruitButton);
            }

            if(CrewAmmountSlider != null)
            {
                CrewAmmountSlider.onValueChanged.AddListener(CrewAmmountChanged);
            }
            
            EventManager.OnLanguageChanged += OnLanguageChanged;
        }

        void OnDestroy()
        {
            EventManager.OnLanguageChanged -= OnLanguageChanged;
        }

        protected void OnEnable()
        {
            Account.Instance.OnChanged += UpdateMenu;

            if (MenuData != null)
            {
                MenuData.OnDataChange += UpdateMenu;
                UpdateMenu();
            }
        }

        protected void OnDisable()
        {
            Account.Instance.OnChanged -= UpdateMenu;

            if (MenuData != null)
            {
                MenuData.OnDataChange -= UpdateMenu;
            }
        }

        /// <summary>
        /// The handler moves from the old data to the new data only when they differ, so assigning
        /// the same data twice does not subscribe twice. The page refreshes in either case.
        /// </summary>
        protected virtual void SetMenuData(MenuBaseData menuData)
        {
            if (_menuData != menuData)
            {
                if (_menuData != null)
                {
                    _menuData.OnDataChange -= UpdateMenu;
                }

                menuData.OnDataChange += UpdateMenu;
            }

            _menuData = menuData;

            UpdateMenu();
        }

        protected void UpdateMenu()
        {
            _garagePlayer = ((Garage.GarageMenu)Garage.ItemSelect<GaragePlayer>.GetInstance("Shop")).GetItem(Account.Instance.CurrentShipId.Property);

            _maxCrew = Mathf.RoundToInt(_garagePlayer.CalcUpgrade(UpgradeSlotType.Crew));

            var newCrewValue = _garagePlayer.ShipSaveStats.CurrentCrew / _maxCrew;

            CrewAmmountSlider.value = newCrewValue;
            // Called directly as well, because the Slider raises onValueChanged only when its
            // value actually changes, and the texts still need refreshing when it does not.
            CrewAmmountChanged(newCrewValue);
        }

        protected virtual void CrewAmmountChanged(float value)
        {
            var curCrewValue = _garagePlayer.ShipSaveStats.CurrentCrew / _maxCrew;

            // The owned crew ratio is the slider's floor. Example: capacity 20 with 8 owned gives
            // a floor of 0.4, so dragging to 0.2 snaps back to 0.4 and zero recruits.
            CrewAmmountSlider.value = Mathf.Clamp(value, curCrewValue, 1.0f);
            CurrentFill.fillAmount = curCrewValue;

            // Example: a slider value of 0.75 at capacity 20 gives a target of 15, so with 8
            // owned, _recruitToAdd becomes 7.
            var newCrewAmmount = Mathf.RoundToInt(CrewAmmountSlider.value * _maxCrew);

            _recruitToAdd = Mathf.RoundToInt(newCrewAmmount - _garagePlayer.ShipSaveStats.CurrentCrew);

            if (CrewAmmountText != null)
            {
                CrewAmmountText.text = newCrewAmmount + " / " + _maxCrew;
            }

            if (RecruitAmmountText != null)
            {
                RecruitAmmountText.text = ScriptLocalization.Get("Hub/RECRUIT") + " + " + _recruitToAdd.ToString();
            }

            // The price depends on the recruit count and the menu's level.
            _recruitPrice = RewardManager.GetCrewPrice(_recruitToAdd, MenuData.GetLevel01());

            // The bonus comes from the target ratio, not the owned crew. Reload and speed show the
            // same value, multiplied by ten and rounded.
            var crewBonus = RewardManager.GetCrewBonus(CrewAmmountSlider.value);
            if (ReloadBonusText != null)
            {
                ReloadBonusText.text = Mathf.RoundToInt(crewBonus * 10) + "<size=25>%</size>";
            }

            if (SpeedBonusText != null)
            {
                SpeedBonusText.text = Mathf.RoundToInt(crewBonus * 10) + "<size=25>%</size>";
            }

            if (RecruitButton != null)
            {
                // A price of zero disables the button.
                RecruitButton.Interactable = !(_recruitPrice == 0);

                if (RecruitButton.Text != null)
                {
                    RecruitButton.Text.text = _recruitPrice.ToString();
                }
            }
        }

        /// <summary>
        /// Only the recruit label is localized, so it is the only text rebuilt here.
        /// </summary>
        private void OnLanguageChanged()
        {
            if (RecruitAmmountText != null)
            {
                RecruitAmmountText.text = ScriptLocalization.Get("Hub/RECRUIT") + " + " + _recruitToAdd.ToString();
            }
        }

        protected virtual void OnClickRecruitButton()
        {
            if (_garagePlayer == null) return;

            // Copied before the purchase so that the crew added matches the amount that was
            // priced, even if a refresh during the purchase recomputes _recruitToAdd.
            var crewtoAdd = _recruitToAdd;

            var purchasedItem = Account.Instance.HardCurrencyProperty.PurchaseItem(_recruitPrice, RecruitButton.transform.position, "Crew");

            if (purchasedItem == true)
            {
                _garagePlayer.ShipSaveStats.CurrentCrew += crewtoAdd;
                _garagePlayer.Save();
                // After the addition, the new floor equals the new crew count, so the slider
                // re-clamps and the recruit count returns to zero.
                CrewAmmountChanged(_garagePlayer.ShipSaveStats.CurrentCrew / _maxCrew);

                AnalyticsManager.CreateEvent("Tavern", "Bought Crew");
            }
        }
    }
}
