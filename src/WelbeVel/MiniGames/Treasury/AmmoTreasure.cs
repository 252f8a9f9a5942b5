/*
 * An ammo reward. AssignValue picks Chain or Fireball ammo at random and sets a count from the
 * gold value, and Name localizes the projectile type. GetTreasury credits the ammo to the account,
 * and Duplicate merges the counts of equal types.
 */
using UnityEngine;
using I2.Loc;

namespace WelbeVel.MiniGames.Treasury
{
    public class AmmoTreasure : TreasureItem
    {
        [SerializeField]
        protected Sprite _icon;

        [Header("Ammo")]
        public ProjectileType Type;
        /// <summary>
        /// Not serialized, so it stays 0 until AssignValue or a Duplicate merge sets it.
        /// </summary>
        protected int _amount = 0;

        [SerializeField]
        protected GameObject _cardPrefab;

        [SerializeField, Header("Card info")]
        protected Vector4 _cardHDRIColor = new Vector4(4.02f, 1, 1, 3.48f);

        public override Sprite Icon
        {
            get { return _icon; }
        }

        public override string Name
        {
            get
            {
                // Types without a case here fall back to the enum name.
                switch (Type)
                {
                    case ProjectileType.None:
                        return string.Empty;
                    case ProjectileType.Cannonball:
                        return ScriptLocalization.Get("Hub/Cannonball");
                    case ProjectileType.Fireball:
                        return ScriptLocalization.Get("Hub/Flaming Shot");
                    case ProjectileType.Chain:
                        return ScriptLocalization.Get("Hub/Chain shot");
                    case ProjectileType.Scatter:
                        return ScriptLocalization.Get("Hub/Scatter");
                    default:
                        break;
                }

                return Type.ToString();
            }
        }

        public static string ItemName
        {
            get { return ScriptLocalization.Get("TreasureChest/Ammo"); }
        }

        public override int Amount
        {
            get { return _amount; }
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
            Account.Instance.AddAddAmmo(Type, Amount);
        }

        public override int AssignValue(int gold)
        {
            // Range(0, 2) yields 0 or 1, so the two types are equally likely.
            var randomAmmo = Random.Range(0, 2);
            Type = randomAmmo == 0 ? ProjectileType.Chain : ProjectileType.Fireball;
            // One round per 50 gold, rounded up: gold 120 gives ceil(2.4) = 3, gold 1 gives 1, and
            // gold 0 gives 0.
            _amount = Mathf.CeilToInt(gold / 50f);
            _icon = Database.Instance.GetProjectile(Type).AmmoIcon;

            // The reported value is the gold passed in, unchanged.
            return gold;
        }

        public override void DebugContent()
        {
            Debug.Log("Ammo: " + Type + " times " + _amount);
        }

        public override bool Duplicate(TreasureItem item)
        {
            // The argument must be an AmmoTreasure or the cast throws; a different type returns
            // false and changes nothing.
            var newProjectile = (AmmoTreasure)item;
            if (Type == newProjectile.Type)
            {
                _amount += newProjectile.Amount;
                return true;
            }

            return false;
        }
    }
}
