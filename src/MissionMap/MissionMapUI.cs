/*
 * Routes map events to three menu panels (combat engagement, main and story quests, hidden
 * treasure), opening the map menu after each panel is filled. Accepting on a panel leaves the map
 * by restoring Time.timeScale to 1 and loading a gameplay scene, while declining or escaping only
 * closes the menu. Map-event and panel-event subscriptions are paired in OnEnable and OnDisable.
 */
namespace MissionMap
{
    using UnityEngine;
    using WelbeVel;
    using WelbeVel.Quests;
    using WelbeVel.UI;

    public class MissionMapUI : MonoBehaviour
    {
        [SerializeField]
        private RectTransform UIMenuRoot;

        [SerializeField]
        private EngageCombatUI engageCombatUI;
        [SerializeField]
        private StartMainQuestUI mainQuestUI;
        [SerializeField]
        private MissionMapHiddenTreasureUI hiddenTreasureUI;

        [SerializeField]
        private UIButton closeMenuButton;
        public UIButton CloseMenuButton { get { return closeMenuButton; } }

        private LocationID currentSettlement;

        private void OnEnable()
        {
            MissionMapEvents.OnShowMainQuest += OnShowMainQuest;
            MissionMapEvents.OnShowStoryQuest += OnShowStoryQuest;
            MissionMapEvents.OnStartCombat += OnStartCombat;
            // OnStartCombat is overloaded; each event binds to the overload matching its parameter
            // type.
            MissionMapEvents.OnStartCombatData += OnStartCombat;
            MissionMapEvents.OnEnterTreasureLocation += OnEnterTreasureLocation;

            engageCombatUI.OnEngageCombat += OnEngageCombat;
            engageCombatUI.OnEscapeCombat += OnEscapeCombat;

            // The quest panel shares the combat panel's engage and escape handlers.
            mainQuestUI.OnEngageCombat += OnEngageCombat;
            mainQuestUI.OnEscapeCombat += OnEscapeCombat;

            hiddenTreasureUI.OnAcceptMission += OnAcceptTreasureMission;
            // Declining a treasure mission reuses OnEscapeCombat, which only closes the menu.
            hiddenTreasureUI.OnDeclineMission += OnEscapeCombat;
        }


        private void OnDisable()
        {
            MissionMapEvents.OnShowMainQuest -= OnShowMainQuest;
            MissionMapEvents.OnShowStoryQuest -= OnShowStoryQuest;
            MissionMapEvents.OnStartCombat -= OnStartCombat;
            MissionMapEvents.OnStartCombatData -= OnStartCombat;
            MissionMapEvents.OnEnterTreasureLocation -= OnEnterTreasureLocation;

            engageCombatUI.OnEngageCombat -= OnEngageCombat;
            engageCombatUI.OnEscapeCombat -= OnEscapeCombat;

            mainQuestUI.OnEngageCombat -= OnEngageCombat;
            mainQuestUI.OnEscapeCombat -= OnEscapeCombat;

            hiddenTreasureUI.OnAcceptMission -= OnAcceptTreasureMission;
            hiddenTreasureUI.OnDeclineMission -= OnEscapeCombat;
        }


        private void Awake()
        {
            // Runs in Awake, before this component's OnEnable subscribes to anything.
            QuestManager.Initialise();
        }


        private void OnStartCombat(Transform ship)
        {
            engageCombatUI.StartCombat(ship);
            // The panel is filled before the menu opens.
            MissionMapEvents.OpenMenu();
        }


        private void OnStartCombat(EnemyShipData shipData)
        {
            engageCombatUI.StartCombat(shipData);
            MissionMapEvents.OpenMenu();
        }


        private void OnShowMainQuest()
        {
            mainQuestUI.ShowMainMission();
            MissionMapEvents.OpenMenu();
        }


        private void OnShowStoryQuest()
        {
            mainQuestUI.ShowStoryMission();
            MissionMapEvents.OpenMenu();
        }


        private void OnEnterTreasureLocation()
        {
            hiddenTreasureUI.ShowMainMission();
            MissionMapEvents.OpenMenu();
        }


        private void OnEngageCombat()
        {
            // Restoring the time scale first stops the loaded scene from inheriting a paused or
            // slowed time scale.
            Time.timeScale = 1f;
            Singleton<LoadInScenes>.Instance.LoadGameplay();
        }


        private void OnAcceptTreasureMission()
        {
            // The treasure scene gets no enemy, and the player's current map position and rotation
            // are saved; RequestPlayer must return a player here.
            PlayerData.CurrentEnemy = null;
            Transform player = MissionMapEvents.RequestPlayer();
            PlayerData.MapLocation = player.position;
            PlayerData.MapRotation = player.eulerAngles;

            Time.timeScale = 1f;

            Singleton<LoadInScenes>.Instance.LoadTreasureGameplay();
        }


        private void OnEscapeCombat()
        {
            // Only closes the menu; the map stays loaded.
            MissionMapEvents.CloseMenu();
        }
    }
}
