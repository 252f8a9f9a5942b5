/*
 * Defines the contract each reward definition asset fills: whether it can produce an entry, how to
 * produce one, and how to pay it out. The per-entry display getters default to the parameterless
 * Icon and Name. A subclass can therefore override either the properties or the getters.
 */
using UnityEngine;
using System;
using WelbeVel.Tools;

namespace WelbeVel.DailyReward
{
    public abstract class RewardBase : ScriptableObject
    {
        [SerializeField]
        [UniqueIdentifier]
        protected string _id;
        public virtual string id { get { return _id; } }
        [SerializeField]
        public virtual float ImageScale { get { return 1f; } }
        public virtual Sprite Icon { get { return null; } }
        public virtual string Name { get { return string.Empty; } }

        public virtual string GetItemAmount(GeneratedRewardSaveData data)
        {
            return data.ItemAmount.ToString();
        }

        public virtual Sprite GetIcon(GeneratedRewardSaveData data)
        {
            return Icon;
        }

        public virtual string GetName(GeneratedRewardSaveData data)
        {
            return Name;
        }

        public abstract bool CanGenerateRewards();

        public abstract GeneratedRewardSaveData GenerateRewards();

        public abstract void ClaimReward(GeneratedRewardSaveData data, Vector3 UIWorldPos, Action callback);
    }
}
