/*
 * Defines the asset for a delivery quest with several legs. Each DeliverLocation gives an item, an
 * amount, a destination and a dialogue. LoadMission fills the mission data with the first leg.
 * SettlementDeliverQuestData then moves through the remaining legs using its DeliverIndex.
 */
using UnityEngine;

namespace WelbeVel.Quests
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "Settlement Deliver Quest Data", menuName = "Warships/Settlement Deliver Quest Data", order = 1)]
    public class SettlementDeliverQuest : SettlementQuestData
    {
        [System.Serializable]
        public class DeliverLocation
        {
            public ItemType ItemType;
            public uint Amount;

            [Space]
            public LocationID DeleverLocation;

            public DialogueData DeleverDialogue;
        }

        [Header("Deliver")]
        public int DescriptionIndex = 0;

        [Space]
        public DeliverLocation[] DeliverLocations;
        public override string ObjectiveDescription {
            get {
                // A negative DescriptionIndex uses the plain localized objective term. Any other
                // value builds the text from one leg.
                if(DescriptionIndex < 0)
                {
                    return I2.Loc.ScriptLocalization.Get(_objectiveDescription);
                }
                else
                {
                    // The index is clamped into the array; for example, 5 with three legs uses leg
                    // 2.
                    int index = Mathf.Clamp(DescriptionIndex, 0, DeliverLocations.Length - 1);
                    return I2.Loc.ScriptLocalization.Get("Quests/Deliver Description Structure").Replace("%{ITEM_AMOUNT}", DeliverLocations[index].Amount.ToString()).
                Replace("%{ITEM_TYPE_SINGULAR_PLURAL}", I2.Loc.ScriptLocalization.Get("Resources/Item_" + DeliverLocations[index].ItemType.ToString() + (DeliverLocations[index].Amount > 1 ? "_plural" : "_singular"))).
                Replace("%{LOCATION_NAME}", GetGameplayNames.GetLocationName(DeliverLocations[index].DeleverLocation));
                }
            }
        }

        public override SettlementQuestMissionData CreateNewMissionSaveData()
        {
            return new SettlementDeliverQuestData();
        }

        public override void LoadMission(SettlementQuestMissionData data)
        {
            base.LoadMission(data);
            SettlementDeliverQuestData questData = (SettlementDeliverQuestData)data;
            // With no legs, the data keeps whatever base.LoadMission left.
            if (DeliverLocations.Length > 0)
            {
                questData.LocationID = DeliverLocations[0].DeleverLocation;
                questData.ItemType = DeliverLocations[0].ItemType;
                questData.Amount = DeliverLocations[0].Amount;
            }
        }
    }
}
