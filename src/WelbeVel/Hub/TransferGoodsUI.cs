/*
 * Popup for moving a chosen quantity of one item type, or for showing a treasure requirement panel
 * instead. TransferGoodsPopup stores the callbacks and limits, derives the stack size from the
 * warehouse and market data, and resets the slider. The slider then drives the delivered amount,
 * the remaining-inventory text and fill bar, and whether Deliver is enabled. Deliver passes an
 * InventoryItem to the deliver callback and then runs the close path. Closing or disabling clears
 * both callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.UI;

namespace WelbeVel.Hub
{
    public class TransferGoodsUI : MonoBehaviour
    {
        public UIButton[] CloseButtons;
        public UIButton   DeliverButton;
        public Text       AmountText;
        public Text       DeliverAmountText;
        public Text       TitleText;
        public Image      ItemImage;
        public Slider     DeliverSlider;

        [Space] public Image AmountImage;

        public ShopData ShopData;

        public GameObject TransferGoodsPanel;
        public GameObject TreasureRequirementPanel;

        protected System.Action<InventoryItem> _onDeliver;
        protected System.Action _onCancel;

        protected ItemType _itemType;
        protected int      _totalInventory;
        protected int      _maxAmount;
        protected int      _maxStackSize;

        protected MarketBuyTab.MarketItem _marketItem;

        /// <summary>
        /// The popup must be opened through this method before Deliver is usable, because it sets
        /// _maxAmount, _totalInventory and _itemType.
        /// </summary>
        public void TransferGoodsPopup(
            string              title,
            int                 totalInventory,
            int                 maxAmount,
            ItemType            type,
            System.Action<InventoryItem> onDeliver,
            System.Action       onCancel = null
        )
        {
            if (TransferGoodsPanel != null)
            {
                TransferGoodsPanel.SetActive(true);
            }

            if (TreasureRequirementPanel != null)
            {
                TreasureRequirementPanel.SetActive(false);
            }

            // Cleared before adding so handlers from an earlier popup never accumulate.
            _onDeliver = null;
            _onCancel  = null;
            _onDeliver += onDeliver;
            if (onCancel != null)
            {
                _onCancel += onCancel;
            }

            _totalInventory = totalInventory;
            _maxAmount      = maxAmount;
            _itemType       = type;
            MarketBuyTab marketBuyTab = null;
            if (ShopData != null)
            {
                marketBuyTab = ShopData.GetMenuTab<MarketBuyTab>();
            }

            if (marketBuyTab != null)
            {
                _marketItem = marketBuyTab.GetMarketItem(type);
                if (_marketItem != null)
                {
                    // Stack size is the warehouse stack size scaled by the item's market
                    // multiplier and rounded. A warehouse stack of 100 with a multiplier of 2
                    // gives 200.
                    _maxStackSize = Mathf.RoundToInt(Account.Instance.WarehouseStackSize.Property * _marketItem.MaxStackSize);
                }
                else
                {
                    _maxStackSize = Account.Instance.WarehouseStackSize.Property;
                }
            }
            else
            {
                _maxStackSize = Account.Instance.WarehouseStackSize.Property;
            }

            CalcfillAmount(totalInventory);
            DeliverSlider.value = 0;
            // Called directly so the texts refresh even when the slider already sat at 0 and
            // raised no change event.
            OnValueChanged(DeliverSlider.value);
            if (TitleText != null)
            {
                TitleText.text = title;
            }

            if (WelbeVel.Singleton<Database>.Instance != null)
            {
                ItemImage.sprite = WelbeVel.Singleton<Database>.Instance.GetItem(type).Icon;
            }

            gameObject.SetActive(true);
        }

        /// <summary>
        /// Shows only the requirement panel. The cancel callback is cleared, so closing it runs no
        /// earlier cancel handler.
        /// </summary>
        public void TreasurePopup(TreasureID treasureID)
        {
            if (TransferGoodsPanel != null)
            {
                TransferGoodsPanel.SetActive(false);
            }

            if (TreasureRequirementPanel != null)
            {
                TreasureRequirementPanel.SetActive(true);
            }

            _onCancel = null;
            gameObject.SetActive(true);
        }

        protected virtual void Awake()
        {
            for (int i = 0; i < CloseButtons.Length; i++)
            {
                CloseButtons[i].onClick.AddListener(OnClickClose);
            }

            DeliverButton.onClick.AddListener(OnClickDeliver);
            DeliverSlider.onValueChanged.AddListener(OnValueChanged);
        }

        /// <summary>
        /// Callbacks are dropped whenever the popup is hidden, so a stale handler cannot fire on a
        /// later open.
        /// </summary>
        protected virtual void OnDisable()
        {
            _onDeliver = null;
            _onCancel  = null;
            gameObject.SetActive(false);
        }

        protected void OnValueChanged(float value)
        {
            // The slider's 0..1 value is scaled by _maxAmount. With max 40 and value 0.25, 10 are
            // delivered. An inventory of 100 then shows 90 remaining.
            int num = Mathf.RoundToInt(value * _maxAmount);
            if (DeliverAmountText != null)
            {
                DeliverAmountText.text = "<size=30>x</size> " + num;
            }

            int num2 = _totalInventory - num;
            if (AmountText != null)
            {
                AmountText.text = num2.ToString();
            }

            CalcfillAmount(num2);
            DeliverButton.Interactable = num > 0;
        }

        protected void CalcfillAmount(int value)
        {
            if (AmountImage != null)
            {
                // Fill is remaining divided by stack size. Zero remaining returns 0 without
                // dividing, so that case never yields NaN.
                AmountImage.fillAmount = value == 0 ? 0 : value / (float)_maxStackSize;
            }
        }

        protected virtual void OnClickClose()
        {
            if (_onCancel != null)
            {
                _onCancel();
            }

            CloseWindow();
        }

        protected virtual void OnClickDeliver()
        {
            InventoryItem inventoryItem = new InventoryItem();
            // Uses the same rounding as OnValueChanged, so the delivered amount matches the number
            // shown.
            inventoryItem.Amount = Mathf.RoundToInt(_maxAmount * Mathf.Clamp01(DeliverSlider.value));
            inventoryItem.Type   = _itemType;
            if (_onDeliver != null)
            {
                _onDeliver(inventoryItem);
            }

            // Closing after delivery also runs the cancel callback, if one was given.
            OnClickClose();
        }

        protected void CloseWindow()
        {
            _onDeliver = null;
            _onCancel  = null;
            gameObject.SetActive(false);
        }
    }
}
