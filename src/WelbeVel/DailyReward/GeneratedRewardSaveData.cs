/*
 * Holds one generated reward as serializable save data: the reward it came from, its claim state,
 * its rolled amount and the priority used to order random rewards; it starts Locked.
 */
using System;
using System.Runtime.Serialization;

namespace WelbeVel.DailyReward
{
    [Serializable]
    [DataContract]
    public class GeneratedRewardSaveData
    {
        [DataMember]
        public string id;
        [DataMember]
        public RewardState State = RewardState.Locked;
        [DataMember]
        public int ItemAmount;
        [DataMember]
        public float RewardPriority;
    }
}
