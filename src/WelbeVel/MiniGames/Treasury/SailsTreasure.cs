/*
 * Sail unlocks reuse the FlagsTreasure flow for granting, duplicate checks and the fixed value.
 * They draw from the database's Sails list instead and store IDs under their own save key, so sail
 * and flag unlocks are kept in separate lists.
 */
using UnityEngine;
using WelbeVel.Serialize;
using I2.Loc;

namespace WelbeVel.MiniGames.Treasury
{
    public class SailsTreasure : FlagsTreasure
    {
        public override string Name
        {
            get { return ScriptLocalization.Get("TreasureChest/Sails"); }
        }
        public static new string ItemName
        {
            get { return ScriptLocalization.Get("TreasureChest/Sails"); }
        }

        protected override string SaveID
        {
            get { return "SailsUnlocks"; }
        }

        public override int AssignValue(int gold)
        {
            // As for flags: index 0 is the "Default" sail, and the exclusive upper bound means
            // indices 1 to Count-1.
            var _flag = Random.Range(1, Database.Instance.Sails.Count);
            _currentFlag = Database.Instance.Sails[_flag];
            // Sail entries are prepared with the same InitFlag call as flags.
            Database.Instance.InitFlag(_currentFlag);

            return GetFixedValue();
        }

        public override void DebugContent()
        {
            Debug.Log("Sail: " + _currentFlag.ID);
        }
    }
}
