/*
 * Coordinates a battle scene through EventManager: handlers attached in OnEnable and removed in
 * OnDisable track the player, allies and enemies, publish ally and enemy lists to Behavior
 * Designer global variables, and choose the current target. Ships reported visible go to
 * visibleTargets, and the CheckTargetsInRange coroutine moves those within 400 units into
 * inRangeTargets. Only in-range ships are candidates when a best target is picked near the screen
 * centre. A count of registered non-ground enemies drops on each kill, and at zero the loot screen
 * or mission completion is scheduled.
 */
using System.Collections;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using WelbeVel;
using SharedGameObjectList = BehaviorDesigner.Runtime.SharedGameObjectList;
using WelbeVel.Analytics;
using WelbeVel.Quests;
using WelbeVel.Audio;
using Random = UnityEngine.Random;
using DG.Tweening;

public class GameManager : MonoBehaviour 
{
	/// <summary>
	/// Set in OnEnable, so it refers to the most recently enabled instance.
	/// </summary>
	public static GameManager Instance;

	private List<GameObject> allyTargetsList = new List<GameObject>();
	public GameObject EnemyDestroyedEffect;
	public GameObject LootPilePrefab;
	private GameObject loot;

	/// <summary>
	/// Next navigation priority handed to an ally; the player also passes through the ally handler,
	/// so it takes one of these values too.
	/// </summary>
	private int allyCounter = 1;
	/// <summary>
	/// Next navigation priority for a non-ground enemy; OnEnable resets it to 1, so this initial
	/// value is replaced before any handler runs.
	/// </summary>
	private int priorityCounter = 11;
	private List<GameObject> AllEnemysList = new List<GameObject>();

	/// <summary>
	/// Ships reported visible that CheckTargetsInRange has not yet found within 400 units of the
	/// player.
	/// </summary>
	private List<Transform> visibleTargets = new  List<Transform>();
	/// <summary>
	/// Visible ships within 400 units; these are the only candidates for the best-target search.
	/// </summary>
	private List<Transform> inRangeTargets = new  List<Transform>();
	private Transform player;
	private Transform curTarget;
	private PlayMusic playMusic;
	
	private bool usedRevive = false;
	
	private bool _boardingSuccess;
	/// <summary>
	/// Non-ground enemy registrations minus non-ground kills; reaching zero on a kill ends the
	/// fight.
	/// </summary>
	private int killCount;

	[HideInInspector]
	public Transform Player { get { return player; } }
	[HideInInspector]
	public Transform Target { get { return curTarget; } }

	private void OnEnable() 
	{
		Instance = this;
		
		EventManager.OnRegisterPlayer += EventManager_OnRegisterPlayer;
		// The player is also routed through the ally handler, so it joins AllyList and receives an
		// ally priority.
		EventManager.OnRegisterPlayer += EventManager_OnRegisterAlly;
		EventManager.OnRegisterAlly += EventManager_OnRegisterAlly;
		EventManager.OnRegisterEnemy += EventManager_OnRegisterEnemy;
		EventManager.OnEnemyKilled += EventManager_OnEnemyKilled;
		EventManager.OnPreKillPlayer += EventManager_OnPreKillPlayer;
		EventManager.OnEmergencyRepairShip += EventManager_OnEmergencyRepairShip;
		EventManager.OnTargetChanged += EventManager_OnTargetChanged;
		EventManager.OnRequestBestVisibleTarget += EventManager_OnRequestBestVisibleTarget;
		EventManager.OnShipBecameVisible += EventManager_OnShipBecameVisible;
		EventManager.OnShipBecameInvisible += EventManager_OnShipBecameInvisible;
		EventManager.OnRequestDifficulty += EventManager_OnRequestDifficulty;
		EventManager.OnFreezeGame += EventManager_OnFreezeGame;
		EventManager.OnBoardingComplete += EventManager_OnBoardingComplete;
		EventManager.OnIsBoardingComplete += EventManager_OnIsBoardingComplete;
		MissionEvents.OnMissionComplete += MissionEvents_OnMissionComplete;
		EventManager.OnRequestTarget += EventManager_OnRequestTarget;

		// Enemy priorities restart at 1 on every enable.
		priorityCounter = 1;
		
		AnalyticsManager.CreateScreen("Gameplay");
		AnalyticsFacilitator.IAPLocation = "Gameplay";
	
		Singleton<LoadInScenes>.Instance.ShowAdvertisement = true;

		// timeScale is global and survives scene loads, so any freeze left from before is cleared
		// here.
		Time.timeScale = 1f;

		Input.multiTouchEnabled = true;
	}

