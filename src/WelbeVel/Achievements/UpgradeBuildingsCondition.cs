/*
 * Runtime condition that counts building upgrades: while enabled it listens to the static
 * MenuBaseData.OnGlobalUpgraded event, and its target comes from the UpgradeBuildingsData at the
 * current star level.
 */
namespace WelbeVel.Achievements
{
    [System.Serializable]
    [System.Runtime.Serialization.DataContractAttribute]
    public class UpgradeBuildingsCondition : AchievementCondition
    {
        public override int MaxAmount
        {
            get
            {
                // The level is clamped by AchievementData; any other data type gives a target of
                // 0.
                var achievementData = AchievementData.GetAchievementCondition(CurrentStar);
                if (achievementData is UpgradeBuildingsData buildingData)
                {
                    return buildingData.Amount;
                }

                return 0;
            }
        }

        public override void OnEnable()
        {
            base.OnEnable();
            WelbeVel.Hub.MenuBaseData.OnGlobalUpgraded += EventManager_BuildingUpgraded;
        }

        public override void OnDisable()
        {
            base.OnDisable();
            // The static event keeps this object subscribed until it is removed here.
            WelbeVel.Hub.MenuBaseData.OnGlobalUpgraded -= EventManager_BuildingUpgraded;
        }

        protected virtual void EventManager_BuildingUpgraded(WelbeVel.Hub.MenuBaseData MenuData, int toLevel)
        {
            // Each upgrade counts once, whatever building or level it reached.
            currentAmount++;
            UpdateCondition();
        }
    }
}
