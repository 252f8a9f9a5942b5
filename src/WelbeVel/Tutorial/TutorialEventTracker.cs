/*
 * Advances a tutorial by waiting for specific player actions and readying the scene for each step.
 * Most public Track methods subscribe a handler to a game event, a UI button click or an enemy
 * health event. When the expected action arrives, the handler usually unsubscribes and calls
 * TutorialManager.NextChapter. All trackers share the single beganTracking flag. Reading canTrack
 * flips that flag, and handlers clear it, so the next Track call can subscribe again. The
 * remaining methods hide map content, adjust currency and ammo, close menus and send analytics
 * events; scene objects are found lazily and cached in the properties.
 */
using DG.Tweening;
using MissionMap;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using WelbeVel.Analytics;
using WelbeVel.DailyReward;
using WelbeVel.Garage;
using WelbeVel.Hub;
using WelbeVel.IAP.SpecialOffers.UI;
using WelbeVel.Quests;
using WelbeVel.UI;

namespace WelbeVel.Tutorial
{
	public class TutorialEventTracker : MonoBehaviour
	{
		/// <summary>
		/// Each cached reference is looked up on first use. Unity's overloaded bool test treats a
		/// destroyed object as missing, so a destroyed reference is searched for again.
		/// </summary>
		Player p;
		Player player
		{
			get
			{
				if (!p)
					p = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
				return p;
			}
		}
		PlayerMapShip pm;
		PlayerMapShip playerMap
		{
			get
			{
				if (!pm)
					pm = FindObjectOfType<PlayerMapShip>();
				return pm;
			}
		}
		EnemyHealth eh;
		EnemyHealth enemyHealth
		{
			get
			{
				if (!eh)
					eh = FindObjectOfType<EnemyHealth>();
				return eh;
			}
		}
		/// <summary>
		/// These buttons are kept in fields so the click handlers can remove their own listeners
		/// later.
		/// </summary>
		UIButton takeAllButton, leaveBoardingButton;

		MissionMap.MissionMapUI mmui;
		MissionMap.MissionMapUI missionMapUI
		{
			get
			{
				if (!mmui)
					mmui = FindObjectOfType<MissionMapUI>();
				return mmui;
			}
		}
		GarageMenu gm;
		GarageMenu garageMenu
		{
			get
			{
				if (!gm)
					gm = FindObjectOfType<GarageMenu>();
				return gm;
			}
		}
		/// <summary>
		/// Reading canTrack flips beganTracking and returns the new value. From false it becomes
		/// true and returns true, so the Track method subscribes. If read again while a step is
		/// pending, it flips back to false and returns false, so nothing subscribes and the pending
		/// handler's guard ignores later events.
		/// </summary>
		bool beganTracking;
		bool canTrack
		{
			get
			{
				if (!beganTracking)
					beganTracking = true;
				else
					beganTracking = false;
				return beganTracking;
			}
		}

		public void NextChapterAfterWait(float seconds)
		{
			// The coroutine is started by name, which allows only a single argument; the seconds
			// value is passed that way.
			StartCoroutine("Wait", seconds);
		}

		IEnumerator Wait(float seconds)
		{
			// WaitForSeconds counts scaled time, so the chapter does not advance while
			// Time.timeScale is 0.
			WaitForSeconds wfs = new WaitForSeconds(seconds);
			yield return wfs;
			TutorialManager.NextChapter();
		}



		public void TrackDragInput()
		{
			if (canTrack)
				playerMap.OnTargetSet += PlayerMap_OnTargetSet;
		}

		void PlayerMap_OnTargetSet()
		{
			// Once the target is set, the map is unpaused and time scale is restored to 1, since
			// the step may have paused both.
			if (!beganTracking) return;
			playerMap.OnTargetSet -= PlayerMap_OnTargetSet;
			beganTracking = false;
			TutorialManager.NextChapter();
			MissionMapEvents.MapPaused(false);
			Time.timeScale = 1;
		}

