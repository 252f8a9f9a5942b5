/*
 * Shows one equipment item as a shop card. UpdateItem keeps the item only when it is
 * EquipmentData, then writes the localized title, tier, price and stats and shows either the
 * unpurchased or the purchased card. While the slot is enabled, a language change rebuilds the
 * text. Buy only hands this slot to OnPurchaseClickedCallback, which the owner sets.
 */
using I2.Loc;
using System;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.Tools;
using WelbeVel.UI;

/// <summary>
/// Shop equipment slot.
/// </summary>
public class ShopEquipmentSlot : EquipmentSlot
{
    public Action<ShopEquipmentSlot> OnPurchaseClickedCallback;
    public int Index;

    public GameObject CardObject;
    public GameObject CardPurchasedObject;

    public RectTransform PurchaseButtonPos;

    public Text TitleText;
    public Text TierText;
    public Text PriceText;

    private EquipmentStats equipmentStats;
    private WelbeVel.Equipment.EquipmentData equipmentData;

    public WelbeVel.Equipment.EquipmentData EquipmentData {
        get{
            return equipmentData;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Dropping the callback keeps the destroyed slot from holding on to the owner's handler.
        OnPurchaseClickedCallback = null;
    }

    protected override void Awake()
    {
        base.Awake();

        equipmentStats = GetComponent<EquipmentStats>();
    }


    protected override void OnEnable()
    {
        base.OnEnable();
        EventManager.OnLanguageChanged += UpdateItemStats;

    }

    protected override void OnDisable()
    {
        base.OnDisable();
        EventManager.OnLanguageChanged -= UpdateItemStats;
    }

    public void Buy()
    {
        if (OnPurchaseClickedCallback != null)
            OnPurchaseClickedCallback(this);
    }

    public override void UpdateItem(WelbeVel.Equipment.ItemData item)
    {
        base.UpdateItem(item);

        // Any other ItemData type gives null here, so UpdateItemStats returns early and the old
        // text stays.
        equipmentData = item as WelbeVel.Equipment.EquipmentData;


        UpdateItemStats();
    }


    void UpdateItemStats()
    {
        if (equipmentData == null)
            return;

        TitleText.text = ScriptLocalization.Get("Equipment/" + equipmentData.Type.ToString()).ToSentenceCase();
        TierText.text = ScriptLocalization.Get("General/Tier").ToSentenceCase() + " " + equipmentData.Tier;
        PriceText.text = equipmentData.GetPurchasePrice().ToString();

        equipmentStats.SetStats(equipmentData.Damage, equipmentData.Health, equipmentData.Speed);


        SetPurchased();
    }

    /// <summary>
    /// Reads equipmentData directly, so it needs an earlier UpdateItem call that received
    /// EquipmentData.
    /// </summary>
    public void SetPurchased()
    {
        CardObject.SetActive(!equipmentData.Purchased);
        CardPurchasedObject.SetActive(equipmentData.Purchased);
    }
}
