/*
 * Runs a networked arena match as a scene singleton. Reload clears every object tagged Enemy,
 * spawns the local ship at a random point on the navigation mesh, marks it master and hands it to
 * the game camera. When a network match starts it broadcasts a GameStart message. When an enemy
 * dies outside a clan battle, it ends the match after two seconds: a loss if the dead ship is the
 * master, a win if exactly one living EnemyHealth remains. With TestMode set, Start runs this
 * setup on its own.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using System.Collections.Generic;
using DaldeRio.Networking;
using BehaviorDesigner.Runtime.Tasks.Movement;
using System.Linq;

public class NetworkArena : MonoBehaviour {
	#region Variables
	public static NetworkArena Instance;

	[SerializeField]
	private GameObject _playerPrefab;
	private NavMeshMovement _movement;
	private GameObject _player;

	public bool TestMode = false;
	#endregion

	/// <summary>
	/// A second instance destroys its whole GameObject and returns, so Instance keeps pointing at
	/// the first arena.
	/// </summary>
	private void Awake() {
		if (Instance != null && Instance != this) {
			Destroy(this.gameObject);
			return;
		}

		if (Instance == null) {
			Instance = this;
		}
	}
	private void Start() {
		EventManager.OnEnemyKilled += OnEnemyDestroyed;
		NetworkEvents.OnMatchStarted += OnNetworkMatchStarted;

		if (TestMode) {
			Initialize();
		}
	}
	/// <summary>
	/// Instance is cleared only when it refers to this object, so destroying a rejected duplicate
	/// leaves the surviving singleton in place.
	/// </summary>
	private void OnDestroy() {
		if (Instance == this) {
			Instance = null;
		}

		EventManager.OnEnemyKilled -= OnEnemyDestroyed;
		NetworkEvents.OnMatchStarted -= OnNetworkMatchStarted;
	}

	#region Public
	public void Initialize() {
		Reload();
	}

	private void OnNetworkMatchStarted(NetworkPlayer player) {
		var writer = new NetworkWriter(32);
		writer.Write((byte)NetworkMessageType.GameStart);
		NetworkGameHandler.SendMessageToAll(true, writer.ToArray());
		Debug.Log("NetworkArena: OnNetworkMatchStarted !");
	}

	/// <summary>
	/// Each pass nudges the direction by a random vector of length up to 10 and picks an integer
	/// distance from 10 to 499, with height forced to 0. The loop needs a baked NavMesh, because it
	/// only exits once SamplePosition succeeds.
	/// </summary>
	private Vector3 GetValidSpawnPosition() {
		var direction = transform.forward;
		bool valid = false;

		Vector3 position = transform.position;
		while (!valid) {
			direction += Random.insideUnitSphere * 10;
			position = transform.position + (direction.normalized * (float)Random.Range(10, 500));
			position = new Vector3(position.x, 0, position.z);
			valid = SamplePosition(position);
		}

		return position;
	}

	private void OnEnemyDestroyed(Transform enemyTransform) {
		if (!PiratesNetworkGameHandler.PiratesInstance.IsClanBattleInProgress) {
			bool isMaster = enemyTransform.GetComponent<INetworkShipController>().IsMaster;
			if (isMaster) {
				StartCoroutine(GameOver(false));
			}
			else {
				var allEnemies = FindObjectsOfType<EnemyHealth>();
				// The match is won only when exactly one EnemyHealth still reports alive; any
				// other count leaves the match running.
				if (allEnemies.Count(it => it.IsAlive()) == 1) {
					StartCoroutine(GameOver(true));
				}
			}
		}
	}

	protected bool SamplePosition(Vector3 position) {
		UnityEngine.AI.NavMeshHit navHit;

		// With an unlimited search distance and area mask -1 (all areas), this succeeds whenever
		// any NavMesh is present.
		bool valid = UnityEngine.AI.NavMesh.SamplePosition(position, out navHit, float.MaxValue, -1);
		return valid;
	}
	public void GoToMatchMakerTwoScene() {
		NetworkGameHandler.Instance.CleanUp();

		var scene = "MatchMaker2";
		// The cleanup above runs first; the MatchMaker2 load starts only if that scene is not
		// already loaded.
		if (!SceneManager.GetSceneByName(scene).isLoaded) {
			SceneManager.LoadSceneAsync(scene);
		}

	}

	public void Reload() {
		var enemies = GameObject.FindGameObjectsWithTag("Enemy");
		foreach (var enemy in enemies) {
			Destroy(enemy.gameObject);
		}

		// The spawned ship is made master, which subscribes it to local input, and is tagged
		// Player.
		_player = NetworkGameObjects.NetworkInstantiate(_playerPrefab, GetValidSpawnPosition(), Quaternion.identity, null);
		_player.GetComponent<INetworkShipController>().SetAsMaster();
		_player.tag = "Player";

		var cam = GameObject.FindGameObjectWithTag("GameCamera").GetComponent<GameCamera>();
		if (cam != null) {
			cam.playerCar = _player.transform;
		}
		else {
			Debug.LogError("NetworkArena: No GameCamera found !");
		}

		if (TestMode) {
			// The coroutine is started by name, so Unity looks up CreateMatch on this component
			// when this runs.
			StartCoroutine("CreateMatch");
		}
	}

	private IEnumerator GameOver(bool isWin) {
		// The two-second wait uses scaled time, and the network cleanup runs only after the result
		// event.
		yield return new WaitForSeconds(2);

		if (isWin) {
			EventManager.MissionComplete();
			Social.Active.ReportScore(0, string.Empty, null);
		}
		else {
			EventManager.MissionFail();
		}

		NetworkGameHandler.Instance.CleanUp();
	}

	#endregion 
}
