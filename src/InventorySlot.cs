using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WelbeVel;

/// <summary>
/// One slot of a cargo, warehouse, loot or reward list: an item type and an amount of at most
/// MaxAmount, shown as icon, amount text and a fill. A tap hands the slot to Callback.
/// </summary>
public class InventorySlot : MonoBehaviour, IPointerClickHandler
{
    public Image Icon;
    public Text AmountText;
    public Image CapacityImage;

    [HideInInspector]
    public int MaxAmount;
    [HideInInspector]
    public int IndexNum;
    public EventManager.GenericDelegate<InventorySlot> Callback;

    public ItemType Type { get; protected set; }
    public int CurrentAmount { get; protected set; }

    /// <summary>
    /// Shows the item; extraAmount is added on top of the item's own amount.
    /// </summary>
    public void Initialize(InventoryItem item, int extraAmount = 0)
    {
        Type = item != null ? item.Type : ItemType.None;
        CurrentAmount = (item != null ? Mathf.RoundToInt(item.Amount) : 0) + extraAmount;
        Redraw();
    }

    public void ResetSlot()
    {
        Type = ItemType.None;
        CurrentAmount = 0;
        Redraw();
    }

    /// <summary>
    /// Shows gold (ItemType.None) as the reward of this slot.
    /// </summary>
    public void SetGoldReward(int gold)
    {
        Type = ItemType.None;
        CurrentAmount = gold;
        Redraw();
    }

    public void ReceiveAmount(int amount, out bool success, out int amountBack)
    {
        int take = Mathf.Clamp(MaxAmount - CurrentAmount, 0, Mathf.Max(amount, 0));
        CurrentAmount += take;
        amountBack = amount - take;
        success = take > 0;
        Redraw();
    }

    public void DeductAmount(int amount, out bool success, out int amountBack)
    {
        int take = Mathf.Clamp(amount, 0, CurrentAmount);
        CurrentAmount -= take;
        amountBack = amount - take;
        success = take == amount;
        Redraw();
    }

    /// <summary>
    /// Updates the fill from CurrentAmount against MaxAmount.
    /// </summary>
    public void SetCapacity()
    {
        if (CapacityImage != null)
        {
            CapacityImage.fillAmount = MaxAmount > 0 ? Mathf.Clamp01(CurrentAmount / (float)MaxAmount) : 0f;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (CurrentAmount > 0 && Callback != null)
        {
            Callback(this);
        }
    }

    protected void Redraw()
    {
        bool empty = CurrentAmount <= 0;
        if (Icon != null)
        {
            Icon.gameObject.SetActive(!empty);
            if (!empty && Singleton<Database>.Instance != null)
            {
                Database.Item item = Singleton<Database>.Instance.GetItem(Type);
                if (item != null) Icon.sprite = item.Icon;
            }
        }
        if (AmountText != null)
        {
            AmountText.text = empty ? string.Empty : CurrentAmount.ToString();
        }
        SetCapacity();
    }
}
