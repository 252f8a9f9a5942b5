/*
 * Runs a scripted equipment tutorial on top of EquipmentManager. OnEnable resets to one starter
 * cannon, and NextState steps through TutorialState in enum order, clearing both action flags at
 * each step. The selection, equip and combine hooks run the base behavior, then call NextChapter
 * when the current state expects that action. SelectItemAndSlot waits until both an equipment slot
 * and an inventory item are selected, in either order. Reaching NumberOfTypes closes the menu, and
 * OnDisable clears the first equipped slot per category, the chapter helpers and the escape
 * registration.
 */
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;
using System;
using WelbeVel.Tutorial;
using WelbeVel.UI;

namespace WelbeVel.Equipment
{
    public class TutorialEquipmentManager : EquipmentManager
    {
        TutorialState tutorialState;

        [Header("TutorialManager")]

        public TutorialChapter TutorialNarrative;

        /// <summary>
        /// In SelectItemAndSlot, doneAction1 marks an equipment slot selection and doneAction2
        /// marks an inventory selection; deselecting either one clears its flag.
        /// </summary>
        bool doneAction1;
        bool doneAction2;

        protected override bool InitOnEnable { get { return false; } }

        protected override void OnEnable()
        {
            // Starting at None makes the first NextState call land on SelectItem.
            tutorialState = TutorialState.None;

            Stats.SetStats(0, 0, 0);

            // Replaces whatever inventory data the base holds with a single generated cannon.
            data.Clear();

            //give first part (cannon)
            data.Add(new EquipmentData(EquipmentData.Generate(0, 0, EquipmentType.Cannon), true));

            // The inventory view and the first category are refreshed only when the base class's
            // initialized flag is set.
            if (initialized)
            {
                UpdateInventory();
                CategoryIndexChanged(0);
            }

            // Escape closes the tutorial menu; OnDisable unregisters this handler.
            Singleton<EscapeHandler>.Instance.Register((int)EscapableMenu.TutorialEquipment, () => 
            {
                MenuManager.Instance.CloseCurrentMenu(false);
            });
        }

        /// <summary>
        /// The save data holds three empty slots, one each for cannon, sail and hull, built through
        /// NullableItemData.
        /// </summary>
        protected override void InitEquipment()
        {
            List<ItemData> equipment = new List<ItemData>();  //save data

            //initial equipment
            equipment.Add(NullableItemData(new ItemData(), EquipmentType.Cannon));
            equipment.Add(NullableItemData(new ItemData(), EquipmentType.Sail));
            equipment.Add(NullableItemData(new ItemData(), EquipmentType.Hull));

            _equipmentSaveData = equipment.ToArray();
        }

        protected override void OnDisable()
        {
            //just in case, close the inspector if the tutorial got quit
            Inspector.Close();

            //clear equipped items
            var catCount = Categories.Length;
            // Only index 0 of each category's Equipped array is cleared, and null categories and
            // empty arrays are skipped.
            for (int i = 0; i < catCount; i++)
            {
                if (Categories[i] != null && Categories[i].Equipped.Length != 0)
                {
                    Categories[i].Equipped[0] = null;
                }
            }

            CategorySwitchMenu.SelectedIndex = 0;

            // Hides every chapter's UIHelper so none stays visible after the tutorial closes.
            var chaptCount = TutorialNarrative.chapters.Length;
            for (int i = 0; i < chaptCount; i++)
            {
                if (TutorialNarrative.chapters[i].UIHelper != null)
                    TutorialNarrative.chapters[i].UIHelper.SetActive(false);
            }

            Singleton<EscapeHandler>.Instance.UnRegister((int)EscapableMenu.TutorialEquipment, false);
        }

        protected override void RegisterTutorial()
        {
        }

        public void NextState()
        {
            // Advances one step in enum order; for example, PressEquip becomes SelectItemAndSlot.
            tutorialState++;

            doneAction1 = false;
            doneAction2 = false;
            switch (tutorialState)
            {
                case TutorialState.None:
                    break;
                case TutorialState.SelectItem:
                    break;
                case TutorialState.SelectSlot:
                    break;
                case TutorialState.PressEquip:
                    break;

                case TutorialState.SelectItemAndSlot:
                    //give a another item to player
                    var cat = Array.Find(Categories, x => x.Type == EquipmentType.Cannon);
                    cat.Inventory.Add(new EquipmentData(EquipmentData.Generate(1, 1, EquipmentType.Cannon), true));

                    Refresh();  //refresh the stats etc..

                    // A slot still selected from earlier steps already counts as the first action,
                    // so selecting only an inventory item then finishes this step.
                    doneAction1 = curEquipmentIndex != -1 || curEquipmentItem != null;
                    break;
                case TutorialState.PressSwitch:
                    break;

                case TutorialState.PressCombine:
                    break;
                case TutorialState.ProceedWithCombine:
                    break;
                case TutorialState.NumberOfTypes:
                    // NumberOfTypes marks the end of the flow and closes the menu.
                    MenuManager.Instance.CloseCurrentMenu(false);
                    break;
                default:
                    break;
            }
        }

