/*
 * Defines serializable reward and relation records and a settlement ScriptableObject. The
 * ScriptableObject turns one faction's configured relations into affinity changes for each
 * faction. GetRelationRewards finds that faction's NationsInfoV2 entry and takes a signed affinity
 * step, which is 1 / AffinityFillRate. It multiplies each related faction's relation reward by
 * that step. Last, it adds the faction itself with the unscaled step.
 */
using System;
using System.Linq;
using UnityEngine;
using WelbeVel.Utility;

namespace WelbeVel.Quests
{
    [Serializable]
    public class FactionReward
    {
        public FactionType FactionType;
        public float value;
    }

    [Serializable]
    public class RelationReward
    {
        public RelationType RelationType;
        public float value;
    }

    [Serializable]
    public class RelationInfo
    {
        /// <summary>
        /// The relation type that this faction will have to another
        /// </summary>
        public RelationType RelationType;
        /// <summary>
        /// The faction relation to the other faction
        /// </summary>
        public FactionType Faction;
    }

    [Serializable]
    public class NationsInfoV2
    {
        /// <summary>
        /// The current faction relations are being set for
        /// </summary>
        public FactionType Faction;
        public RelationInfo[] Relations;
    }

    [Serializable]
    [CreateAssetMenu(fileName = "SettlementData", menuName = "Warships/SettlementData", order = 1)]
    public class SettlementGlobalData : ScriptableObject
    {
        [Space]
        public NationsInfoV2[] Nations;
        public RelationReward[] RelationRewards;
        [I2.Loc.TermsPopup]
        public string[] AffinityRanks;
        public float AffinityFillRate = 25f;

        public float GetRelationReward(RelationType relation)
        {
            // Array.Find returns the first entry that matches. A relation type with no entry gives
            // 0, so that faction gets no change.
            RelationReward r = Array.Find(RelationRewards, (RelationReward a) => { return a.RelationType == relation; });
            if (r != null)
                return r.value;

            return 0f;
        }

        public float GetAffinityReward()
        {
            // With the default fill rate of 25, each step is 0.04.
            return 1f / AffinityFillRate;
        }

        public NationsInfoV2 GetNationsInfo(FactionType faction)
        {
            // Returns null when no entry has this faction.
            return Array.Find(Nations, (NationsInfoV2 a) => { return a.Faction == faction; });
        }

        public FactionReward[] GetRelationRewards(FactionType faction, bool isPositive)
        {
            NationsInfoV2 nationsInfo = GetNationsInfo(faction);

            // An unknown faction gives an empty array rather than null, so callers can loop over
            // the result directly.
            if (nationsInfo == null)
                return new FactionReward[0];

            System.Collections.Generic.List<FactionReward> rewards = new System.Collections.Generic.List<FactionReward>();

            float affinityReward = isPositive ? GetAffinityReward() : -GetAffinityReward();

            for (int i = 0; i < nationsInfo.Relations.Length; i++)
            {
                RelationInfo r = nationsInfo.Relations[i];

                FactionReward f = new FactionReward();
                f.FactionType = r.Faction;
                // Example: positive, step 0.04, relation reward 0.5 gives 0.02. If isPositive is
                // false, the same values give -0.02.
                f.value = affinityReward * GetRelationReward(r.RelationType);
                rewards.Add(f);
            }
            // The quest's own faction is added after all related factions and gets the full signed
            // step.
            rewards.Add(new FactionReward() { FactionType = faction, value = affinityReward });

            return rewards.ToArray();
        }
    }
}