	private void OnDisable() 
	{
		// Each subscription made in OnEnable is removed here, so a disabled manager stops
		// receiving events.
		EventManager.OnRegisterPlayer -= EventManager_OnRegisterPlayer;
		EventManager.OnRegisterPlayer -= EventManager_OnRegisterAlly;
		EventManager.OnRegisterAlly -= EventManager_OnRegisterAlly;
		EventManager.OnRegisterEnemy -= EventManager_OnRegisterEnemy;
		EventManager.OnEnemyKilled -= EventManager_OnEnemyKilled;
		EventManager.OnPreKillPlayer -= EventManager_OnPreKillPlayer;
		EventManager.OnEmergencyRepairShip -= EventManager_OnEmergencyRepairShip;
		EventManager.OnTargetChanged -= EventManager_OnTargetChanged;
		EventManager.OnRequestBestVisibleTarget -= EventManager_OnRequestBestVisibleTarget;
		EventManager.OnShipBecameVisible -= EventManager_OnShipBecameVisible;
		EventManager.OnShipBecameInvisible -= EventManager_OnShipBecameInvisible;
		EventManager.OnRequestDifficulty -= EventManager_OnRequestDifficulty;
		EventManager.OnFreezeGame -= EventManager_OnFreezeGame;
		EventManager.OnBoardingComplete -= EventManager_OnBoardingComplete;
		EventManager.OnIsBoardingComplete -= EventManager_OnIsBoardingComplete;
		MissionEvents.OnMissionComplete -= MissionEvents_OnMissionComplete;
		EventManager.OnRequestTarget -= EventManager_OnRequestTarget;
	}

	private void Awake()
	{
		// If no PlayMusic is on this object, MissionEvents_OnMissionComplete searches the scene
		// instead.
		playMusic = this.GetComponent<PlayMusic>();
		
		InitQuests();
	}

	/// <summary>
	/// Tells each non-null quest that a battle map has been entered; Awake runs before OnEnable, so
	/// this happens before any handler is attached.
	/// </summary>
	protected void InitQuests()
	{
		foreach (Quest qInstance in QuestManager.Quests)
		{
			Quest q = qInstance;
			if (q != null)
				q.QuestData.EnterBattleMap();
		}
	}

	private void Start()
	{
		Singleton<Account>.Instance.LockSave();
		
		// The device tilt at scene start is passed to EventManager as the first acceleration
		// reading.
		EventManager.SetXAcceleration(Input.acceleration.x);
	    EventManager.SetYAcceleration(Input.acceleration.y);
        // Runs target selection once; with no in-range ships it only clears a target that is
        // already set.
        EventManager_OnRequestBestVisibleTarget(null);
	}

	/// <summary>
	/// Answers synchronously with the current target, which may be null.
	/// </summary>
	private void EventManager_OnRequestTarget(System.Action<Transform> callback)
	{
		Debug.Log("returning target: " + curTarget);
        callback(curTarget);
	}

	private void EventManager_OnBoardingComplete(bool state)
	{
		_boardingSuccess = state;
	}

	private bool EventManager_OnIsBoardingComplete()
	{
		return _boardingSuccess;
	}

	private float EventManager_OnRequestDifficulty()
	{
		Debug.Log("<color=yellow>Todo:</color> Set difficulty here");
		return 1.0f;
	}

	private void EventManager_OnPreKillPlayer()
	{
		Singleton<AudioManager>.Instance.PlayOneShot(
			AbandonShip, 
			2.0f, 
			SoundType.Voice, 1f);
		
		EventManager.PlayerKilled();
	}

	public AudioClip AbandonShip;
	
	/// <summary>
	/// Requires a registered player; restores health by StartHealth and crew by a tenth of
	/// StartCrew through PlayerHealth.
	/// </summary>
	private void EventManager_OnEmergencyRepairShip()
	{
		PlayerHealth _playerHealth = player.GetComponent<PlayerHealth>();
		_playerHealth.RecoverHealth(_playerHealth.StartHealth);
		_playerHealth.RecoverCrew(_playerHealth.StartCrew / 10);
	}

	public AudioClip ShipSpotted;
	public AudioClip ShipsDestroyedCheer;
	/// <summary>
	/// Set once and never cleared, so the ship-spotted voice plays at most once per manager.
	/// </summary>
	private bool shipSpottedPlayed;
	
