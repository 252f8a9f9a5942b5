using System;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.UI;

namespace WelbeVel.Hub
{
    /// <summary>
    /// The market's panel for the selected good: icon, name, price and the amount queued to buy or
    /// sell. The plus and minus buttons change the amount by Step, within what the player may hold
    /// (max player amount less what is owned) and what the market has (max shop amount); each
    /// change is reported as OnChange(delta, item type).
    /// </summary>
    public class MarketCurrentItem : MonoBehaviour
    {
        public UIButton AddButton;
        public UIButton RemoveButton;
        public int Step = 1;
        [Space]
        public Image Icon;
        public Text NameText;
        public Text PriceText;
        public Text AmountText;
        public Text OwnedText;
        public GameObject Locked;

        public Action<int, ItemType> OnChange;

        protected int _amount;
        protected int _maxPlayerAmount;
        protected int _maxShopAmount;
        protected int _ownedAmount;
        protected bool _active = true;

        public ItemType ItemType { get; set; }

        public int Amount
        {
            get { return _amount; }
            set
            {
                _amount = Mathf.Max(value, 0);
                Redraw();
            }
        }

        /// <summary>
        /// The most that can be queued: room left for the player, capped by the market's stock.
        /// </summary>
        protected int MaxAmount
        {
            get { return Mathf.Max(Mathf.Min(_maxPlayerAmount - _ownedAmount, _maxShopAmount), 0); }
        }

        protected virtual void Awake()
        {
            if (AddButton != null) AddButton.onClick.AddListener(OnClickAdd);
            if (RemoveButton != null) RemoveButton.onClick.AddListener(OnClickRemove);
        }

        /// <summary>
        /// Whether the panel can be used (the market's lowest tier is reached).
        /// </summary>
        public void SetActive(bool value)
        {
            _active = value;
            if (Locked != null) Locked.SetActive(!value);
            Redraw();
        }

        public void SetIcon(Sprite sprite)
        {
            if (Icon != null) Icon.sprite = sprite;
        }

        public void SetPrice(int price)
        {
            if (PriceText != null) PriceText.text = price.ToString();
        }

        public void SetName(ItemType type)
        {
            if (NameText == null) return;
            Database.Item item = Singleton<Database>.Instance != null ? Singleton<Database>.Instance.GetItem(type) : null;
            string name = item != null && !string.IsNullOrEmpty(item.Name) ? item.Name : type.ToString();
            string localized = I2.Loc.ScriptLocalization.Get(name);
            NameText.text = string.IsNullOrEmpty(localized) ? name : localized;
        }

        public void SetMaxPlayerAmount(int value)
        {
            _maxPlayerAmount = value;
            Redraw();
        }

        public void SetMaxShopAmount(int value)
        {
            _maxShopAmount = value;
            Redraw();
        }

        public void SetOwnedAmount(int value)
        {
            _ownedAmount = value;
            if (OwnedText != null) OwnedText.text = value.ToString();
            Redraw();
        }

        protected virtual void OnClickAdd()
        {
            ChangeAmount(Mathf.Max(Mathf.Min(Step, MaxAmount - _amount), 0));
        }

        protected virtual void OnClickRemove()
        {
            ChangeAmount(-Mathf.Min(Step, _amount));
        }

        protected void ChangeAmount(int delta)
        {
            if (!_active || delta == 0) return;
            Amount = _amount + delta;
            if (OnChange != null) OnChange(delta, ItemType);
        }

        protected void Redraw()
        {
            if (AmountText != null) AmountText.text = _amount.ToString();
            if (AddButton != null) AddButton.Interactable = _active && _amount < MaxAmount;
            if (RemoveButton != null) RemoveButton.Interactable = _active && _amount > 0;
        }
    }
}
