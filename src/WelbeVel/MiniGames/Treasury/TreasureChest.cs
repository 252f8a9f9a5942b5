/*
 * An inspector-configured chest definition holding display data, the allowed reward type names,
 * rarity bounds for its items, the item count and the wait time. It implements IRarity so that
 * chests can be drawn by the list pickers.
 */
using UnityEngine;
using WelbeVel.Tools;
using I2.Loc;

namespace WelbeVel.MiniGames.Treasury
{
    [System.Serializable]
    public class TreasureChest : IRarity
    {
        [Header("Treasure UI")]
        public string Id;
        [SerializeField, TermsPopup]
        protected string NameLocalization;
        public Sprite Icon;
        public GameObject MeshPrefab;

        [SerializeField, Header("Treasure Info")]
        protected int _rarity = default;
        public int Rarity { get { return _rarity; } }

        protected int _Weight;
        public int Weight { get { return _Weight; } }

        [TypePopup(typeof(TreasureItem))]
        public string[] SupportedTypes;
        public int RarityMinItems;
        public int RarityMaxItems;
        public UnlockType UnlockType;

        /// <summary>
        /// EquipmentTreasure reads this to choose its tier ranges, and counts of 3 and 4 raise
        /// them.
        /// </summary>
        [Range(1, 4)]
        public int TotalTreasureItems = 4;
        public int WaitTime = 60;
        public Color TextColor = Color.white;

        public string ItemName
        {
            get { return ScriptLocalization.Get(NameLocalization); }
        }

        [SerializeField]
        protected bool _isRandomItem = true;

        public bool IsRandomItem { get { return _isRandomItem; } }

        /// <summary>
        /// Type.GetType returns null for a name it cannot resolve, leaving a null slot that no
        /// item's runtime type matches in the type filters.
        /// </summary>
        public System.Type[] GetSupportedTypes()
        {
            System.Type[] types = new System.Type[SupportedTypes.Length];
            for (int i = 0; i < SupportedTypes.Length; i++)
            {
                types[i] = System.Type.GetType(SupportedTypes[i]);
            }
            return types;
        }
    }
}
