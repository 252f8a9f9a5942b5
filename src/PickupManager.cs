/*
 * Spawns a random pickup at a position reported through OnDropPickup, choosing its type by a
 * weighted roll and its prefab from the Database.
 */
using UnityEngine;
using WelbeVel;
using Random = UnityEngine.Random;

public class PickupManager : MonoBehaviour {

	private PickupType pickup;
	private int getPickup;


	private void OnEnable ()
	{
		EventManager.OnDropPickup += EventManager_OnDropPickup;
	}

	private void OnDisable ()
	{
		EventManager.OnDropPickup -= EventManager_OnDropPickup;
	}

	private void EventManager_OnDropPickup(Vector3 position)
	{
		// The integer range excludes 100, so rolls 0 to 23 pass: 24 of 100 values spawn a pickup.
		int randomNumber = Random.Range (0, 100);

		if (randomNumber <= 23) // The pickup spawn chance in %
		{
			SelectPickup ();

			Debug.Log ("pickup is: " + pickup);

			getPickup = (int)pickup;

			var pickupData = Singleton<Database> .Instance.GetPickup ((PickupType)getPickup);
			var tmp = Instantiate (pickupData.Prefab);
			tmp.transform.position = position;
			var pickupSc = tmp.GetComponent<Pickup> ();
		}
	}

	private void SelectPickup()
	{
		// Rolls 1 to 22: Repair, Airstrike, Torpedo and Gold take three values each, and Cash
		// takes the remaining ten.
		var pickupSpawnProb = Random.Range (1, 23);

		if (pickupSpawnProb <= 3)
		{
			pickup = PickupType.Repair;
		}
		else if (pickupSpawnProb <= 6) 
		{
			pickup = PickupType.Airstrike;
		}
		else if (pickupSpawnProb <= 9) 
		{
			pickup = PickupType.Torpedo;
		}
		else if (pickupSpawnProb <= 12) 
		{
			pickup = PickupType.Gold;
		}
		else if (pickupSpawnProb <= 23) 
		{
			pickup = PickupType.Cash;
		}
	}
}
