/*
 * Keeps two lists of live achievement conditions, one permanent and one rotating daily set, both
 * restored from JSON strings in SecurePlayerPrefs and written back by Save. Load builds or
 * refreshes the lists, and ConstructAchievement wires each condition to the manager's relay
 * methods, which raise the static events for any listener. UpdateAchievement swaps a condition for
 * the one of a new star level. Update regenerates the daily set once its end time has passed.
 * Several static helpers call Load first, so the lists exist before they are read.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using WelbeVel.TimeTools;
using WelbeVel.Serialize;
using WelbeVel.Hub;
using WelbeVel.Quests;

namespace WelbeVel.Achievements
{
    public class AchievementManager : Singleton<AchievementManager>
    {
        #region Fileds

        /// <summary>
        /// Static, so listeners subscribe without a manager reference; raised by the relay methods
        /// below with the condition that changed.
        /// </summary>
        public static Action<AchievementCondition> OnAchievementComplete;

        public static Action<AchievementCondition> OnAchievementUpdate;

        public static Action<AchievementCondition> OnAchievementClaim;

        /// <summary>
        /// Raised at the end of GenerateDailyAchievements once a new daily set is built.
        /// </summary>
        public static Action OnNewDailyAchievementUpdate;

        public AchievementData[] AchievementsData;

        public AchievementData[] DailyAchievementData;

        /// <summary>
        /// Caps only the randomly drawn daily entries; assets with CanBeRandomized false are added
        /// on top of this count.
        /// </summary>
        public int MaxDailyAchievements = 4;

        /// <summary>
        /// ConstructAchievement gives each condition a random index into this array, and GetReward
        /// clamps an index into it.
        /// </summary>
        public QuestReward[] RandomReward;

        protected Tween _dailyAchievementTimer;

        /// <summary>
        /// Permanent conditions, one per AchievementsData asset that has at least one level; null
        /// until the first Load.
        /// </summary>
        protected List<AchievementCondition> _achievementConditions;

        /// <summary>
        /// Daily conditions: the random picks first, then every non-randomizable daily asset.
        /// </summary>
        protected List<AchievementCondition> _dailyAchievementsCondition;

        public const int DailyResetTime = 12;

        #endregion

        #region Functions

        /// <summary>
        /// Returns null without an instance; otherwise loads if needed and returns a copy, so
        /// changing the array leaves the manager's list alone.
        /// </summary>
        public static AchievementCondition[] GetDailyAchievementsCondition()
        {
            if (Instance == null)
            {
                return null;
            }

            Instance.Load();

            return Instance._dailyAchievementsCondition.ToArray();
        }

        /// <summary>
        /// Does not call Load; returns null when no daily asset has the id.
        /// </summary>
        public static AchievementData FindDailyAchievementData(string id)
        {
            return Array.Find(Instance.DailyAchievementData,
                a => a != null && a.AchievementId == id);
        }

        public static AchievementCondition GetAchievementCondition(string id)
        {
            // After the first call Load returns at once unless forced, so repeated lookups do not
            // reread storage.
            Instance.Load();

            if (Instance._achievementConditions == null)
            {
                return null;
            }

            return Instance._achievementConditions.Find(a => a != null && a.AchievementId == id);
        }

        /// <summary>
        /// With three rewards, index 5 reads element 2 and index -1 reads element 0.
        /// </summary>
        public static QuestReward GetReward(int index)
        {
            return
                Instance.RandomReward[Mathf.Clamp(index, 0, Instance.RandomReward.Length - 1)];
        }

        public static AchievementData GetAchievementData(string id)
        {
            // The loaded list is only checked for null; the search itself runs over the asset
            // array.
            Instance.Load();

            if (Instance._achievementConditions == null)
            {
                return null;
            }

            return Array.Find(Instance.AchievementsData,
                    a => a != null && a.AchievementId == id);
        }

        /// <summary>
        /// Each relay copies the static delegate to a local, so the null check and the invoke use
        /// the same delegate even if the field is reassigned in between.
        /// </summary>
        protected void AchievementComplete(AchievementCondition achievementCondition)
        {
            if (OnAchievementComplete != null)
            {
                Action<AchievementCondition> achievementComplete = OnAchievementComplete;
                achievementComplete.Invoke(achievementCondition);
            }
        }

        protected void AchievementUpdate(AchievementCondition achievementCondition)
        {
            if (OnAchievementUpdate != null)
            {
                Action<AchievementCondition> achievementUpdate = OnAchievementUpdate;
                achievementUpdate.Invoke(achievementCondition);
            }
        }

        protected void AchievementClaim(AchievementCondition achievementCondition)
        {
            if (OnAchievementClaim != null)
            {
                Action<AchievementCondition> achievementClaim = OnAchievementClaim;
                achievementClaim.Invoke(achievementCondition);
            }
        }

        /// <summary>
        /// OnDataLoaded forces a full reload whenever stored data is loaded again; the direct call
        /// fills the lists at start.
        /// </summary>
        protected override void Ini()
        {
            SecurePlayerPrefs.OnDataLoaded += () => Load(true);
            Load();
        }

        /// <summary>
        /// Replaces a condition with a new one for star level starLvl in the permanent or daily
        /// list, and returns the condition that is live afterwards.
        /// </summary>
        public virtual AchievementCondition UpdateAchievement(AchievementCondition achievementCondition,
            int starLvl, bool isDaily, bool resetClaimAmount = true)
        {
            List<AchievementCondition> conditions = isDaily ? _dailyAchievementsCondition : _achievementConditions;
            AchievementCondition newAchievmentCondition = null;
            // A star level past the last level takes the else branch; with three levels, starLvl 3
            // keeps the old object.
            if (starLvl < achievementCondition.AchievementData.AchievementConditionData.Length)
            {
                int index = conditions.FindIndex(a => a == achievementCondition);

                newAchievmentCondition = achievementCondition.AchievementData.GetNewAchievementCondition(starLvl);
                newAchievmentCondition = achievementCondition.AchievementData.GetNewAchievementCondition(starLvl);
                // Identity and the old handler lists move over before the old ones are cleared
                // below, so listeners and the manager's relays keep receiving events from the new
                // level.
                newAchievmentCondition.AchievementId = achievementCondition.AchievementId;
                newAchievmentCondition.AchievementData = achievementCondition.AchievementData;
                newAchievmentCondition.OnComplete += achievementCondition.OnComplete;
                newAchievmentCondition.OnUpdate += achievementCondition.OnUpdate;
                newAchievmentCondition.OnClaim += achievementCondition.OnClaim;
                newAchievmentCondition.CurrentStar = starLvl;

                // Keeps the overshoot: progress 12 against a maximum of 10 starts the next level
                // at 2; a negative difference becomes 0.
                if (!resetClaimAmount)
                {
                    newAchievmentCondition.CurrentAmount =
                        Mathf.Max(achievementCondition.CurrentAmount - achievementCondition.MaxAmount, 0);
                }

                newAchievmentCondition.FirstTimeCreated();
                newAchievmentCondition.SettlementAchievementManager = this;
                achievementCondition.Copy(ref newAchievmentCondition);

                // Enabled here rather than through ConstructAchievement, so it keeps the copied
                // handlers and gets no new RandomRewardIndex.
                newAchievmentCondition.OnEnable();

                // index is -1 when the old condition is not in the chosen list, for example when
                // isDaily does not match where it lives; the new one is then appended.
                if (index != -1)
                {
                    conditions[index] = newAchievmentCondition;
                }
                else
                {
                    conditions.Add(newAchievmentCondition);
                }
            }
            else
            {
                // Here the returned object is the old one, so the clearing and OnDisable below
                // apply to it as well.
                newAchievmentCondition = achievementCondition;
                achievementCondition.CurrentStar = starLvl;
            }

            achievementCondition.OnComplete = null;
            achievementCondition.OnUpdate = null;

            // Listeners hear about the new condition before the old one is disabled and the lists
            // are saved.
            this.AchievementUpdate(newAchievmentCondition);

            achievementCondition.OnDisable();

            Save();

            return newAchievmentCondition;
        }

        /// <summary>
        /// Builds a fresh daily set by disabling and dropping the old entries, drawing random
        /// picks, then appending the fixed ones.
        /// </summary>
        protected virtual void GenerateDailyAchievements()
        {
            foreach (AchievementCondition achievementCondition in this._dailyAchievementsCondition)
            {
                if (achievementCondition != null && achievementCondition.Enabled)
                {
                    achievementCondition.OnDisable();
                }
            }

            this._dailyAchievementsCondition.Clear();

            List<AchievementData> achievementData =
                new List<AchievementData>(DailyAchievementData);
            // The random pool excludes null entries and non-randomizable assets; the latter are
            // added after the loop.
            achievementData.RemoveAll(a => a == null || !a.CanBeRandomized);

            for (int i = 0; i < MaxDailyAchievements; i++)
            {
                if (achievementData.Count == 0)
                {
                    break;
                }

                // int Random.Range already excludes its maximum; Mathf.Min keeps the index below
                // Count regardless.
                int index = Mathf.Min(UnityEngine.Random.Range(0, achievementData.Count), achievementData.Count - 1);
                AchievementData data = achievementData[index];
                // Removes every candidate whose level-0 data has the same type as the pick, the
                // pick included, so each draw has a different condition type; two
                // KillAchievementData assets can never both be drawn.
                achievementData.RemoveAll(
                    a => a.GetAchievementCondition(0).GetType() == data.GetAchievementCondition(0).GetType());

                AchievementCondition condition = data.GetNewAchievementCondition(0);
                condition.IsDaily = true;
                // Each daily condition ends twelve hours after generation, stored as UTC ticks;
                // Load and Update compare the first entry's end time with the current time.
                condition.DailyEndTime = TimeTools.ProtectedTime.GetUTCTime().AddHours(12).Ticks;

                this._dailyAchievementsCondition.Add(condition);

                // FirstTimeCreated runs only after ConstructAchievement has set the id, data and
                // handlers.
                this.ConstructAchievement(condition, data);

                condition.FirstTimeCreated();
            }

            // Non-randomizable daily assets join every set at level 0, whatever
            // MaxDailyAchievements is.
            foreach (AchievementData data in Array.FindAll(DailyAchievementData, a => a != null && !a.CanBeRandomized))
            {
                AchievementCondition condition = data.GetNewAchievementCondition(0);
                condition.IsDaily = true;
                condition.DailyEndTime = TimeTools.ProtectedTime.GetUTCTime().AddHours(12).Ticks;

                this._dailyAchievementsCondition.Add(condition);

                this.ConstructAchievement(condition, data);

                condition.FirstTimeCreated();
            }

            if (OnNewDailyAchievementUpdate != null)
            {
                OnNewDailyAchievementUpdate.Invoke();
            }
        }

        /// <summary>
        /// Sets a new random reward index on every call, including for conditions restored from
        /// saved data.
        /// </summary>
        protected virtual void ConstructAchievement(AchievementCondition achievementCondition,
            AchievementData achievementData)
        {
            achievementCondition.AchievementId = achievementData.AchievementId;
            achievementCondition.SettlementAchievementManager = this;
            achievementCondition.AchievementData = achievementData;
            achievementCondition.RandomRewardIndex = UnityEngine.Random.Range(0, this.RandomReward.Length);

            // Already enabled or complete conditions are not subscribed again, so repeated
            // construction does not stack handlers and finished ones stay inactive.
            if (!achievementCondition.Enabled && !achievementCondition.IsComplete())
            {
                achievementCondition.OnComplete += AchievementComplete;
                achievementCondition.OnUpdate += AchievementUpdate;
                achievementCondition.OnClaim += AchievementClaim;
                achievementCondition.OnEnable();
            }
        }

        /// <summary>
        /// Rebuilds both lists from SecurePlayerPrefs; without forceLoad it runs only while the
        /// permanent list is null.
        /// </summary>
        public virtual void Load(bool forceLoad = false)
        {
            if (this._achievementConditions != null && !forceLoad)
            {
                return;
            }

            // The old objects are disabled before being replaced, so they are not left enabled
            // next to the freshly loaded ones.
            if (this._achievementConditions != null)
            {
                foreach (AchievementCondition achievementCondition in this._achievementConditions)
                {
                    achievementCondition.OnDisable();
                }
            }

            this._achievementConditions =
                SerializeToString
                    .JsonDeserializeFromString<List<AchievementCondition>>(
                        SecurePlayerPrefs.GetString("AchievementData", string.Empty)) ??
                new List<AchievementCondition>();

            // Drops null entries and saved conditions whose id matches no current asset, so
            // removed achievements leave the save on the next Save.
            this._achievementConditions.RemoveAll(a => a == null ||
                                                       Array.Find(this.AchievementsData,
                                                           (AchievementData b) => (b.AchievementId == a.AchievementId)) ==
                                                       null);

            // Each asset gets one condition: the saved one with its progress, or a new level-0 one
            // when none was saved.
            for (int i = 0; i < this.AchievementsData.Length; i++)
            {
                AchievementCondition achievementCondition =
                    this._achievementConditions.Find(a => a.AchievementId == this.AchievementsData[i].AchievementId);

                bool isFirstCreated = false;
                if (achievementCondition == null)
                {
                    isFirstCreated = true;
                    achievementCondition = this.AchievementsData[i].GetNewAchievementCondition(0);
                    // An asset with no levels returns null and gets no condition.
                    if (achievementCondition == null)
                    {
                        continue;
                    }

                    this._achievementConditions.Add(achievementCondition);
                }

                this.ConstructAchievement(achievementCondition, this.AchievementsData[i]);

                // Only conditions created here get FirstTimeCreated; restored ones keep their
                // saved state.
                if (isFirstCreated)
                {
                    achievementCondition.FirstTimeCreated();
                }
            }

            if (this._dailyAchievementsCondition != null)
            {
                foreach (AchievementCondition achievementCondition in this._dailyAchievementsCondition)
                {
                    achievementCondition.OnDisable();
                }
            }

            this._dailyAchievementsCondition =
                SerializeToString
                    .JsonDeserializeFromString<List<AchievementCondition>>(
                        SecurePlayerPrefs.GetString("DailyAchievementData", string.Empty)) ??
                new List<AchievementCondition>();
            // Same pruning as for the permanent list, checked against the daily assets.
            this._dailyAchievementsCondition.RemoveAll(a => a == null || Array.Find(this.DailyAchievementData, (AchievementData b) => (b.AchievementId == a.AchievementId)) == null);

            // The first entry's end time stands for the whole set; an empty or expired set is
            // regenerated and saved at once.
            if (this._dailyAchievementsCondition.Count == 0 ||
                this._dailyAchievementsCondition[0].DailyEndTime < ProtectedTime.GetUTCTime().Ticks)
            {
                GenerateDailyAchievements();
                Save();
            }
            else
            {
                // Otherwise the restored daily conditions are reattached to their assets by id.
                for (int i = 0; i < this._dailyAchievementsCondition.Count; i++)
                {
                    this.ConstructAchievement(this._dailyAchievementsCondition[i],
                        FindDailyAchievementData(this._dailyAchievementsCondition[i].AchievementId));
                }
            }
        }

        /// <summary>
        /// Runs every frame, so a daily set that expires during play is replaced without a reload.
        /// </summary>
        protected void Update()
        {
            if (this._dailyAchievementsCondition != null && this._dailyAchievementsCondition.Count != 0)
            {
                if (this._dailyAchievementsCondition[0].DailyEndTime < ProtectedTime.GetUTCTime().Ticks)
                {
                    GenerateDailyAchievements();
                    Save();
                }
            }
        }

        /// <summary>
        /// The daily list is written only once it exists; the permanent list is always written,
        /// then the store is flushed.
        /// </summary>
        public virtual void Save()
        {
            if (this._dailyAchievementsCondition != null)
            {
                SecurePlayerPrefs.SetString("DailyAchievementData",
                    SerializeToString.JsonSerializeToString(this._dailyAchievementsCondition));
            }

            SecurePlayerPrefs.SetString("AchievementData",
                SerializeToString.JsonSerializeToString(this._achievementConditions));
            SecurePlayerPrefs.Save();
        }

        #endregion
    }
}
