/*
 * The base ScriptableObject for the reward kinds here. It holds rarity, budget weight, cap and
 * color, and gives neutral defaults that subclasses override to display, value (AssignValue),
 * grant (GetTreasury) and merge (Duplicate) themselves. Clone lets a template be copied so each
 * drawn reward is its own object.
 */
using Newtonsoft.Json;
using UnityEngine;
using WelbeVel.Garage;
using I2.Loc;

namespace WelbeVel.MiniGames.Treasury
{
    [System.Serializable]
    public abstract class TreasureItem : ScriptableObject, IRarity, System.ICloneable
    {
        [SerializeField,Header("Treasure info")]
        protected int _rarity = 10;
        public int Rarity { get { return _rarity; } }

        [SerializeField]
        protected int _weight = 25;
        /// <summary>
        /// GetRandomTreasuryItems spends this from its budget of 100 for each pick.
        /// </summary>
        public virtual int Weight { get { return _weight; } }

        [Range(0,1), SerializeField]
        protected float _cap = 1;
        public virtual float Cap { get { return _cap; } }
        [SerializeField]
        protected Color _color=Color.white;

        public virtual string Name
        {
            get { return string.Empty; }
        }

        public static string ItemName
        {
            get { return string.Empty; }
        }

        public virtual Sprite Icon
        {
            get { return null; }
        }

        public virtual int Amount
        {
            get { return 0; }
        }

        public virtual string AmountText
        {
            get { return string.Empty; }
        }

        public virtual Color Color
        {
            get { return _color; }
        }

        public virtual Vector4 CardHDRIColor
        {
            get { return Vector4.one; }
        }

        public virtual GameObject CardPrefab
        {
            get { return null; }
        }

        /// <summary>
        /// Not virtual and fixed at true, so the multiplied picker never skips a reward item; among
        /// the types here, only TreasureChest sets it per instance.
        /// </summary>
        public bool IsRandomItem
        {
            get { return true; }
        }

        public virtual void GetTreasury()
        {
           
        }

        public virtual int AssignValue(int gold)
        {
            return 0;
        }

        public virtual void DebugContent()
        {

        }

        public virtual void SetDataBasedOnChest(TreasureChest chest)
        {

        }
        
        public object Clone()
        {
            // A shallow copy: value fields are copied, while referenced objects such as sprites
            // and prefabs are shared.
            return this.MemberwiseClone();
        }

        public virtual bool Duplicate(TreasureItem item)
        {
            // The base treats any item as a duplicate.
            return true;
        }

        public virtual int GetFixedValue()
        {
            return -1;
        }
    }
}
