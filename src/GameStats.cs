/*
 * Collects battle totals from EventManager events: gold and cash picked up, destruction rewards of
 * killed enemy ships, and damage taken by the registered player.
 */
using UnityEngine;

public class GameStats : MonoBehaviour {

	public static GameStats Instance;

	public float TotalPickedUpCash;
	public float TotalPickedUpGold;
	public int UnitsDestroyed;

	public int DamageCost
	{
		// Health lost, rounded: StartHealth 100 and CurrentHealth 62.4 give 38; zero when there is
		// no player or Health.
		get {
			if (player == null)
				return 0;

			Health health = player.GetComponent<Health>();
			if (health != null)
			{
				return Mathf.RoundToInt(health.StartHealth - health.CurrentHealth);
			}

			return 0;
		}
	}

	
	
	[HideInInspector]
	public Player player;

	private void Awake() 
	{
		Instance = this;
		// Subscribed in Awake and released in OnDestroy, so totals keep counting while the
		// component is disabled.
		EventManager.OnPickup += OnPickup;
		EventManager.OnRegisterPlayer += RegisterPlayer;
		EventManager.OnEnemyKilled += OnEnemyKilledCounter;
		EventManager.OnAllyKilled += OnEnemyKilledCounter;
	}

	private void RegisterPlayer(Transform trans)
	{
		player = trans.GetComponent<Player>();
	}

	private void OnDestroy()
	{
		EventManager.OnPickup -= OnPickup;
		EventManager.OnEnemyKilled -= OnEnemyKilledCounter;
		EventManager.OnAllyKilled -= OnEnemyKilledCounter;
		EventManager.OnRegisterPlayer -= RegisterPlayer;


	}

	/// <summary>
	/// Handles both enemy and ally kills, but only ships whose Data is EnemyShipData add their
	/// DestructionReward, so UnitsDestroyed is a reward sum, not a count.
	/// </summary>
	private void OnEnemyKilledCounter(Transform trans)
	{
		var comp = trans.GetComponent<CharacterShip>();
		if (comp != null && comp.Data is EnemyShipData)
		{
			EnemyShipData data = (EnemyShipData) comp.Data;
			if (data != null)
			{
				UnitsDestroyed += data.DestructionReward;
			}
		}
	}

	private void OnPickup(PickupType pickupType, float value) {
		switch (pickupType) {
			case PickupType.Gold:
				TotalPickedUpGold += value;
				break;
			case PickupType.Cash:
				TotalPickedUpCash += value;
				break;
		}
	}
}
