/*
 * Map location for a settlement mission slot, set up from a group index rather than from a
 * Database.Location. Initialise(int) adds a trigger of radius 50, builds a story-quest icon entry,
 * registers that icon and marks the location initialised. Entering the trigger, or calling
 * ForceEnterLocation, saves the player's map position and rotation in PlayerData. It then raises
 * the settlement-mission entry event with the group index.
 */
using UnityEngine;
using WelbeVel;

namespace MissionMap
{
    public class SettlementMissionMapLocation : MapLocation
    {
        public int GroupIndex;

        /// <summary>
        /// Only an entry made while the location is targeted goes through; setting isColliding
        /// before anything else blocks repeated entries while it stays set.
        /// </summary>
        protected override void TriggerEnter()
        {
            if (isColliding || !isTargeted)
                return;

            isColliding = true;

            var storyPlayer = MissionMapEvents.RequestPlayer();

            PlayerData.MapLocation = storyPlayer.position;
            PlayerData.MapRotation = storyPlayer.eulerAngles;

            MissionMapEvents.EnterSettlementMissionLocation(GroupIndex);
        }

        /// <summary>
        /// Does the same work as TriggerEnter but skips the targeted and collision checks and
        /// leaves isColliding untouched.
        /// </summary>
        public void ForceEnterLocation()
        {
            var storyPlayer = MissionMapEvents.RequestPlayer();

            PlayerData.MapLocation = storyPlayer.position;
            PlayerData.MapRotation = storyPlayer.eulerAngles;

            MissionMapEvents.EnterSettlementMissionLocation(GroupIndex);
        }

        /// <summary>
        /// This overload is left empty; instances of this type are set up through Initialise(int)
        /// instead.
        /// </summary>
        public override void Initialise(Database.Location location)
        {

        }

        public virtual void Initialise(int groupIndex)
        {
            _transform = transform;

            GroupIndex = groupIndex;

            this.trigger = gameObject.AddComponent<TriggerObject>();
            this.trigger.SetRadius(50);
            this.trigger.SetLayer(LayerMask.NameToLayer(TRIGGER_LAYER));
            this.trigger.OnTriggerEnterEvent += TriggerEnter;
            this.trigger.OnTriggerEmptyEvent += TriggerEmpty;

            newLoc = new Database.Location
            {
                LocationID = global::LocationID.Story_Quest,
                IconSize = MapIconSize.IconMedium,
                ShopData = null,
                ConstantQuestRequirement = true,
                MapIconPrefab = null,
                SpriteIcon = WelbeVel.Singleton<Database>.Instance.GetQuestIcon(WelbeVel.Quests.QuestType.Custom, false)
            };

            MissionMapEvents.RegisterMapIcon(this.transform, newLoc, Vector2.zero);

            initialised = true;
        }
    }
}
