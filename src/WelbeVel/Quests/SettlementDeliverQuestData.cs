/*
 * Holds the runtime state of a delivery quest. Until the quest is marked complete, UpdateQuest
 * copies the ship inventory count of ItemType into CurrentAmount. Once enough items are carried,
 * GetRequiredLocations reports the current destination. ClaimQuest runs at a location. It removes
 * the items, advances DeliverIndex, and either loads the next leg from the asset or, after the
 * last leg, sends the player to QuestOwner. The base claim grants rewards only at the end.
 */
using System;
using UnityEngine;
using WelbeVel.Utility;
using WelbeVel.UI;
using XmlIgnore = System.Xml.Serialization.XmlIgnoreAttribute;

namespace WelbeVel.Quests
{
    [Serializable]
    public class SettlementDeliverQuestData : SettlementQuestMissionData
    {
        /// <summary>
        /// The index of the leg being delivered, starting at 0 for the first leg set by
        /// LoadMission. Each successful delivery adds one.
        /// </summary>
        public int DeliverIndex;
        [NonSerialized, XmlIgnore]
        protected LocationID[] _requiredLocations = null;

        public override bool ShowProgressBar => !QuestIsComplete;

        public override bool ShowInActiveQuest => LocationID != QuestOwner && !QuestIsComplete;

        public override Sprite ObjectiveIcon
        {
            get
            {
                if (QuestIsComplete)
                    return Database.Instance.GetFaction(FactionOwner).Icon;

                return Database.Instance.GetItem(ItemType).Icon;
            }
        }

        public override LocationID[] GetRequiredLocations()
        {
            UpdateQuest();
            // Example: Amount 5 with 6 items in the ship inventory returns the destination. With 4
            // items, the method returns null.
            if (CurrentAmount >= Amount || QuestIsComplete)
            {
                if (_requiredLocations == null)
                {
                    _requiredLocations = new LocationID[1] { LocationID };
                }
                else
                {
                    _requiredLocations[0] = LocationID;
                }
                return _requiredLocations;
            }
          
            return null;
        }

        public override string GetDescription()
        {
            if (QuestIsComplete)
                return I2.Loc.ScriptLocalization.Get("Quests/Claim reward");

            return I2.Loc.ScriptLocalization.Get("Quests/Deliver Description Structure").Replace("%{ITEM_AMOUNT}", Amount.ToString()).
                Replace("%{ITEM_TYPE_SINGULAR_PLURAL}", I2.Loc.ScriptLocalization.Get("Resources/Item_" + ItemType.ToString() + (Amount > 1 ? "_plural" : "_singular"))).
                Replace("%{LOCATION_NAME}", GetGameplayNames.GetLocationName(LocationID));
        }

        public override bool IsQuestIsComplete(LocationID location = LocationID.None)
        {
            // Only the current destination counts, so the default None is never complete unless
            // LocationID is None.
            if (location != LocationID)
                return false;

            return CurrentAmount >= Amount|| QuestIsComplete;
        }

        public override void UpdateQuest(LocationID location = LocationID.None)
        {
            if (!QuestIsComplete)
            {
                // Progress is frozen once QuestIsComplete is set, so selling items afterwards does
                // not change it.
                CurrentAmount = (uint)Account.Instance.GetItemCount(InventoryType.ShipInventory, ItemType);
            }
        }

        public override bool ClaimQuest(Vector3 UILocation, LocationID location = LocationID.None)
        {
            SettlementDeliverQuest SQ = SettlementQuestData as SettlementDeliverQuest;

            // Without a delivery asset, the quest is marked complete and reported as claimed, with
            // no items removed and no rewards granted.
            if (SQ == null)
            {
                QuestIsComplete = true;
                return true;
            }

            // On the return trip QuestIsComplete is already true, so the items are not removed a
            // second time.
            if (!QuestIsComplete)
            {
                Account.Instance.RemoveInventoryItem(InventoryType.ShipInventory, new InventoryItem(ItemType, Amount));
                DeliverIndex++;
            }

            // Example with three legs: the first delivery moves DeliverIndex from 0 to 1 and loads
            // leg 1. The third delivery reaches 3 and falls to the else branch.
            if (DeliverIndex < SQ.DeliverLocations.Length)
            {
                // DeliverIndex - 1 is the leg just delivered, so its dialogue plays before the
                // next leg replaces the fields.
                DialogueText.ShowDialogue(SQ.DeliverLocations[DeliverIndex - 1].DeleverDialogue);
                Amount = SQ.DeliverLocations[DeliverIndex].Amount;
                ItemType = SQ.DeliverLocations[DeliverIndex].ItemType;
                LocationID = SQ.DeliverLocations[DeliverIndex].DeleverLocation;
                QuestIsComplete = false;
            }
            else
            {
                if (QuestIsComplete && LocationID == location)
                {
                    return base.ClaimQuest(UILocation, location);
                }
                else if (location == QuestOwner)
                {
                    return base.ClaimQuest(UILocation, location);
                }
                else
                {
                    // After the final leg is delivered away from the owner, its dialogue plays and
                    // the quest waits for a claim at QuestOwner.
                    DialogueText.ShowDialogue(SQ.DeliverLocations[DeliverIndex - 1].DeleverDialogue);
                    LocationID = QuestOwner;
                    QuestIsComplete = true;
                }
            } 
            // false tells the caller the quest is still active.
            return false;
        }

    }
}