        void NextChapter()
        {
            TutorialNarrative.NextPage();
        }

        #region protected functions

        protected override void OnEquipmentSelected(WelbeVel.Equipment.ItemData item)
        {
            base.OnEquipmentSelected(item);

            switch (tutorialState)
            {
                case TutorialState.SelectSlot:
                    NextChapter();
                    break;
                case TutorialState.SelectItemAndSlot:
                    doneAction1 = true;
                    // Whichever of the two selections comes second advances the tutorial.
                    // Selecting the inventory item first sets doneAction2 alone; selecting the
                    // slot afterwards sets doneAction1, sees doneAction2 and calls NextChapter.
                    if (doneAction2)
                        NextChapter();
                    break;
                default:
                    break;
            }
        }

        protected override void OnEquipmentDeselected()
        {
            base.OnEquipmentDeselected();

            switch (tutorialState)
            {
                case TutorialState.SelectItemAndSlot:
                    doneAction1 = false;
                    break;
                default:
                    break;
            }
        }

        protected override void OnInventorySelected(WelbeVel.Equipment.ItemData item)
        {
            base.OnInventorySelected(item);

            switch (tutorialState)
            {
                case TutorialState.SelectItem:
                    NextChapter();
                    // After advancing, both the equipment selection and the inventory selection
                    // are cleared, so the next step starts with nothing selected.
                    EquipmentDeselected();
                    curInventoryCategory.Slots.ResetSelection();

                    break;
                case TutorialState.SelectItemAndSlot:
                    doneAction2 = true;
                    if (doneAction1)
                        NextChapter();
                    break;
                default:
                    break;
            }
        }

        protected override void OnInventoryDeselected()
        {
            base.OnInventoryDeselected();

            switch (tutorialState)
            {
                case TutorialState.SelectItemAndSlot:
                    doneAction2 = false;
                    break;
                case TutorialState.PressSwitch:
                    // In PressSwitch, a deselection at once reselects the first item of the
                    // current inventory category, keeping an item selected for the switch.
                    InventorySelected(curInventoryCategory.Inventory[0]);
                    break;
                default:
                    break;
            }
        }

        protected override void OnEquip(ItemData previous,ItemData current)
        {
            base.OnEquip(previous,current);

            switch (tutorialState)
            {
                case TutorialState.PressEquip:

                    Debug.Log(previous);
                    Debug.Log(current);

                    NextChapter();
                    break;
                // A switch also goes through OnEquip, so PressSwitch advances on the next equip
                // just as PressEquip does.
                case TutorialState.PressSwitch:

                    Debug.Log(previous);
                    Debug.Log(current);

                    NextChapter();
                    break;
                default:
                    break;
            }
        }

        protected override void OnCombineOpened()
        {
            // Opening combine advances the narrative only in PressCombine; this override does not
            // call the base method.
            switch (tutorialState)
            {
                case TutorialState.PressCombine:
                    NextChapter();
                    break;
                default:
                    break;
            }
        }

        protected override void OnCombine(ItemData source, ItemData target)
        {
            base.OnCombine(source, target);

            switch (tutorialState)
            {
                case TutorialState.ProceedWithCombine:
                    NextChapter();
                    break;
                default:
                    break;
            }
        }

        protected override void OnCategoryChanged(ItemManager.Category category)
        {
            base.OnCategoryChanged(category);
        }

        /// <summary>
        /// Reports every purchase as successful without running the base purchase logic.
        /// </summary>
        protected override bool PurchaseItem(ItemData item)
        {
            return true;
        }
        #endregion

        /// <summary>
        /// NextState increments this enum, so member order is the tutorial order, and reordering
        /// the members changes the flow.
        /// </summary>
        enum TutorialState
        {
            None,
            SelectItem,
            SelectSlot,
            PressEquip,

            SelectItemAndSlot,
            PressSwitch,

            PressCombine,
            ProceedWithCombine,

            NumberOfTypes
        }
    }
}
