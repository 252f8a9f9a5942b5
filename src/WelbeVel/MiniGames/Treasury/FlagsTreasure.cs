/*
 * A flag-unlock reward. AssignValue picks a random database flag and prepares it, and GetTreasury
 * appends its ID to an XML string list kept in SecurePlayerPrefs under SaveID. The reward's value
 * is a fixed 50. SailsTreasure reuses this flow with its own pool and save key by overriding
 * SaveID and AssignValue.
 */
using UnityEngine;
using WelbeVel.Serialize;
using I2.Loc;

namespace WelbeVel.MiniGames.Treasury
{
    public class FlagsTreasure : TreasureItem
    {
        /// <summary>
        /// Set by AssignValue, either here or in SailsTreasure.
        /// </summary>
        protected Database.Flag _currentFlag;

        [SerializeField]
        protected GameObject _cardPrefab;

        [SerializeField, Header("Card info")]
        protected Vector4 _cardHDRIColor = new Vector4(4.39f, 2.97f, 7.08f, 3.48f);

        public override string Name
        {
            get { return ScriptLocalization.Get("TreasureChest/Flags"); }
        }
        public static new string ItemName
        {
            get { return ScriptLocalization.Get("TreasureChest/Flags"); }
        }

        protected virtual string SaveID
        {
            get { return "FlagUnlocks"; }
        }

        public override Sprite Icon
        {
            get { return _currentFlag.Icon; }
        }

        public override int Amount
        {
            get { return 1; }
        }

        public override Vector4 CardHDRIColor
        {
            get { return _cardHDRIColor; }
        }

        public override GameObject CardPrefab
        {
            get { return _cardPrefab; }
        }

        public override void GetTreasury()
        {
            // Granting without a prior AssignValue picks a flag first, so there is an ID to store.
            if (_currentFlag == null)
            {
                AssignValue(0);
            }

            // Read, append, write back: a missing key or a string that deserializes to null starts
            // a fresh list.
            var list = SerializeToString.XmlDeserializeFromString<System.Collections.Generic.List<string>>(SecurePlayerPrefs.GetString(SaveID, string.Empty)) ?? new System.Collections.Generic.List<string>();
            list.Add(_currentFlag.ID);
            SecurePlayerPrefs.SetString(SaveID, SerializeToString.XmlSerializeToString(list));
        }

        public override int AssignValue(int gold)
        {
            // Index 0 is the "Default" flag every player already owns, so it is skipped; the upper
            // bound is exclusive, so the draw covers indices 1 to Count-1.
            var _flag = Random.Range(1, Database.Instance.Flags.Count);
            _currentFlag = Database.Instance.Flags[_flag];
            Database.Instance.InitFlag(_currentFlag);

            // The value is fixed, and the gold argument is ignored.
            return GetFixedValue();
        }

        public override void DebugContent()
        {
            Debug.Log("Flag: " + _currentFlag.ID);
        }

        public override bool Duplicate(TreasureItem item)
        {
            // Equal IDs report a duplicate, but nothing is merged, since the amount is always 1;
            // the argument must be a FlagsTreasure or a subclass of it.
            return _currentFlag.ID == ((FlagsTreasure)item)._currentFlag.ID;
        }

        public override int GetFixedValue()
        {
            return 50;
        }
    }
}
