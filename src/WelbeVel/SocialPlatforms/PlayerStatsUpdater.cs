/*
 * Listens to game events and turns each one into counter increments on PlayerStatsManager, and for
 * most of them on SocialStatsManager too. It also adds up play time in whole seconds and saves it
 * whenever a scene loads or the app quits, pauses or loses focus. Handlers are added in OnEnable
 * and removed in OnDisable as matching pairs.
 */
using UnityEngine;
using WelbeVel.SocialPlatforms;

namespace WelbeVel.SocialPlatforms
{
    class PlayerStatsUpdater : MonoBehaviour
    {
        /// <summary>
        /// These are the stat keys sent to both managers. Changing a string sends counts to a
        /// different stat.
        /// </summary>
        public static readonly string Destroyed_Ship = "destroyed_ship";
        public static readonly string Leveled_Up = "leveled_up";

        public static readonly string Cannon_Normal = "cannon_normal";
        public static readonly string Cannon_Chain = "cannon_chain";
        public static readonly string Cannon_Scatter = "cannon_scatter";
        public static readonly string Cannon_Fire = "cannon_fire";
        public static readonly string Cannon_Used = "cannon_used";

        public static readonly string Mortar_Used = "mortar_used";
        public static readonly string Mission_Complete = "mission_complete";
        public static readonly string Mission_Failed = "mission_failed";
        public static readonly string Boarding_Success = "boarding_success";
        public static readonly string Boarding_Failed = "boarding_failed";

        public static readonly string Game_Time = "game_time_new";
        public static readonly string Quest_Completed = "quest_completed";
        
        /// <summary>
        /// The whole unscaled seconds at which play time was last saved. It starts at 0, so the
        /// first save counts from application start.
        /// </summary>
        private long lastSaveTime;

        /// <summary>
        /// Makes a nested call return at once while a save is in progress, so the same interval
        /// cannot be added twice.
        /// </summary>
        private bool savingTime;

        void OnEnable()
        {
            EventManager.OnEnemyKilled += OnEnemyKilled;
            EventManager.OnAmmoUsed += OnAmmoUsed;
            EventManager.OnMissionComplete += OnMissionComplete;
            EventManager.OnMissionFail += OnMissionFail;
            EventManager.OnBoardingComplete += OnBoardingComplete;
            HubEvents.OnQuestCompleted += OnQuestCompleted;
            
            // All four events share one handler. Because the method's name matches Unity's
            // OnApplicationQuit message, Unity also calls it on quit.
            EventManager.OnLoadScene += OnApplicationQuit;
            EventManager.OnApplicationQuit += OnApplicationQuit;
            EventManager.OnApplicationPaused += OnApplicationQuit;
            EventManager.OnApplicationLostFocus += OnApplicationQuit;
        }

        void OnDisable()
        {
            EventManager.OnEnemyKilled -= OnEnemyKilled;
            EventManager.OnAmmoUsed -= OnAmmoUsed;
            EventManager.OnMissionComplete -= OnMissionComplete;
            EventManager.OnMissionFail -= OnMissionFail;
            EventManager.OnBoardingComplete -= OnBoardingComplete;
            HubEvents.OnQuestCompleted -= OnQuestCompleted;
            
            EventManager.OnLoadScene -= OnApplicationQuit;
            EventManager.OnApplicationQuit -= OnApplicationQuit;
            EventManager.OnApplicationPaused -= OnApplicationQuit;
            EventManager.OnApplicationLostFocus -= OnApplicationQuit;
        }

        private void OnApplicationQuit()
        {
            if (savingTime)
            {
                return;
            }
            
            savingTime = true;

            // Only whole seconds count. For example, saves at 125.9 and 200.2 add 125 and then 75.
            var time = (long) Time.unscaledTime;
            var delta = time - lastSaveTime;
            PlayerStatsManager.Instance.IncrementStat(Game_Time, delta);
            lastSaveTime = time;
            savingTime = false;
        }

        void OnBoardingComplete(bool success)
        {
            // The outcome picks the key, so each boarding adds 1 to exactly one of the two
            // counters.
            PlayerStatsManager.Instance.IncrementStat(success ? Boarding_Success : Boarding_Failed, 1);
            SocialStatsManager.Instance.IncrementCollection(success ? Boarding_Success : Boarding_Failed);
        }

        void OnMissionFail()
        {
            PlayerStatsManager.Instance.IncrementStat(Mission_Failed, 1);
        }

        void OnMissionComplete()
        {
            PlayerStatsManager.Instance.IncrementStat(Mission_Complete, 1);
            SocialStatsManager.Instance.IncrementCollection(Mission_Complete);
        }
        
        void OnQuestCompleted()
        {
            PlayerStatsManager.Instance.IncrementStat(Quest_Completed, 1);
            SocialStatsManager.Instance.IncrementCollection(Quest_Completed);
        }

        void OnEnemyKilled(Transform t)
        {
            PlayerStatsManager.Instance.IncrementStat(Destroyed_Ship, 1);
            SocialStatsManager.Instance.IncrementCollection(Destroyed_Ship);
        }

        void OnAmmoUsed(ProjectileType type, int count)
        {
            switch (type)
            {
                // A missing type counts as a normal shot. Normal shots are not sent to the social
                // collection.
                case ProjectileType.Cannonball:
                case ProjectileType.None:
                    PlayerStatsManager.Instance.IncrementStat(Cannon_Normal, 1);
                    break;
                case ProjectileType.Chain:
                    PlayerStatsManager.Instance.IncrementStat(Cannon_Chain, 1);
                    SocialStatsManager.Instance.IncrementCollection(Cannon_Chain);
                    break;
                case ProjectileType.Fireball:
                    PlayerStatsManager.Instance.IncrementStat(Cannon_Fire, 1);
                    SocialStatsManager.Instance.IncrementCollection(Cannon_Fire);
                    break;
                case ProjectileType.Scatter:
                    PlayerStatsManager.Instance.IncrementStat(Cannon_Scatter, 1);
                    SocialStatsManager.Instance.IncrementCollection(Cannon_Scatter);
                    break;
            }
            
            // Every ammo event, whatever its type, adds one to the total shot count and to the
            // social progress.
            PlayerStatsManager.Instance.IncrementStat(Cannon_Used, 1);
            SocialStatsManager.Instance.IncrementProgress(Cannon_Used);
        }
    }
}