		MapLocation[] locations;

		MissionMap.MissionMap missionMap;
		public void SetStoryLocation()
		{
			// FindObjectsOfType returns only active objects, so the array is cached on first use.
			// This lets a later call reach locations that an earlier call deactivated.
			if (locations == null)
				locations = FindObjectsOfType<MapLocation>();

			for (int i = 0; i < locations.Length; i++)
			{
				MapLocation location = locations[i];
				// Story quest locations are switched on and every other location is switched off.
				if (location.LocationID == LocationID.Story_Quest)
				{
					location.gameObject.SetActive(true);
				}
				else
				{
					location.gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Clears the map down to story locations by closing daily rewards, stopping spawns and
		/// hiding all map ships. Unlike SetStoryLocation, it only deactivates the other locations
		/// and does not activate story ones.
		/// </summary>
		public void SetSettlements()
		{
			DestroyDailyRewards();

			if (!missionMap)
				missionMap = FindObjectOfType<MissionMap.MissionMap>();
			missionMap.StopSpawning();

			MapShip[] ships = FindObjectsOfType<MapShip>();
			for (int i = 0; i < ships.Length; i++)
			{
				ships[i].gameObject.SetActive(false);
			}

			if (locations == null)
				locations = FindObjectsOfType<MapLocation>();

			for (int i = 0; i < locations.Length; i++)
			{
				MapLocation location = locations[i];
				if (location.LocationID != LocationID.Story_Quest)
					location.gameObject.SetActive(false);
			}
		}

		public void DestroyDailyRewards()
		{
			MenuManager menuManager = MenuManager.Instance;
			// Falls back to a scene search when the singleton instance is not set; if neither
			// finds a manager, nothing happens.
			if (menuManager == null)
				menuManager = FindObjectOfType<MenuManager>();

			if (menuManager != null)
			{
				menuManager.CloseMenu("DailyRewards");

				MenuInfo info = menuManager.GetMenuInfo("DailyRewards");
				Destroy(info.MenuRect.gameObject);
				// After the menu object is destroyed, the entry's Id is overwritten so it no
				// longer carries the "DailyRewards" name.
				info.Id = "-";
			}
		}

		public void HideSpecialOffers()
		{
			// The analytics flag marks the tutorial as running. ShowSpecialOffers only clears this
			// flag and does not reactivate the offer buttons hidden here.
			AnalyticsManager.IsTutorial = true;
			IAPButtonSpecialOffer[] offers = FindObjectsOfType<IAPButtonSpecialOffer>();
			for (int i = 0; i < offers.Length; i++)
			{
				offers[i].gameObject.SetActive(false);
			}
		}

		public void ShowSpecialOffers()
		{
			AnalyticsManager.IsTutorial = false;
		}

		public void CompleteStoryQuest()
		{
			Singleton<Account>.Instance.CurrentStoryQuestIndex++;
			QuestManager.CheckStoryQuest();
		}

		public void TrackCombat()
		{
			if (canTrack)
				MissionMapEvents.OnUpdateCombatTimer += MissionMapEvents_OnUpdateCombatTimer;
		}

		void MissionMapEvents_OnUpdateCombatTimer(float item)
		{
			// The step advances once the combat timer reports at least 0.1. Unlike most handlers,
			// this one has no beganTracking guard.
			if (item >= .1f)
			{
				beganTracking = false;
				TutorialManager.NextChapter();
				MissionMapEvents.OnUpdateCombatTimer -= MissionMapEvents_OnUpdateCombatTimer;
			}
		}

		public void TrackTouchInput()
		{
			if (canTrack)
				EventManager.OnXAccelerationChanged += EventManager_OnCameraYawChanged;
		}

		void EventManager_OnCameraYawChanged(float item)
		{
			if (!beganTracking) return;
			// Absolute values accumulate, so movement in either direction counts: 12, -10 and 9
			// add up to 31, which passes 30. touchAmount keeps its total between calls.
			touchAmount += Mathf.Abs(item);
			if (touchAmount >= 30)
			{
				beganTracking = false;
				TutorialManager.NextChapter();
				EventManager.OnXAccelerationChanged -= EventManager_OnCameraYawChanged;
			}
		}

		float touchAmount;

		public void DisableShipInfo()
		{
			MissionMapEvents.TutorialDisableShipInfo();
		}

		public void TrackThrottleInput()
		{
			if (canTrack)
				EventManager.OnThrottleInputChanged += EventManager_OnThrottleInputChanged;
		}

		void EventManager_OnThrottleInputChanged(float item)
		{
			if (!beganTracking) return;
			// Only an exact throttle value of 1 completes this step; partial throttle is ignored.
			if (item == 1)
			{
				beganTracking = false;
				TutorialManager.NextChapter();
				EventManager.OnThrottleInputChanged -= EventManager_OnThrottleInputChanged;
			}
		}


		public void TrackSteeringInput()
		{
			if (canTrack)
				EventManager.OnSteeringInputChanged += EventManager_OnSteeringInputChanged;
		}

		void EventManager_OnSteeringInputChanged(float item)
		{
			if (!beganTracking) return;
			steerAmount += Mathf.Abs(item);
			// The threshold is strict, so a total of exactly 20 is not enough.
			if (steerAmount > 20)
			{
				beganTracking = false;
				TutorialManager.NextChapter();
				EventManager.OnSteeringInputChanged -= EventManager_OnSteeringInputChanged;
			}
		}

		float steerAmount;

		public void TrackTargetChanged()
		{
			if (canTrack)
			{
				EventManager.OnTargetChanged += EventManager_OnTargetChanged;
				EventManager.RequestTarget(EventManager_OnTargetChanged);
			}
		}
		void EventManager_OnTargetChanged(Transform item)
		{
			Debug.Log("Item is: " + item);
			if (!beganTracking) return;
			if (item != null)
			{
				beganTracking = false;
				TutorialManager.NextChapter();
				EventManager.OnTargetChanged -= EventManager_OnTargetChanged;
			}
		}

		public void TrackEnemyEnteredCone()
		{
			if (canTrack)
			{
				EventManager.OnShipInFiringRange += PlayerTriggerEvents_OnTriggerEnterEvent;
				// If the player already has a target, the handler is called at once. It ignores
				// its arguments, so passing null and 0 simply advances the chapter.
				if (player.HasTarget)
				{
					PlayerTriggerEvents_OnTriggerEnterEvent(null, 0);
				}
			}
		}

		void PlayerTriggerEvents_OnTriggerEnterEvent(Transform item1, float item2)
		{
			if (!beganTracking) return;
			EventManager.OnShipInFiringRange -= PlayerTriggerEvents_OnTriggerEnterEvent;
			beganTracking = false;
			TutorialManager.NextChapter();
		}

		public void TrackFireEvent()
		{
			// Neither this method nor its handler checks canTrack or beganTracking; the first fire
			// input always advances and clears the flag.
			EventManager.OnFireInput += EventManager_OnFireInput;
		}

		void EventManager_OnFireInput()
		{
			beganTracking = false;
			EventManager.OnFireInput -= EventManager_OnFireInput;
			TutorialManager.NextChapter();
		}

		public void MissionComplete(float delay)
		{
			// The mission-complete event is raised after the delay through a DOTween delayed call
			// set to run on unscaled update.
			DOVirtual.DelayedCall(delay, MissionEvents.MissionComplete).SetUpdate(true);
		}

		public void TrackCrippledEnemy()
		{
			if (canTrack)
				enemyHealth.OnDeath += OnCrippledEnemy;
		}

		void OnCrippledEnemy()
		{
			if (!beganTracking) return;
			enemyHealth.OnDeath -= OnCrippledEnemy;
			beganTracking = false;
			TutorialManager.NextChapter();
		}

		public void TrackBoardingEvent()
		{
			if (canTrack)
				EventManager.OnShowLoot += EventManager_OnShowLoot;
		}

		void EventManager_OnShowLoot()
		{
			if (!beganTracking) return;
			beganTracking = false;
			EventManager.OnShowLoot -= EventManager_OnShowLoot;
			TutorialManager.NextChapter();
		}

		public void TrackTakeAll()
		{
			if (canTrack)
			{
				// Needs the loot window to be in the scene under this exact path, since the result
				// is used without a null check.
				takeAllButton = GUIInputController.Instance.FindByName("Loot/Background/Window/ButtonYes").GetComponent<UIButton>();
				takeAllButton.onClick.AddListener(OnTakenAll);
			}
		}

		void OnTakenAll()
		{
			if (!beganTracking) return;
			takeAllButton.onClick.RemoveListener(OnTakenAll);
			beganTracking = false;
			TutorialManager.NextChapter();
		}

		public void TrackLeaveShip()
		{
			if (canTrack)
			{
				leaveBoardingButton = GUIInputController.Instance.FindByName("Loot/Background/Window/ButtonNo").GetComponent<UIButton>();
				leaveBoardingButton.onClick.AddListener(OnShipLeft);
			}
		}

		void OnShipLeft()
		{
			if (!beganTracking) return;
			leaveBoardingButton.onClick.RemoveListener(OnShipLeft);
			beganTracking = false;
			TutorialManager.NextChapter();
		}

		UIButton questLogButton;

		public void TrackQuestLogOpen()
		{
			if (canTrack)
			{
				GUIInputController gic = GUIInputController.Instance;

				Debug.Log(gic.FindByName("Header/QuestLog/BTN"));

				// Header is turned on before the lookup and turned off again afterwards.
				gic.TurnOnByName("Header");
				questLogButton = gic.FindByName("Header/QuestLog/BTN").GetComponent<UIButton>();

				// The QuestLog transform is moved under the GUI controller while keeping its world
				// position. It therefore stays on screen when Header is turned off just below.
				Transform t = gic.FindByName("Header/QuestLog/");
				Vector3 pos = t.position;
				t.transform.parent = gic.transform;
				t.transform.position = pos;

				gic.TurnOffByName("Header");
				questLogButton.onClick.AddListener(QuestLogButton_OnClick);
				// OnQuestAbandoned stays subscribed until QuestSlot_OnClaim removes it.
				HubEvents.OnQuestListUpdated += OnQuestAbandoned;
			}
		}

		void OnQuestAbandoned()
		{
			// If the player has no quest at ClarenceTown, a new delivery quest is created there,
			// so the tutorial quest returns after it is abandoned.
			Quest[] quests = QuestManager.GetQuestsByLocationID(LocationID.Settlement_ClarenceTown);
			if (quests == null || quests.Length == 0)
			{
				QuestManager.CreateQuest(QuestType.Deliver, ItemType.Lumber, LocationID.Settlement_ClarenceTown, 5, 160, ItemType.None, 0, InventoryType.ShipInventory);
			}
		}

		void QuestLogButton_OnClick()
		{
			Debug.Log("QuestLogButton_OnClick");
			QuestObjectiveUI[] objs = FindObjectsOfType<QuestObjectiveUI>();

			for (int i = 0; i < objs.Length; i++)
			{
				// Each abandon panel is hidden so the tutorial quest cannot be dropped from the
				// log.
				objs[i].abandonQuestPanel.SetActive(false);
			}

			beganTracking = false;
			TutorialManager.NextChapter();
			questLogButton.onClick.RemoveListener(QuestLogButton_OnClick);
		}

		public void DisableAbandonQuest()
		{
			MissionMapEvents.TutorialDisableAbandonQuest();
		}

		public void TrackSettlementOpen()
		{
			if (canTrack)
			{
				MissionMapEvents.OnEnterSettlement += MissionMapEvents_OnEnterSettlement;

				// Time and the map are unpaused so the ship can actually sail into the settlement.
				Time.timeScale = 1;
				MissionMapEvents.MapPaused(false);
			}
		}

		void MissionMapEvents_OnEnterSettlement(LocationID item, ShopData shopData)
		{
			beganTracking = false;
			TutorialManager.NextChapter();

			MissionMapEvents.OnEnterSettlement -= MissionMapEvents_OnEnterSettlement;
		}

		UIButton activeQuest;

		public void TrackActiveQuestOpen()
		{
			if (canTrack)
			{
				activeQuest = GameObject.FindGameObjectWithTag("TutorialActiveQuests").GetComponent<UIButton>();
				activeQuest.onClick.AddListener(ActiveQuestOpen);
			}
		}

		void ActiveQuestOpen()
		{
			activeQuest.onClick.RemoveListener(ActiveQuestOpen);
			beganTracking = false;
			TutorialManager.NextChapter();
		}

		QuestObjectiveUI questSlot;

		public void TrackClaimQuest()
		{
			if (canTrack)
				HubEvents.OnQuestListUpdated += QuestSlot_OnClaim;
		}

		void QuestSlot_OnClaim()
		{
			beganTracking = false;
			TutorialManager.NextChapter();
			// Also removes the OnQuestAbandoned listener added by TrackQuestLogOpen, which ends
			// the automatic quest recreation.
			HubEvents.OnQuestListUpdated -= OnQuestAbandoned;
			HubEvents.OnQuestListUpdated -= QuestSlot_OnClaim;
		}

		public void TrackCloseSettlement()
		{
			if (canTrack)
				missionMapUI.CloseMenuButton.onClick.AddListener(CloseMenuButton_OnClick);
		}

		void CloseMenuButton_OnClick()
		{
			beganTracking = false;
			TutorialManager.NextChapter();
			missionMapUI.CloseMenuButton.onClick.RemoveListener(CloseMenuButton_OnClick);
		}

		public void TrackOpenHub()
		{
			if (canTrack)
				MissionMapEvents.OnEnterHub += MissionMapEvents_OnEnterHub;
		}

		void MissionMapEvents_OnEnterHub()
		{
			beganTracking = false;
			TutorialManager.NextChapter();
			MissionMapEvents.OnEnterHub -= MissionMapEvents_OnEnterHub;
		}

		public void TrackShipyardOpen()
		{
			if (canTrack)
				HubEvents.OnMenuOpened += ShipyardOpened;
		}

		void ShipyardOpened(string ID)
		{
			// The ID comparison is case-sensitive, and this handler stays subscribed after it
			// matches.
			if (ID == "Shipyard")
			{
				beganTracking = false;
				TutorialManager.NextChapter();
			}
		}

		public void SetShipIndex()
		{
			// Finds the menu whose Id is "ShipYard" and takes its GarageMenu.
			MenuInfo shipYardMenu = Array.Find(MenuManager.Instance.Menus, x => x.Id == "ShipYard");
			GarageMenu garageMenu = shipYardMenu.MenuRect.GetComponent<GarageMenu>();
			// Raises hard currency to 160 if it is lower; a higher balance is left unchanged.
			if (Singleton<Account>.Instance.HardCurrency < 160)
				Singleton<Account>.Instance.HardCurrency = 160;

			garageMenu.IsTutorial = true;
			garageMenu.SelectItem(1);

			Transform t = GUIInputController.Instance.FindByName("ShipYard/PurchaseButtons/FULLY_UPGRADED");
			Destroy(t.gameObject);
		}

		public void TrackBuyShip()
		{
			if (canTrack)
				garageMenu.OnItemPurchased += ShipyardOpened;
		}

		void ShipyardOpened(GaragePlayer player)
		{
			beganTracking = false;
			TutorialManager.NextChapter();
			// After the purchase, the hull upgrade of the newly selected ship is set back to level
			// 0.
			garageMenu.CurrentItem.ShipSaveStats.GetUpgrade(UpgradeSlotType.Hull).Level = 0;
		}

		UIButton upgradeButton;
		ShipStatsUI[] statsButtons;

		public void TrackOpenUpgrades()
		{
			if (canTrack)
			{
				// The Upgrades button and every ShipStatsUI button all count as opening upgrades.
				// The first click removes the listener from every one of them.
				upgradeButton = garageMenu.transform.Find("Upgrades_BTN").GetComponent<UIButton>();
				upgradeButton.onClick.AddListener(UpgradesOpened);

				statsButtons = FindObjectsOfType<ShipStatsUI>();
				for (int i = 0; i < statsButtons.Length; i++)
				{
					statsButtons[i].GetComponent<UIButton>().onClick.AddListener(UpgradesOpened);
				}
			}
		}

		void UpgradesOpened()
		{
			upgradeButton.onClick.RemoveListener(UpgradesOpened);

			for (int i = 0; i < statsButtons.Length; i++)
			{
				statsButtons[i].GetComponent<UIButton>().onClick.RemoveListener(UpgradesOpened);
			}
			beganTracking = false;
			TutorialManager.NextChapter();
		}

		UpgradeItemUI[] upgradeButtons;

		public void TrackBuyUpgrade()
		{
			if (canTrack)
			{
				MenuInfo upgradesMenu = Array.Find(MenuManager.Instance.Menus, x => x.Id == "Upgrades");
				// One listener goes on every upgrade item under the Upgrades menu, so buying any
				// upgrade completes the step.
				upgradeButtons = upgradesMenu.MenuRect.GetComponentsInChildren<UpgradeItemUI>();

				for (int i = 0; i < upgradeButtons.Length; i++)
				{
					upgradeButtons[i].UpradeButton.onClick.AddListener(UpgradeBought);
				}
			}
		}

		void UpgradeBought()
		{
			for (int i = 0; i < upgradeButtons.Length; i++)
			{
				upgradeButtons[i].UpradeButton.onClick.RemoveListener(UpgradeBought);
			}
			beganTracking = false;
			TutorialManager.NextChapter();
		}

		public void TrackShipyardClosed()
		{
			if (canTrack)
				HubEvents.OnMenuClosed += ShipYardClosed;
		}

		void ShipYardClosed(string ID)
		{
			if (ID == "Shipyard")
			{
				beganTracking = false;
				TutorialManager.NextChapter();
			}
		}

		public void TrackSetSail()
		{
			if (canTrack)
			{
				UIButton but = FindObjectOfType<LoadMissionMap>().GetComponent<UIButton>();
				// Existing listeners are removed, so the set-sail button runs only SetSail.
				// SetSail hands over to TutorialManager.CompleteHub rather than NextChapter.
				but.onClick.RemoveAllListeners();
				but.onClick.AddListener(SetSail);
			}
		}

		void SetSail()
		{
			beganTracking = false;
			FindObjectOfType<TutorialManager>().CompleteHub();
		}

		public void TrackCombatStart()
		{
			MissionMapEvents.OnStartCombat += MissionMapEvents_OnStartCombat;
		}

		public void TrackFakeTutorialCombat()
		{
			// The same handler serves both the real combat event and the tutorial ship event.
			// Whichever fires first unsubscribes both.
			MissionMapEvents.OnCombatTutorialShip += MissionMapEvents_OnStartCombat;
		}

		void MissionMapEvents_OnStartCombat()
		{
			MissionMapEvents.OnCombatTutorialShip -= MissionMapEvents_OnStartCombat;
			MissionMapEvents.OnStartCombat -= MissionMapEvents_OnStartCombat;
			beganTracking = false;
			TutorialManager.NextChapter();
		}

		/// <summary>
		/// This overload adapts the Transform-carrying event to the parameterless handler.
		/// </summary>
		void MissionMapEvents_OnStartCombat(Transform transform)
		{
			MissionMapEvents_OnStartCombat();
		}

		int prevChain, prevFire;

		public void GiveChainShotAmmo()
		{
			// The current Chain and Fireball amounts are saved before both are set to -1, and
			// AmmoTypes is asked to refresh its display. ResetChainShotAmmo writes the saved
			// values back. It depends on this method running first; otherwise it writes the field
			// default of 0.
			prevChain = Singleton<Account>.Instance.AmmoAmounts.Property[ProjectileType.Chain];
			prevFire = Singleton<Account>.Instance.AmmoAmounts.Property[ProjectileType.Fireball];
			Singleton<Account>.Instance.AmmoAmounts.Property[ProjectileType.Chain] = -1;
			Singleton<Account>.Instance.AmmoAmounts.Property[ProjectileType.Fireball] = -1;
			FindObjectOfType<AmmoTypes>().RequestAmmoAmounts();
		}

		public void ResetChainShotAmmo()
		{
			Singleton<Account>.Instance.AmmoAmounts.Property[ProjectileType.Chain] = prevChain;
			Singleton<Account>.Instance.AmmoAmounts.Property[ProjectileType.Fireball] = prevFire;
		}

		public void ResetCamera()
		{
			MissionMapEvents.SetCameraTarget(CameraTarget.Player);
			Time.timeScale = 1;
		}

		public void TrackChainShotEquip()
		{
			// No canTrack check here, and any ammo type change completes the step.
			EventManager.OnAmmoTypeChanged += EventManager_OnAmmoTypeChanged;
		}

		void EventManager_OnAmmoTypeChanged(ProjectileType item)
		{
			EventManager.OnAmmoTypeChanged -= EventManager_OnAmmoTypeChanged;
			beganTracking = false;
			TutorialManager.NextChapter();
		}

		public void TrackCrippledSails()
		{
			if (canTrack)
				enemyHealth.OnSailsIntegrityChangedEvent += OnCrippledSails;
		}

		void OnCrippledSails()
		{
			if (!beganTracking) return;
			// The step advances only when sail integrity reaches exactly 0; smaller hits keep the
			// handler subscribed.
			if (enemyHealth.CurrentSailIntegrity == 0)
			{
				enemyHealth.OnSailsIntegrityChangedEvent -= OnCrippledSails;
				beganTracking = false;
				TutorialManager.NextChapter();
			}
		}

		public void TrackEnemyKilled()
		{
			if (canTrack)
				EventManager.OnEnemyKilled += OnEnemyKilled;
		}

		void OnEnemyKilled(Transform enemy)
		{
			if (!beganTracking) return;
			EventManager.OnEnemyKilled -= OnEnemyKilled;
			beganTracking = false;
			TutorialManager.NextChapter();
		}

		public void TrackWarehouseOpen()
		{
			if (canTrack)
				HubEvents.OnMenuOpened += WarehouseOpened;
		}

		void WarehouseOpened(string ID)
		{
			if (ID == "Warehouse")
			{
				HubEvents.OnMenuOpened -= WarehouseOpened;
				beganTracking = false;
				TutorialManager.NextChapter();
			}
		}

		public void TrackTransfer()
		{
			if (canTrack)
				HubEvents.OnItemAmountChanged += TransferComplete;
		}

		void TransferComplete(InventoryType type, ItemType item)
		{
			// Any item amount change in any inventory counts as the transfer.
			HubEvents.OnItemAmountChanged -= TransferComplete;
			beganTracking = false;
			TutorialManager.NextChapter();
		}

		public void TrackTavernOpen()
		{
			if (canTrack)
				HubEvents.OnMenuOpened += TavernOpen;
		}

		void TavernOpen(string ID)
		{
			if (ID == "Tavern")
			{
				beganTracking = false;
				TutorialManager.NextChapter();
			}
		}

		UIButton shopUpgradeButton;

		public void TrackUpgradeClicked()
		{
			if (canTrack)
			{
				shopUpgradeButton = FindObjectOfType<HubMenuBase>().UpgradeBtn;
				shopUpgradeButton.onClick.AddListener(UpgradeClicked);
			}
		}

		void UpgradeClicked()
		{
			shopUpgradeButton.onClick.RemoveListener(UpgradeClicked);
			beganTracking = false;
			TutorialManager.NextChapter();
		}

		public void TrackHQOpen()
		{
			if (canTrack)
				HubEvents.OnMenuOpened += HQOpened;
		}

		void HQOpened(string ID)
		{
			if (ID == "Headquarters")
			{
				HubEvents.OnMenuOpened -= HQOpened;
				beganTracking = false;
				TutorialManager.NextChapter();
			}
		}

		public void TrackHQClose()
		{
			if (canTrack)
				HubEvents.OnMenuClosed += HQClosed;
		}

		void HQClosed(string ID)
		{
			if (ID == "Headquarters")
			{
				HubEvents.OnMenuClosed -= HQClosed;
				beganTracking = false;
				TutorialManager.NextChapter();
			}
		}

		public void LoadMissionMap(int delay)
		{
			// The int delay is passed as seconds to a DOTween delayed call that loads the mission
			// map scene.
			DOVirtual.DelayedCall(delay, Singleton<LoadInScenes>.Instance.LoadMissionMap);
		}

		public void TutorialBegin()
		{
			AnalyticsManager.CreateEvent(AnalyticsEventType.TutorialBegin);
		}

		public void SetTutorialId(int storyQuestID)
		{
			// Jumps straight to the given story quest index and saves the account.
			// CompleteStoryQuest only increments the index and does not save.
			Singleton<Account>.Instance.CurrentStoryQuestIndex = storyQuestID;
			QuestManager.CheckStoryQuest();
			Singleton<Account>.Instance.Save();
		}

		public void TutorialComplete()
		{
			AnalyticsManager.CreateEvent(AnalyticsEventType.TutorialComplete);
		}

		public void TutorialCompletePart1()
		{
			AnalyticsManager.CreateEvent("tutorial_complete_1", string.Empty);
		}

		public void TutorialCompletePart2()
		{
			AnalyticsManager.CreateEvent("tutorial_complete_2", string.Empty);
		}

		public void TutorialSkipPart1()
		{
			AnalyticsManager.CreateEvent("tutorial_skip_1", string.Empty);
		}

		public void TutorialSkipPart2()
		{
			AnalyticsManager.CreateEvent("tutorial_skip_2", string.Empty);
		}

		public void AddDefaultCurrency()
		{
			// Adds 150 rather than setting the balance, so 100 becomes 250. Balances of 150 or
			// more are untouched.
			if (Singleton<Account>.Instance.HardCurrencyProperty.Property < 150)
			{
				Singleton<Account>.Instance.HardCurrencyProperty.AddCurrency(150);
			}
		}

		public void DisableDailyRewards()
		{
			DailyRewardInitialize di = FindObjectOfType<DailyRewardInitialize>();
			if (di != null)
			{
				// The daily reward initializer is reset and then disabled; if none exists, nothing
				// happens.
				di.Reset();
				di.enabled = false;
			}
		}

		public void DisableRateScreen()
		{
			RateScreen rs = FindObjectOfType<RateScreen>();
			if (rs != null)
			{
				rs.Close();
				rs.enabled = false;
			}
		}

		public void DisableAllTowers()
		{
			// Only active GroundEnemy objects are found, and each one is deactivated.
			GroundEnemy[] allTowers = FindObjectsOfType<GroundEnemy>();
			foreach (GroundEnemy tower in allTowers)
			{
				tower.gameObject.SetActive(false);
			}
		}
	}
}
