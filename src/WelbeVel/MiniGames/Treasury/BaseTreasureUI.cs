/*
 * Abstract base for treasure slot screens. On Awake it loads the shared TreasuryItemsData and
 * builds one slot button per MaxSlots under SlotParent, each wired to ShowTreasure with its own
 * index. While enabled it listens both to language changes and to Data.OnChanged, and both routes
 * lead to OnChanged. OnChanged refreshes _slotOnlyTreasureIndex from the saved list. Subclasses
 * override SetLocalizationText, OnChanged and ShowTreasure to draw the slots and act on them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.UI;
using WelbeVel.Utility;

namespace WelbeVel.MiniGames.Treasury
{
    public abstract class BaseTreasureUI : MonoBehaviour
    {
        [Header("Treasury Data")]
        public TreasuryItemsData Data;
        
        [Header("Slot")]
        public TreasurySlotItem TreasurySlotPrefab;
        public Transform SlotParent;
        protected TreasurySlotItem[] SlotItems;
        /// <summary>
        /// Holds positions in the full Data.TreasureSaveData of the SlotOnly entries, in save
        /// order, so the n-th slot maps to the n-th such entry.
        /// </summary>
        protected List<int> _slotOnlyTreasureIndex = new List<int>();
        
        protected virtual void Awake()
        {
            // Load runs before CreateSlotItems so the saved list exists. Load also raises
            // Data.OnChanged, but nothing is subscribed yet, because Unity calls Awake before
            // OnEnable.
            Data.Load();

            CreateSlotItems();
        }

        protected virtual void OnEnable()
        {
            LocalizationManager.OnLocalizeEvent += SetLocalizationText;
            Data.OnChanged += OnChanged;
            // Called directly so the text and slot data are current on every enable, not only
            // after the next language change or save.
            SetLocalizationText();
        }

        protected virtual void OnDisable()
        {
            LocalizationManager.OnLocalizeEvent -= SetLocalizationText;
                Data.OnChanged -= OnChanged;

        }

        protected virtual void CreateSlotItems()
        {
            SlotItems = new TreasurySlotItem[Data.MaxSlots];

            for (int i = 0; i < Data.MaxSlots; i++)
            {
                var newSlotItem = Instantiate(TreasurySlotPrefab.gameObject, SlotParent);
                UtilityFunctions.ResetLocalRectTransform((RectTransform)newSlotItem.transform);
                SlotItems[i] = newSlotItem.GetComponent<TreasurySlotItem>();
            }

            for (int i = 0; i < SlotItems.Length; i++)
            {
                // Copies i so each lambda captures its own index; the for-loop variable is shared,
                // so capturing it would give every button the final value of i.
                int tempIndex = i;
                SlotItems[i].Button.onClick.AddListener(() => ShowTreasure(tempIndex));
            }
        }

        /// <summary>
        /// Joins the public static ItemName of each type named in StringTypes (resolved by
        /// Type.GetType) with ", ", so two names give "A, B". A type without that property adds no
        /// name, and null input returns an empty string.
        /// </summary>
        protected string GetTreasureContainsList(string[] StringTypes)
        {
            string containing = string.Empty;

            if (StringTypes != null)
            {
                for (int i = 0; i < StringTypes.Length; i++)
                {
                    Type typeInfo = Type.GetType(StringTypes[i]);

                    PropertyInfo property = typeInfo.GetProperty("ItemName",
                        BindingFlags.Static | BindingFlags.Public);

                    if (property != null)
                    {
                        string itemName = property.GetValue(null, null) as String;
                        containing += itemName;

                        if (i + 1 < StringTypes.Length)
                        {
                            containing += ", ";
                        }
                    }
                }
            }

            return containing;
        }

        protected virtual void SetLocalizationText()
        {
            OnChanged();
        }

        protected virtual void OnChanged()
        {
            _slotOnlyTreasureIndex = Data.GetSavedSlotOnlyTreasureIndex();
        }

        protected virtual void ShowTreasure(int index)
        {
            
        }
    }
}
