/*
 * Handles a kill-count quest that tracks progress by comparing CurrentAmount with Amount, with no
 * per-ship list. Once the target is reached, the quest reports complete only at QuestOwner, and
 * the required location becomes LocationID.
 */
using System;
using UnityEngine;
using WelbeVel.Utility;
using XmlIgnore = System.Xml.Serialization.XmlIgnoreAttribute;

namespace WelbeVel.Quests
{
    [Serializable]
    public class SettlementSimpleKillQuestData : SettlementQuestMissionData
    {
        [NonSerialized, XmlIgnore]
        protected LocationID[] _requiredLocations = null;

        public override Sprite ObjectiveIcon => Database.Instance.GetFaction(FactionType).Icon;

        public override bool ShowProgressBar => true;

        public override LocationID[] GetRequiredLocations()
        {
            if(_requiredLocations == null)
            {
                _requiredLocations = new LocationID[1];
            }

            // Example: Amount 5 with CurrentAmount 5 returns the location; CurrentAmount 4 returns
            // null.
            if (Amount <= CurrentAmount)
            {
                _requiredLocations[0] = LocationID;
                return _requiredLocations;
            }

            return null;
        }

        public override bool IsQuestIsComplete(LocationID location = LocationID.None)
        {
            if (location == QuestOwner)
                return Amount <= CurrentAmount;

            return false;
        }

        public override string GetDescription()
        {
            // The text uses the total Amount, not the number of ships remaining.
            return I2.Loc.ScriptLocalization.Get("Quests/Defeat Description Structure").Replace("%{SHIP_AMOUNT}", Amount.ToString()).
                Replace("%{SHIPS_SINGULAR_PLURAL}", I2.Loc.ScriptLocalization.Get("Quests/Ship_" + (Amount > 1 ? "plural" : "singular"))).
                Replace("%{FACTION_TYPE_SINGULAR_PLURAL}", I2.Loc.ScriptLocalization.Get("Quests/Faction_" + FactionType.ToString() + (Amount > 1 ? "_plural" : "_singular")));
        }
    }
}
