/*
 * Level asset for buying ammunition, whose target amount and projectile type are fixed, drawn at
 * random or derived from the player's level as GenerateType chooses.
 */
using I2.Loc;
using UnityEngine;

namespace WelbeVel.Achievements
{
    [System.Serializable]
    public class BuyAmmoData : AchievementConditionData
    {
        #region Fields

        [Header("Buy Ammo")]
        public ProjectileType ProjectileType;

        [Header("Random")]
        public GenerateType GenerateType;

        public ProjectileType[] ProjectileTypes;

        public int Amount;

        public int MinAmount;

        public int XpMultiply;

        #endregion

        #region Properties

        public override string Description
        {
            get { return ScriptLocalization.Get("Achievements/BuyAmmo"); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Random draws MinAmount up to Amount minus one, since int Random.Range excludes its
        /// maximum. XpLevel with XpMultiply 3 at level 4 gives 15, clamped to MinAmount..Amount.
        /// Any other type returns Amount.
        /// </summary>
        public int GetAmount()
        {
            switch (GenerateType)
            {
                case GenerateType.Random:
                    return Random.Range(MinAmount, Amount);
                case GenerateType.XpLevel:
                    return Mathf.Clamp(XpMultiply * (Account.Instance.Level + 1), MinAmount, Amount);
                default:
                    return Amount;
            }
        }

        public ProjectileType GetProjectileType()
        {
            // GenerateType None or an empty ProjectileTypes list falls back to the fixed
            // ProjectileType.
            if (GenerateType != GenerateType.None && ProjectileTypes.Length != 0)
            {
                return ProjectileTypes[Mathf.Min(Random.Range(0, ProjectileTypes.Length),
                    ProjectileTypes.Length - 1)];
            }

            return ProjectileType;
        }

        public override AchievementCondition GetNewAchievementCondition()
        {
            return new BuyAmmoCondition();
        }

        #endregion
    }
}
