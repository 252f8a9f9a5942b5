/*
 * A skin reward built like FlagsTreasure but as a separate class. AssignValue picks any database
 * skin and prepares it, and AmountText shows the skin's ship class. GetTreasury appends the skin
 * ID to an XML list in SecurePlayerPrefs under SaveID, and the value is a fixed 250.
 */
using UnityEngine;
using WelbeVel.Serialize;
using I2.Loc;

namespace WelbeVel.MiniGames.Treasury
{
    public class SkinsTreasure : TreasureItem
    {
        protected Database.Skin _currentSkin;

        [SerializeField]
        protected GameObject _cardPrefab;

        [SerializeField, Header("Card info")]
        protected Vector4 _cardHDRIColor = new Vector4(4.39f, 2.97f, 7.08f, 3.48f);

        public override string Name
        {
            get { return ScriptLocalization.Get("TreasureChest/Skins"); }
        }
        public static new string ItemName
        {
            get { return ScriptLocalization.Get("TreasureChest/Skins"); }
        }

        /// <summary>
        /// Virtual, so a subclass can point the inherited GetTreasury at another key.
        /// </summary>
        protected virtual string SaveID
        {
            get { return "SkinUnlocks"; }
        }

        public override Sprite Icon
        {
            get { return _currentSkin.Icon; }
        }

        public override string AmountText
        {
            get { return _currentSkin.ShipClass.ToString(); }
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
            // Picks a skin first if none was assigned before granting.
            if (_currentSkin == null)
            {
                AssignValue(0);
            }

            // The same read, append, write back as for flags: a missing key or a null result
            // starts a fresh list.
            var list = SerializeToString.XmlDeserializeFromString<System.Collections.Generic.List<string>>(SecurePlayerPrefs.GetString(SaveID, string.Empty)) ?? new System.Collections.Generic.List<string>();
            list.Add(_currentSkin.ID);
            SecurePlayerPrefs.SetString(SaveID, SerializeToString.XmlSerializeToString(list));
        }

        public override int AssignValue(int gold)
        {
            // Unlike flags, this starts at index 0 (the skin list has no "Default" entry); the
            // exclusive upper bound means indices 0 to Count-1.
            var _skin = Random.Range(0, Database.Instance.Skins.Count);
            _currentSkin = Database.Instance.Skins[_skin];
            Database.Instance.InitSkin(_currentSkin);

            // The value is fixed, and gold is ignored.
            return GetFixedValue();
        }

        public override void DebugContent()
        {
            Debug.Log("Flag: " + _currentSkin.ID);
        }

        public override bool Duplicate(TreasureItem item)
        {
            // Equal skin IDs report a duplicate without merging; the argument must be a
            // SkinsTreasure.
            return _currentSkin.ID == ((SkinsTreasure)item)._currentSkin.ID;
        }

        public override int GetFixedValue()
        {
            return 250;
        }
    }
}
