/*
 * Inspector for a selected equipment item and a selected inventory item. It colours the inventory
 * slot against the equipment, shows a comparison while the pointer hovers or combine is held, and
 * puts a confirmation panel in front of combining. currentEquipment and currentInventory cache
 * casts of the base selections. The selection handlers and Close clear those caches so the next
 * read casts again. The base combine runs only after ConfirmCombine.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Equipment;
using WelbeVel.UI;
using WelbeVel;
using DG.Tweening;

public class EquipmentInspector : ItemInspector
{
    [Header("Equipment")]
    private InspectorSlot eqslot;
    private InspectorSlot invslot;
    public EquipmentStats Stats;

    [Header("Combine Preview")]
    public GameObject Container;
    public InspectorSlot CombineInventoryItem;
    public InspectorSlot CombineEquipmentItem;
    public InspectorSlot CombinePreviewItem;
    public UIButton ConfirmCombineButton;
    public UIButton CombineCloseButton;
    public Text ConfirmCombinePrice;
    public Image CombineEffect;
    private Tween combineTween;

    /// <summary>
    /// Casts once and caches the result. The explicit cast throws InvalidCastException if the
    /// selected slot is not an InspectorSlot.
    /// </summary>
    protected InspectorSlot EquipmentSlot { get { if (eqslot == null) { eqslot = (InspectorSlot)SelectedEquipmentSlot; } return eqslot; } }
    protected InspectorSlot InventorySlot { get { if (invslot == null) { invslot = (InspectorSlot)SelectedInventorySlot; } return invslot; } }

    Color whiteOpaque = new Color(1, 1, 1, 1);
    Color whiteTransparent = new Color(1, 1, 1, 0);

    private EquipmentData ce;
    /// <summary>
    /// Stays null while curEquipment is null or empty. Once it is cached, it does not follow
    /// curEquipment until it is set back to null.
    /// </summary>
    private EquipmentData currentEquipment
    {
        get
        {
            if (ce == null)
            {
                if (curEquipment != null && !curEquipment.IsEmpty)
                {
                    ce = (EquipmentData)curEquipment;
                }
            }
            return ce;
        }

        set
        {
            ce = value;
        }
    }

    private EquipmentData ci;
    private EquipmentData currentInventory
    {
        get
        {
            if (ci == null)
            {
                if (curInventory != null && !curInventory.IsEmpty)
                {
                    ci = (EquipmentData)curInventory;
                }
            }
            return ci;
        }

        set
        {
            ci = value;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        ConfirmCombineButton.onClick.AddListener(ConfirmCombine);
        CombineCloseButton.onClick.AddListener(ClosePreview);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnEquipmentSelected(ItemData item)
    {
        // Clears the cache so Refresh casts the new selection.
        currentEquipment = null;
        Refresh();
    }

    protected override void OnInventorySelected(ItemData item)
    {
        currentInventory = null;
        Refresh();
    }

    protected override void OnEquipmentObjectEntered()
    {
        // Only null is checked here, so an empty item still starts the comparison. Stats is hidden
        // while the comparison is shown.
        if (curEquipment != null && curInventory != null)
        {
            EquipmentSlot.SetComparison(true, curInventory);
            Stats.Hide();
        }
    }

    protected override void OnEquipmentObjectExited()
    {
        EquipmentSlot.SetComparison(false, null);
        if (curEquipment != null && !curEquipment.IsEmpty)
        {
            // Stats comes back only when the equipment is non-empty and the inventory item is of
            // the same Type.
            if (curInventory != null && curInventory.Type == curEquipment.Type)
            {
                Stats.Show();
            }
        }
    }

    /// <summary>
    /// Holding the combine button previews the comparison the same way hovering does.
    /// </summary>
    protected override void OnCombineDown()
    {
        OnEquipmentObjectEntered();
    }

    protected override void OnCombineUp()
    {
        OnEquipmentObjectExited();
    }

    /// <summary>
    /// Opens the confirmation panel instead of combining. The preview slot shows the equipment
    /// compared against the inventory item, and the price is the inventory item's.
    /// </summary>
    protected override void OnCombineClick()
    {
        Container.SetActive(true);
        CombineInventoryItem.UpdateItem(curInventory);
        CombineEquipmentItem.UpdateItem(curEquipment);
        CombinePreviewItem.UpdateItem(curEquipment);
        CombinePreviewItem.SetComparison(true, curInventory);
        ConfirmCombinePrice.text = curInventory.GetPrice().ToString();

        if (OnCombineOpened != null)
        {
            OnCombineOpened.Invoke();
        }
    }

    protected void ConfirmCombine()
    {
        // Runs the base combine handling that the override above held back.
        base.OnCombineClick();
        ClosePreview();
		
		// Kills any running flash so two tweens do not drive the same colour at once.
		if (combineTween != null)
        {
            combineTween.Kill();
        }

        // Fades to opaque over 0.85 s and back (2 yoyo loops, about 1.7 s in all), then forces
        // alpha to 0.
        combineTween = CombineEffect.DOColor(whiteOpaque, 0.85f).SetEase(Ease.OutQuad).SetLoops(2, LoopType.Yoyo).OnComplete(delegate()
        {
            CombineEffect.color = whiteTransparent;
        });
    }

    public void ClosePreview()
    {
        Container.SetActive(false);
        CombinePreviewItem.SetComparison(false, null);
    }

    public override void Close()
    {
        base.Close();
        currentEquipment = null;
        currentInventory = null;
    }

    void Refresh()
    {
        bool equipmentIsSet = (currentEquipment != null);
        bool inventoryIsSet = (currentInventory != null);

        // Compare colours need both items present and of the same Type. In every other case the
        // slot colours are reset.
        if (equipmentIsSet && inventoryIsSet && currentEquipment.Type == currentInventory.Type)
        {
            InventorySlot.SetCompareColors(currentEquipment);
        }
        else
        {
            InventorySlot.ResetColors();
        }
    }
}
