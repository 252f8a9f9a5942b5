/*
 * Drives the tutorial chapters across scenes. Each Complete method writes the next chapter number
 * to the TutorialIndex PlayerPref and loads the next tutorial scene, and Start reads that number
 * back and opens the panel at that index, so progress survives scene loads and restarts. The saved
 * value rises from 1 to 7: gameplay, map, hub, map, gameplay, hub and the end. The Set and
 * Initialize methods prepare a freshly loaded scene, for example by destroying the DailyRewards
 * menu, hiding map locations or topping up lumber.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using WelbeVel.Analytics;
using WelbeVel.Quests;
using WelbeVel.UI;

namespace WelbeVel.Tutorial
{

    public class TutorialManager : TutorialMenuManager
    {
        /// <summary>
        /// Index into Menus of the current chapter's panel and the value saved as TutorialIndex; it
        /// is 0 on a first run.
        /// </summary>
        int curIndex = 0;
        InputManager im;
        MissionMap.MissionMap missionMap;
        MissionMap.MapLocation[] locations;

        public static event EventManager.Event OnNextChapter;

        /// <summary>
        /// Finds the InputManager lazily and caches it. Unity's overloaded bool test also treats a
        /// destroyed one as missing, which triggers a fresh search.
        /// </summary>
        InputManager inputManager
        {
            get
            {
                if (!im)
                {
                    im = FindObjectOfType<InputManager>();
                }
                return im;
            }
        }

        protected override void Start()
        {
            base.Start();


            AnalyticsManager.IsTutorial = true;

            AnalyticsManager.CreateEvent("Tutorial", "Start");

            curIndex = PlayerPrefs.GetInt("TutorialIndex", 0);

            // This runs after base.Start, so the saved chapter's panel becomes current after
            // StartupMenu's. An index outside Menus opens nothing.
            OpenMenu(curIndex, false, true);
            // HideAllTutorials stays true until OnDestroy clears it.
            TutorialUI.HideAllTutorials = true;
        }

        void SaveTutorialIndex()
        {
            PlayerPrefs.SetInt("TutorialIndex", curIndex);
        }

        /// <summary>
        /// Static, so TutorialTrigger can advance the tutorial without a reference; nothing happens
        /// when no handler is subscribed.
        /// </summary>
        public static void NextChapter()
        {
            if (OnNextChapter != null)
                OnNextChapter();
        }

        public void SetSpeedToZero()
        {
            inputManager.ToggleForwardInput(false);
            inputManager.ToggleForwardInput(false);
        }

        public void AnalyticsStart(string ID)
        {
            AnalyticsManager.CreateEvent("Tutorial", "Start " + ID);
        }

        public void AnalyticsEnd(string ID)
        {
            AnalyticsManager.CreateEvent("Tutorial", "Complete " + ID);
        }

        public void SetMapScreen()
        {
            missionMap = FindObjectOfType<MissionMap.MissionMap>();
            // The found MissionMap stays in missionMap, which SetSettlements reuses instead of
            // searching again.
            missionMap.gameObject.SetActive(false);

            MenuManager mm = MenuManager.Instance;

            // Falls back to a scene search when the singleton is not set yet. A menu with Id
            // DailyRewards must exist, because its object is destroyed without a check.
            if (mm == null)
                mm = FindObjectOfType<MenuManager>();

            MenuInfo dailyrewards = System.Array.Find(mm.Menus, x => x.Id == "DailyRewards");
            Destroy(dailyrewards.MenuRect.gameObject);
        }

        public void CompleteMapScreen()
        {
            Debug.Log("Load Gameplay!");

            // Saving 1 makes a restart reopen Menus[1], the panel for the gameplay chapter.
            curIndex = 1;
            SaveTutorialIndex();

            // The same loader is called with 1 after the engage chapter.
            LoadInScenes.Instance.LoadGameplayTutorial(0);
        }

        public void GenerateEnemyData()
        {
            PlayerData.CurrentEnemy = new MissionMap.EnemyShipData(1, false);
            PlayerData.CurrentEnemy.SetTutorial();
        }

        public void CompleteGameplay()
        {
            Debug.Log("Load map!");

            curIndex = 2;
            SaveTutorialIndex();

            LoadInScenes.Instance.LoadMissionMapTutorial();
        }

        public void SetSettlements()
        {
            MenuManager mm = MenuManager.Instance;

            if (mm == null)
                mm = FindObjectOfType<MenuManager>();

            MenuInfo dailyrewards = System.Array.Find(mm.Menus, x => x.Id == "DailyRewards");
            Destroy(dailyrewards.MenuRect.gameObject);

            if (!missionMap)
            {
                missionMap = FindObjectOfType<MissionMap.MissionMap>();
                
            }

            // Clears the map down to one settlement: it stops spawning, disables every MapShip
            // present now and hides every location except Settlement_ClarenceTown.
            missionMap.StopSpawning();
            var ships = FindObjectsOfType<MissionMap.MapShip>();
            for (var i = 0; i < ships.Length; i++)
            {
                ships[i].gameObject.SetActive(false);
            }

            // The locations are found once and cached. FindObjectsOfType skips inactive objects,
            // so a later search would miss the locations hidden here, and SetHub depends on this
            // cache to reactivate the Hub.
            if (locations == null)
            {
                locations = FindObjectsOfType<MissionMap.MapLocation>();
            }
            for (var i = 0; i < locations.Length; i++)
            {
                MissionMap.MapLocation location = locations[i];

                if (location.LocationID != LocationID.Settlement_ClarenceTown)
                {
                    location.gameObject.SetActive(false);
                }
            }

            float lumbanAmount = InventoryBehaviour.GetInventoryAmount(Account.Instance.ShipInventory.Property, ItemType.Lumber);
            // Tops lumber up to 5. With 2 aboard, 3 are added; with 5 or more, nothing is added.
            if (lumbanAmount < 5)
            {
                Account.Instance.AddInventoryItem(InventoryType.ShipInventory, new InventoryItem(ItemType.Lumber, 5 - lumbanAmount));
            }

            Quest[] questsPerSettlemtns = QuestManager.GetQuestsByLocationID(LocationID.Settlement_ClarenceTown);
            // The delivery quest is created only when the settlement has none, so running this
            // step again doesn't stack quests.
            if (questsPerSettlemtns == null || questsPerSettlemtns.Length == 0)
            {
                QuestManager.CreateQuest(QuestType.Deliver, ItemType.Lumber, LocationID.Settlement_ClarenceTown, 5, 160, ItemType.None, 0, InventoryType.ShipInventory);
            }

        }

        public void SetHub()
        {
            // Uses the locations cached by SetSettlements or HideSettlements without searching, so
            // one of them must have run in this scene first.
            for (var i = 0; i < locations.Length; i++)
            {
                MissionMap.MapLocation location = locations[i];

                if (location.LocationID == LocationID.Hub)
                {
                    location.gameObject.SetActive(true);
                }
                else
                {
                    location.gameObject.SetActive(false);
                }
            }
        }

        public void CompleteAndLoadHub()
        {
            Debug.Log("Load Hub!");

            curIndex = 3;
            SaveTutorialIndex();

            LoadInScenes.Instance.LoadHubTutorial();
        }

        public void InitializeHub()
        {
            MenuManager mm = MenuManager.Instance;

            if (mm == null)
                mm = FindObjectOfType<MenuManager>();

            MenuInfo dailyrewards = System.Array.Find(mm.Menus, x => x.Id == "DailyRewards");
            Destroy(dailyrewards.MenuRect.gameObject);
        }

        public void CompleteHub()
        {
            curIndex = 4;
            SaveTutorialIndex();

            LoadInScenes.Instance.LoadMissionMapTutorial();
        }

        public void HideSettlements()
        {
            if (locations == null)
            {
                locations = FindObjectsOfType<MissionMap.MapLocation>();
            }

            for (var i = 0; i < locations.Length; i++)
            {
                MissionMap.MapLocation location = locations[i];

                location.gameObject.SetActive(false);
            }
        }


        public void CompleteEngage()
        {
            curIndex = 5;
            SaveTutorialIndex();

            LoadInScenes.Instance.LoadGameplayTutorial(1);
        }

        public void GiveChainShotAmmo()
        {
            // Writes -1 for Chain and Fireball, and RequestAmmoAmounts then has the AmmoTypes
            // found in the scene read the amounts again. ResetChainShotAmmo sets both back to 0.
            Account.Instance.AmmoAmounts.Property[ProjectileType.Chain] = -1;
            Account.Instance.AmmoAmounts.Property[ProjectileType.Fireball] = -1;

            FindObjectOfType<AmmoTypes>().RequestAmmoAmounts();
        }
        public void ResetChainShotAmmo()
        {
            Account.Instance.AmmoAmounts.Property[ProjectileType.Chain] = 0;
            Account.Instance.AmmoAmounts.Property[ProjectileType.Fireball] = 0;
        }

        public void CompleteSpecialAmmoAndLoadHub()
        {
            curIndex = 6;
            SaveTutorialIndex();

            LoadInScenes.Instance.LoadHubTutorial();
        }

        public void GiveCargo()
        {
            float lumbanCargoAmount = InventoryBehaviour.GetInventoryAmount(Account.Instance.ShipInventory.Property, ItemType.Lumber);

            // Tops lumber up to 9 in the same way SetSettlements tops it up to 5. With 4 aboard, 5
            // are added.
            if (lumbanCargoAmount < 9)
            {
                Account.Instance.AddInventoryItem(InventoryType.ShipInventory, new InventoryItem(ItemType.Lumber, 9 - lumbanCargoAmount));
            }
        }
        public void OpenFirstMates()
        {
            UISwitchMenu switchMenu = FindObjectOfType<UISwitchMenu>();

            // Selects entry 1 of the first UISwitchMenu found in the scene.
            switchMenu.SelectedIndex = 1;
        }

        public void CompleteTutorial()
        {
            curIndex = 7;
            SaveTutorialIndex();

            // Enable the set sail button
            GUIInputController.Instance.TurnOnByName("Hub/Buttons/Set Sail");

            // Unloads the Tutorial scene asynchronously and then takes analytics out of tutorial
            // mode.
            SceneManager.UnloadSceneAsync("Tutorial");
            AnalyticsManager.CreateEvent("Tutorial", "Complete");
            AnalyticsManager.IsTutorial = false;
        }

        protected override void OnDestroy()
        {
            // base.OnDestroy restores the time scale captured in Start, and then the tutorial
            // hiding flag is cleared.
            base.OnDestroy();
            TutorialUI.HideAllTutorials = false;
        }
    }
}