	private void EventManager_OnTargetChanged(Transform target)
	{
		curTarget = target;
		
		if (!shipSpottedPlayed)
		{
			Singleton<AudioManager>.Instance.PlayOneShot(
				ShipSpotted, 
				1.5f, 
				SoundType.Voice, 1f);
			
			shipSpottedPlayed = true;
		}
	}

	public bool TreasureHandled = false;

	private void EventManager_OnRequestBestVisibleTarget(
		System.Action<Transform> callback)
	{
		// The local name shadows the field, so candidates come from inRangeTargets, not from
		// visibleTargets.
		List<Transform> visibleTargets = this.inRangeTargets;
		if (visibleTargets.Count == 0)
		{
			if (curTarget != null)
				EventManager.TargetChanged(null);
		}
		else if (visibleTargets.Count == 1)
		{
			// With one candidate the transform itself is compared and sent, not its root.
			if (curTarget != visibleTargets[0])
				EventManager.TargetChanged(visibleTargets[0]);
		}
		else
		{
			Transform bestTarget = null;
			float closestDistanceSqr = 0;

			Vector2 center = new Vector2(.5f, .5f);

			// Candidates within about 122 units of the player (squared distance under 15000) are
			// preferred; if none are that close, every in-range ship competes.
			Transform[] nearTargets = visibleTargets.FindAll(x => (player.position - x.transform.position).sqrMagnitude < 15000f).ToArray();
			if (nearTargets.Length == 0)
				nearTargets = visibleTargets.ToArray();

			for (int i = 0; i < nearTargets.Length; i++)
			{
				var potentialTarget = nearTargets[i];

				// Scores are squared distances from viewport (0.5, 0.5): a ship at (0.6, 0.5)
				// scores 0.01 and beats one at (0.5, 0.9), which scores 0.16.
				Vector2 viewportPoint = Camera.main.WorldToViewportPoint(potentialTarget.position);
				float distanceSqr = (center - viewportPoint).sqrMagnitude;
				// Unity's bool conversion treats a null bestTarget as false, so the first
				// candidate is taken without comparison.
				if (!bestTarget || distanceSqr < closestDistanceSqr)
				{
					bestTarget = potentialTarget;
					closestDistanceSqr = distanceSqr;
				}
			}

			// The winner's root is broadcast, so a candidate that is a child object selects its
			// top-level object.
			if (curTarget != bestTarget.root)
			{
				EventManager.TargetChanged(bestTarget.root);

				if (!shipSpottedPlayed)
				{
					Singleton<AudioManager>.Instance.PlayOneShot(
						ShipSpotted, 
						1.5f, 
						SoundType.Voice, 1f);
					
					shipSpottedPlayed = true;
				}
			}
		}
	}

	private void EventManager_OnShipBecameVisible(Transform enemy)
	{
		if (!visibleTargets.Contains(enemy))
			visibleTargets.Add(enemy);

		// Starting only when the first ship appears with none in range keeps a single coroutine
		// running; the string form lets StopCoroutine name it.
		if (visibleTargets.Count == 1 && inRangeTargets.Count == 0)
			StartCoroutine("CheckTargetsInRange");
	}

	private void EventManager_OnShipBecameInvisible(Transform enemy)
	{
		if (visibleTargets.Contains(enemy))
			visibleTargets.Remove(enemy);
				
		if (inRangeTargets.Contains(enemy))
			inRangeTargets.Remove(enemy);

		// The coroutine is stopped only once both lists are empty.
		if (visibleTargets.Count == 0 && inRangeTargets.Count == 0)
			StopCoroutine("CheckTargetsInRange");
	}

	private IEnumerator CheckTargetsInRange()
	{
		WaitForSeconds waitTime = new WaitForSeconds(.1f);
		
		// Squared range for comparison against sqrMagnitude: 160000 means 400 units.
		float distance = 400*400;
		
		while (visibleTargets.Count > 0 || inRangeTargets.Count > 0)
		{
			// At most one ship enters range per pass, because the list changes and the loop
			// breaks; each out-of-range ship checked adds a further 0.1 s wait.
			for (int i = 0; i < visibleTargets.Count; i++)
			{
				var target = visibleTargets[i];
				// Distances use localPosition, not world position.
				if ((player.localPosition - target.localPosition).sqrMagnitude <= distance)
				{
					inRangeTargets.Add(target);
					visibleTargets.Remove(target);
					break;
				}

				yield return waitTime;
			}

			yield return waitTime;

			// At most one ship leaves range per pass; if it was the current target, a new one is
			// chosen at once.
			for (int i = 0; i < inRangeTargets.Count; i++)
			{
				var target = inRangeTargets[i];
				if ((player.localPosition - target.localPosition).sqrMagnitude > distance)
				{
					visibleTargets.Add(target);
					inRangeTargets.Remove(target);
					if (curTarget == target)
						EventManager_OnRequestBestVisibleTarget(null);
					break;
				}
			}

			yield return waitTime;
		}

		yield return null;
	}

