/*
 * Tracks one achievement that advances through star levels. Subclasses change CurrentAmount and
 * call UpdateCondition, which raises OnComplete once the amount reaches MaxAmount and saves
 * through the manager. Claim pays out the current star's rewards and then asks the manager for the
 * condition at the next star. OnEnable subscribes to scene loads so subclasses get enter and leave
 * hooks for the hub, mission map and battle scenes. The manager and AchievementData are
 * dereferenced without checks, so they must be assigned before most members are used.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine.SceneManagement;
using WelbeVel;
using WelbeVel.Quests;

namespace WelbeVel.Achievements
{
    [System.Serializable]
    [DataContract]
    abstract public class AchievementCondition
    {
        /// <summary>
        /// Listeners receive this condition. OnClaim instead receives the condition the manager
        /// returns for the next star, and it is cleared after a single call.
        /// </summary>
        public Action<AchievementCondition> OnComplete;
        public Action<AchievementCondition> OnUpdate;
        public Action<AchievementCondition> OnClaim;

        [DataMember]
        public bool IsDaily;

        [DataMember]
        public long DailyEndTime;

        [DataMember]
        public int RandomRewardIndex;

        [DataMember]
        public string AchievementId;

        [DataMember]
        public int CurrentStar;

        [DataMember]
        public int maxAmount;

        [DataMember]
        public int currentAmount;

        public AchievementManager SettlementAchievementManager { get; set; }
        public AchievementData AchievementData { get; set; }

        protected string _activeScene { get; set; }

        public bool Enabled { get; set; }
        public virtual int TotalStars { get { return AchievementData.AchievementConditionData.Length; } }
        public virtual bool CanShowOnlyBigUI { get { return false; } }
        public virtual bool CanShowUIProgressBar { get { return !IsComplete(); } }
        public virtual bool CanShowUIStars { get { return AchievementData.AchievementConditionData.Length >= 3; } }

        public virtual ConditionInfo[] GetConditions() { return null; }

        public virtual string Description { get { return AchievementData.GetDescription(CurrentStar); } }
        public virtual string Title { get { return AchievementData.Title; } }
        public virtual bool ResetClaimAmount { get { return false; } }

        public virtual int CurrentAmount { get { return currentAmount; } set { currentAmount = value; } }
        public virtual int MaxAmount { get { return maxAmount; } }

        /// <summary>
        /// UpdateCondition sets this the first time CanClaim holds, so OnComplete fires only once
        /// per star. It is a data member, so it is serialized with the rest of the state.
        /// </summary>
        [DataMember]
        public bool waitForClaim = false;

        /// <summary>
        /// Complete once CurrentStar has passed every entry in AchievementConditionData. With three
        /// entries, stars 0 to 2 are in progress and star 3 is complete. Without AchievementData
        /// this reports not complete.
        /// </summary>
        public virtual bool IsComplete()
        {
            bool isLastLevel = false;
            if (AchievementData != null)
            {
                isLastLevel = CurrentStar >= AchievementData.AchievementConditionData.Length;
            }

            return isLastLevel;
        }
        public virtual bool CanClaim() { return CurrentAmount >= MaxAmount; }

        /// <summary>
        /// If the data has no rewards for the current star, this falls back to a single reward
        /// picked by RandomRewardIndex.
        /// </summary>
        public virtual QuestReward[] GetRewards()
        {
            QuestReward[] rewards = AchievementData.GetRewards(CurrentStar);

            if (rewards == null || rewards.Length == 0)
            {
                rewards = new QuestReward[] { AchievementManager.GetReward(this.RandomRewardIndex) };
            }

            return rewards;
        }

        public virtual void Claim(UnityEngine.Vector3 UILocation, Action onComplete = null)
        {
            var rewards = GetRewards();
            // The manager update runs inside the callback, so the star advances only after the
            // rewards have been claimed. ResetClaimAmount is passed along for the next star.
            QuestRewardHelper.ClaimRewards(rewards, UILocation, () => {
                AchievementCondition newCondition = SettlementAchievementManager.UpdateAchievement(this, CurrentStar + 1, IsDaily, ResetClaimAmount);
                if (OnClaim != null)
                {
                    OnClaim.Invoke(newCondition);
                    OnClaim = null;
                }

                if (onComplete != null)
                    onComplete.Invoke();
            });
        }
        public virtual void RefreshCondition()
        {
        }

        /// <summary>
        /// Call this after changing the amount. It saves through the manager on every call, whether
        /// or not anything changed.
        /// </summary>
        public void UpdateCondition()
        {
            if (CanClaim() && waitForClaim == false)
            {
                waitForClaim = true;
                if (OnComplete != null)
                {
                    OnComplete(this);
                }
            }

            if (OnUpdate != null)
            {
                OnUpdate(this);
            }

            SettlementAchievementManager.Save();
        }

        public virtual void OnEnable()
        {
            Enabled = true;

            // The handler runs once for the scene that is already open, because sceneLoaded only
            // fires on later loads.
            SceneManager.sceneLoaded += OnSceneSwitch;
            OnSceneSwitch(SceneManager.GetActiveScene(), LoadSceneMode.Single);
        }

        public virtual void OnDisable()
        {
            SceneManager.sceneLoaded -= OnSceneSwitch;

            Enabled = false;

            // All three leave hooks run whatever scene was active, so a subclass hook must cope
            // with being called when its scene was never entered.
            OnDisableHub();
            OnDisableMissionMap();
            OnDisableBattleMap();
        }

        public virtual void Copy(ref AchievementCondition achievementCondition)
        {

        }

        public virtual void FirstTimeCreated() { }

        public virtual void OnEnterHub() { }

        public virtual void OnDisableHub() { }

        public virtual void OnEnterMissionMap() { }

        public virtual void OnDisableMissionMap() { }

        public virtual void OnEnterBattleMap() { }

        public virtual void OnDisableBattleMap() { }

        void OnSceneSwitch(Scene scene, LoadSceneMode mode)
        {
            // Once the achievement is complete, scene changes are ignored and _activeScene stops
            // updating.
            if (IsComplete())
                return;

            const string NAME_HUB = "Hub";
            const string NAME_MISSION_MAP = "MissionMap";
            const string INGAME_ESSENTIALS = "Essentials";

            // Other scenes leave _activeScene unchanged, so loading an unrelated scene fires no
            // leave hook.
            if (scene.name == NAME_HUB || scene.name == NAME_MISSION_MAP || scene.name == INGAME_ESSENTIALS)
            {
                switch (_activeScene)
                {
                    case NAME_HUB:
                        OnDisableHub();
                        break;
                    case NAME_MISSION_MAP:
                        OnDisableMissionMap();
                        break;
                    case INGAME_ESSENTIALS:
                        OnDisableBattleMap();
                        break;
                    default:
                        break;
                }

                switch (scene.name)
                {
                    case NAME_HUB:
                        OnEnterHub();
                        break;
                    case NAME_MISSION_MAP:
                        OnEnterMissionMap();
                        break;
                    case INGAME_ESSENTIALS:
                        OnEnterBattleMap();
                        break;
                    default:
                        break;
                }

                _activeScene = scene.name;
            }


        }
    }
}
