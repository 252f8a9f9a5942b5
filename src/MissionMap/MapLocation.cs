/*
 * Puts a location on the mission map. On Start it looks up the location data by LocationType, adds
 * a trigger sized from the icon size, and registers its own copy of the data as a map icon. When
 * the player enters the trigger while the location is targeted and not already colliding, it saves
 * the player's map position and rotation, then opens a menu or raises a map event chosen by
 * LocationType. OnEnable and OnDisable re-register and remove the icon, and TriggerEmpty clears
 * the collision flag so the location can fire again.
 */
using UnityEngine;
using WelbeVel.UI;
using WelbeVel;
using WelbeVel.Hub;
using static Database;

namespace MissionMap
{
    public class MapLocation : MapIcon
    {
        public LocationID LocationID;
        public LocationType LocationType;

        /// <summary>
        /// Copied into this location's Location copy, so the registered icon uses this prefab
        /// instead of the shared one.
        /// </summary>
        public MapIconUI MapIconPrefab;

        public ShopData ShopData;

        protected TriggerObject trigger;

        protected const float TRIGGER_RADIUS    = 0.5f;
        protected const string TRIGGER_LAYER    = "MapLocation";

        [HideInInspector]
        public bool isTargeted;

        [HideInInspector]
        public bool isColliding;

        public bool useIconOffest;

        /// <summary>
        /// Set only at the end of Initialise. OnEnable uses it to skip registering before newLoc
        /// exists.
        /// </summary>
        protected bool initialised;

        protected Location newLoc;
        private Vector2 noOffset = new Vector2(0f, 0f);
        /// <summary>
        /// Icon offset used when useIconOffest is set; it shifts the icon by 80 on Y. Otherwise
        /// noOffset is passed.
        /// </summary>
        private Vector2 iconOffset = new Vector2(0f, 80f);

        /// <summary> Whether this location can currently be selected. </summary>
        public virtual bool Selectable { get { return true; } }

        protected override void Start()
        {
            Initialise(Singleton<Database>.Instance.GetLocation(LocationType));
        }

        public virtual void Initialise(Location location)
        {
            trigger = gameObject.AddComponent<TriggerObject>();
            // The radius grows with the icon size's enum value. For example, a value of 3 gives a
            // radius of 1.5.
            trigger.SetRadius(0.5f * (int)location.IconSize);
            trigger.SetLayer(LayerMask.NameToLayer(TRIGGER_LAYER));
            // Entering the trigger drives TriggerEnter, and the trigger becoming empty drives
            // TriggerEmpty, which re-arms it.
            trigger.OnTriggerEnterEvent += TriggerEnter;
            trigger.OnTriggerEmptyEvent += TriggerEmpty;

            // Since the datatable is shared across, clone it and add this location's specific type
            // Otherwise, changing the LocationID will change all others' references
            newLoc = new Location(location);
            newLoc.LocationID = LocationID;
            newLoc.ShopData = ShopData;
            newLoc.MapIconPrefab = MapIconPrefab;

            MissionMapEvents.RegisterMapIcon(transform, newLoc, useIconOffest ? iconOffset : noOffset);

            initialised = true;
        }

        private void OnEnable()
        {
            // Unity calls OnEnable before Start on the first enable, when newLoc is still unset,
            // so the first registration happens in Initialise. This branch covers later
            // re-enables.
            if (initialised)
                MissionMapEvents.RegisterMapIcon(transform, newLoc, useIconOffest ? iconOffset : noOffset);
        }

        private void OnDisable()
        {
            // Removes the icon whenever the location is disabled, pairing with the registration in
            // OnEnable.
            MissionMapEvents.RemoveMapIcon(transform);
        }

        private void OnDestroy()
        {
            // Unsubscribes both handlers registered in Initialise.
            trigger.OnTriggerEnterEvent -= TriggerEnter;
            trigger.OnTriggerEmptyEvent -= TriggerEmpty;
        }

        protected virtual void TriggerEnter()
        {
            // Fires only once per entry and only for the location the player has targeted.
            // isColliding stays true until TriggerEmpty runs.
            if (isColliding || !isTargeted)
                return;

            isColliding = true;

            // Save player data FIRST -------------------
            // Position
            Transform player = MissionMapEvents.RequestPlayer();
            // Saved before any menu or event below, so the player's map position and rotation are
            // already stored when those handlers run.
            PlayerData.MapLocation  = player.position;
            PlayerData.MapRotation  = player.eulerAngles;
            // Required items
            switch (LocationType)
            {
                case LocationType.Settlement:
                    int _id = 0; // Always use first quest
                    int _requirementLevel = RewardManager.GetExperienceFromQuestLevel(_id);
                    InventoryItem _requirement  = RewardManager.GetQuestRequirement(_requirementLevel);

                    // Opening of UI marks that they enter the settlement
                    OpenMenu("SettlementFrame");
                    // Raised after the menu opens, as the comment above says, and passes this
                    // location's ID and shop data.
                    MissionMapEvents.EnterSettlement(LocationID, ShopData);
                    break;

                case LocationType.Hub:
                    OpenMenu("ShopMenu");
                    MissionMapEvents.EnterHub();
                    break;

                case LocationType.MainQuest:
                    MissionMapEvents.ShowMainQuest();
                    break;

                case LocationType.StoryQuest:
                    MissionMapEvents.ShowStoryQuest();
                    break;

                case LocationType.TutorialShip:
                    MissionMapEvents.CombatTutorialShip();
                    break;
            }
        }

        protected MenuInfo OpenMenu(string menuName)
        {
            // Before the menu opens, this location's ShopData is pushed into every IMenuData
            // component on the menu's rect. With no ShopData, those components keep whatever data
            // they already had.
            if (ShopData != null)
            {
                MenuInfo menuInfo = MenuManager.Instance.GetMenuInfo(menuName);
                if (menuInfo != null && menuInfo.MenuRect != null)
                {
                    IMenuData[] menuDatas = menuInfo.MenuRect.GetComponents<IMenuData>();
                    for (int i = 0; i < menuDatas.Length; i++)
                    {
                        menuDatas[i].MenuData = ShopData;
                    }
                }
            }

            // The menu is opened in either case, and the MenuInfo that MenuManager returns is
            // passed back to the caller.
            return MenuManager.Instance.OpenMenu(menuName, true, true);
        }

        protected virtual void TriggerEmpty()
        {
            // Re-arms TriggerEnter once nothing is inside the trigger any more.
            isColliding = false;
        }
    }
}