	private void EventManager_OnFreezeGame(bool state)
	{
		// A timeScale of zero stops scaled time; the delayed calls below ignore it, so they still
		// fire while frozen.
		Time.timeScale = state ? 0 : 1f;
	}

	private void EventManager_OnRegisterPlayer(Transform item) 
	{
		player = item;
	}

	private void EventManager_OnRegisterAlly(Transform item) 
	{
		AddAllyTarget(item.gameObject);

		Enemy actor = item.GetComponent<Enemy> ();
		if (actor != null) 
		{
			actor.SetNavAgentPriority (allyCounter);
		}

		// Incremented even when the item was already listed.
		allyCounter++;
	}

	private void AddAllyTarget(GameObject item) 
	{
		if (!allyTargetsList.Contains (item.gameObject)) 
		{
			allyTargetsList.Add (item.gameObject);
		}

	    // The whole list is wrapped as a shared variable and republished on each call, so behavior
	    // trees read AllyList as the full set.
	    SharedGameObjectList targets = (SharedGameObjectList)allyTargetsList;
	    BehaviorDesigner.Runtime.GlobalVariables.Instance.SetVariable("AllyList", targets);
	}

	private void EventManager_OnRegisterEnemy(Transform item) 
	{
		// Duplicates are not added, and EnemyList is republished only when the list grows.
		if (!AllEnemysList.Contains(item.gameObject)) 
		{
			AllEnemysList.Add(item.gameObject);

			SharedGameObjectList targets = (SharedGameObjectList)AllEnemysList;
			BehaviorDesigner.Runtime.GlobalVariables.Instance.SetVariable("EnemyList", targets);
		}

		// Ground enemies are listed but get no priority and do not count in killCount;
		// EventManager_OnEnemyKilled skips them the same way.
		if (item.GetComponent<GroundEnemy>() != null)
			return;

		Enemy actor = item.GetComponent<Enemy>();
		if (actor != null) 
		{
			actor.SetNavAgentPriority(priorityCounter);
		}

		priorityCounter++;
		// Each non-ground registration adds one, even for an enemy already listed.
		killCount++;
	}

	private void EventManager_OnEnemyKilled(Transform item) 
	{

		// The destruction effect is placed at the dead unit for every kill, ground or not.
		GameObject fire = EventManager.RequestSpawnProjectile(EnemyDestroyedEffect);
		
		fire.transform.position = item.transform.position;

		if (item.GetComponent<GroundEnemy>() != null)
			return;
		
		killCount--;
		
		// Example: three ships registered and then three killed bring killCount from 3 to 0, which
		// triggers the cheer if PlayerData.CurrentEnemy is set.
		if (killCount == 0 && PlayerData.CurrentEnemy != null)
		{
			Singleton<AudioManager>.Instance.PlayOneShot(
				ShipsDestroyedCheer, 
				2.0f, 
				SoundType.Voice, 1f);

			if (PlayerData.CurrentEnemy.Cargo.Length > 0)
			{
				// The true argument makes the delay ignore timeScale, so loot appears 1.5 s later
				// even while the game is frozen.
				DOVirtual.DelayedCall(
					1.5f,
					() => 
						{
							EventManager.ShowLoot();
						}, 
					true);
			}
			else
			{
				// No cargo - go to next mission
				if (!PlayerData.CurrentEnemy.IsStoryQuest)
					DOVirtual.DelayedCall(
						1.5f,
						() =>
							{
								MissionEvents.MissionComplete();
							}, 
						true);
			}
		}
	}


	private void MissionEvents_OnMissionComplete()
	{
		// Falls back to a scene search when Awake found no PlayMusic on this object.
		if(playMusic == null)
			playMusic = FindObjectOfType<PlayMusic>();

		if (playMusic != null)
		{
			playMusic.StopMusic();
		}
	}

	public void DestroyLoot()
	{
		Destroy(loot);
	}
	
	private void PileEnter()
	{
		EventManager.PlayerLootEnter();

	}
	
	private void PileExit()
	{
		EventManager.PlayerLootExit();
	}
}
