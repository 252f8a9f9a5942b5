/*
 * Shows one commander card: name, avatar, rank, perk lines and a single action button for buying,
 * selecting or a tier requirement. SetCommanderUI binds the card to a commander index and a
 * MenuBaseData. Data changes on that MenuBaseData, and changes to the account's current commander,
 * both trigger OnChanged and a full UpdateUI. Purchase and select write
 * Account.Instance.CurrentCommandorIndex, which refreshes every enabled card subscribed to it.
 * Language changes rewrite the tier label and the perk text.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.UI;
using WelbeVel;
using UnityEngine.Events;
using System.Collections.Generic;
using System;

namespace WelbeVel.Hub
{
    public class CommanderUI : MonoBehaviour
    {
        public Text Name;
        public Image Avatar;
        public Text[] Perks;
        public Text Rank;
        public Image Selected;
        /// <summary>
        /// Holds the boosts last passed to SetItemDescription, so a language change can rebuild the
        /// perk text.
        /// </summary>
        public Boost[] boost;

        [Header("Buttons")]
        public UIButton HardCurrencyButton;
        public UIButton SelectButton;
        public UIButton LevelRequiredButton;

        protected CommanderDataObject _commanderDataObject;
        protected int _commanderIndex;
        protected MenuBaseData _menuData;

        protected virtual void Awake()
        {
            if (HardCurrencyButton != null)
            {
                HardCurrencyButton.onClick.AddListener(PurchaseCommander);
            }

            if (SelectButton != null)
            {
                SelectButton.onClick.AddListener(OnSelect);
            }

            // Hides all three buttons until UpdateUI picks one.
            ButtonActive(ActiveType.None);

            // Subscribed for the object's whole lifetime, unlike the handlers tied to enable and
            // disable.
            EventManager.OnLanguageChanged += OnLanguageChanged;
        }

        private void OnDestroy()
        {
            EventManager.OnLanguageChanged -= OnLanguageChanged;
        }


        private void OnLanguageChanged()
        {
            if(LevelRequiredButton.Text != null)
            {
                // Shows the required level plus one; for example, ShopLvlRequired 2 shows Tier 3.
                LevelRequiredButton.Text.text = I2.Loc.ScriptLocalization.Get("General/Tier") + " " + (_commanderDataObject.ShopLvlRequired + 1);
            }
             
            SetItemDescription( boost);
        }

        protected void OnEnable()
        {
            Account.Instance.CurrentCommandorIndex.OnChanged += OnChanged;

            if (_menuData != null)
            {
                // Removing before adding keeps a single subscription if SetCommanderUI already
                // added one.
                _menuData.OnDataChange -= OnChanged;
                _menuData.OnDataChange += OnChanged;
            }

            // Before SetCommanderUI has run, UpdateUI returns early because no commander is set.
            OnChanged();
        }

        protected void OnDisable()
        {
            Account.Instance.CurrentCommandorIndex.OnChanged -= OnChanged;

            if (_menuData != null)
            {
                _menuData.OnDataChange -= OnChanged;
            }
        }

        /// <summary>
        /// Ignores a null menuData; a different one is swapped in, and the OnDataChange handler
        /// moves to it. index must be valid for Database.Instance.Commanders.
        /// </summary>
        public virtual void SetCommanderUI(int index, MenuBaseData menuData)
        {
            if (menuData == null)
            {
                return;
            }

            if (_menuData == null)
            {
                _menuData = menuData;
                _menuData.OnDataChange += OnChanged;
            }
            else if (_menuData != menuData)
            {
                if (_menuData != null)
                {
                    _menuData.OnDataChange -= OnChanged;
                }

                _menuData = menuData;
                _menuData.OnDataChange += OnChanged;
            }

            _commanderDataObject = Database.Instance.Commanders[index];
            _commanderIndex = index;

            UpdateUI(index, menuData);
        }

      
        /// <summary>
        /// Writes nonzero boosts as lines, three per Perks entry, each value scaled by
        /// SailsUpgradeStrength and rounded. With five boosts and two Perks texts, three lines go
        /// to Perks[0] and two to Perks[1]. If Perks runs out, arrayCount stays on the last entry
        /// and each new group overwrites it. A null Perks or a null boost array leaves the text
        /// untouched.
        /// </summary>
        protected void SetItemDescription(Boost[] _boost)
        {
            if (Perks == null)
                return; 

            if (_boost == null)
                return;

            boost = _boost;
            // BOOSTS
            string perkString = string.Empty;

            int perkCount = 0;
            int arrayCount = 0;

            List<String> LocalizedTitles = new List<string>();

            foreach (var aBoost in _boost)
            {
                if (aBoost.Value == 0)
                    continue;

                if (perkCount > 2)
                {
                    perkCount = 0;
                    arrayCount = Mathf.Min(arrayCount + 1, Perks.Length - 1);
                    perkString = string.Empty;
                }
              
                // For example, a value of 0.5 with a strength of 20 reads "+ 10".
                perkString += I2.Loc.ScriptLocalization.Get("Header/" + aBoost.Type.ToString()) + ": + " + Mathf.RoundToInt(aBoost.Value * Database.Instance.GlobalStats.SailsUpgradeStrength) + "\n";

                // The entry is rewritten after every line, so it always holds the group built so
                // far.
                Perks[arrayCount].text = perkString;

                perkCount++;
            }
        }
     

        protected void UpdateUI(int index, MenuBaseData menuData)
        {
            if (_commanderDataObject == null)
            {
                return;
            }

            if (Name != null)
            {
                Name.text = _commanderDataObject.Name;
            }

            if (Avatar != null)
            {
                Avatar.sprite = _commanderDataObject.Avatar;
            }

            if (Rank != null)
            {
                Rank.text = _commanderDataObject.Rank + "%";
            }

            if (Selected != null)
            {
                Selected.gameObject.SetActive(Account.Instance.CurrentCommandorIndex.Property == _commanderIndex);
            }

            SetItemDescription(_commanderDataObject.Boost);
   
            // The tier lock is checked first: a locked commander above the menu level shows the
            // requirement. An unlocked or never-locked one can be selected, and any other is
            // offered for purchase.
            if (menuData.GetLevel() < _commanderDataObject.ShopLvlRequired && _commanderDataObject.Locked)
            {
                if (LevelRequiredButton.Text != null)
                {
                    LevelRequiredButton.Text.text = I2.Loc.ScriptLocalization.Get("General/Tier") + " " + (_commanderDataObject.ShopLvlRequired + 1); 
                }
                ButtonActive(ActiveType.LevelRequired);
            }
            else if (Account.Instance.CommandorUnlocked(index) || _commanderDataObject.Locked == false)
            {
                ButtonActive(ActiveType.Select);
            }
            else
            {
                if (HardCurrencyButton != null && HardCurrencyButton.Text != null)
                {
                    HardCurrencyButton.Text.text = RewardManager.GetCommanderPrice(_commanderDataObject.GetAverageBoosts() * _commanderDataObject.Price).ToString();
                }
                ButtonActive(ActiveType.Buy);
            }
        }

        protected void PurchaseCommander()
        {
            // PurchaseItem returns whether the spend succeeded; only then is the commander
            // unlocked and made current. The price matches the one shown on the buy button.
            if (Account.Instance.HardCurrencyProperty.PurchaseItem(RewardManager.GetCommanderPrice(_commanderDataObject.GetAverageBoosts() * _commanderDataObject.Price), HardCurrencyButton.transform.position, _commanderDataObject.Name))
            {
                Account.Instance.UnlockCommandor(_commanderIndex);
                Account.Instance.CurrentCommandorIndex.Property = _commanderIndex;
            }
        }

        protected void OnSelect()
        {
            Account.Instance.CurrentCommandorIndex.Property = _commanderIndex;
        }

        protected void OnChanged()
        {
            // Unity's overloaded == reports a destroyed component as null, so a handler left on
            // menuData after destruction unsubscribes itself instead of touching the UI.
            if (this == null || gameObject == null)
            {
                if (_menuData != null)
                {
                    _menuData.OnDataChange -= OnChanged;
                }

                return;
            }

            UpdateUI(_commanderIndex, _menuData);
        }


        protected enum ActiveType
        {
            None,
            Buy,
            Select,
            LevelRequired
        }

        /// <summary>
        /// Shows only the button that matches value; None hides them all.
        /// </summary>
        protected void ButtonActive(ActiveType value)
        {
            if (HardCurrencyButton != null)
            {
                HardCurrencyButton.gameObject.SetActive(value == ActiveType.Buy);
            }

            if (SelectButton != null)
            {
                SelectButton.gameObject.SetActive(value == ActiveType.Select);
            }

            if (LevelRequiredButton != null)
            {
                LevelRequiredButton.gameObject.SetActive(value == ActiveType.LevelRequired);
            }
        }

        public void OnLevelRequired()
        {
            HubEvents.OpenUpgradePage();
        }
    }
}
