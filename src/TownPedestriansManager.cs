/*
 * Spawns a town's normal and drunk pedestrians at random spawn points and hands them random
 * destinations by type. It also gives pedestrians new house start points and destinations through
 * ResetPedestrian. Pedestrians report their speeds back, and once every pedestrian has reported,
 * the manager ranks navigation avoidance priority by speed. Start sets the total count before
 * spawning, so SpawnPedestrians creates nobody if it is called earlier.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TownPedestriansManager : MonoBehaviour {

	[System.Serializable]
	public class TownBuildings
	{
		public List<Transform> HouseSpawnPoints = new List<Transform>();
		public List<Transform> NormalSpawnPoints = new List<Transform>();
		public List<Transform> DrunkSpawnPoints = new List<Transform>();


		public List<Transform> DrunkDestinations = new List<Transform>();
		public List<Transform> NormalDestinations = new List<Transform>();
	}

	public int amountOfDrunkPedestrians;
	public int amountOfNormalPedestrians;

	public GameObject PedestrianPrefab;
	public GameObject PederstrianParent;

	public TownBuildings Buildings;

	private int MaxAmountOfPedestrians;
	private List<Vector2> PedestrianIndexAndSpeed = new List<Vector2>();

	private List<Pedestrian> SpawnedPedestrians = new List<Pedestrian>();

	
	private void Start ()
	{
		MaxAmountOfPedestrians = amountOfDrunkPedestrians + amountOfNormalPedestrians;

		SpawnPedestrians();
	}

	public void SpawnPedestrians()
	{
		int normalSpawnedAmount = 0;
		int index = 0;
		for (int i = 0; i < MaxAmountOfPedestrians; i++) 
		{
			// The first amountOfNormalPedestrians iterations spawn normal pedestrians and the rest
			// spawn drunk ones. index always equals i.
			if(normalSpawnedAmount < amountOfNormalPedestrians)
			{
				Vector3 spawnPosition = SpawnLocation(true);
				GameObject newPedestrian = Instantiate(PedestrianPrefab, spawnPosition, Quaternion.identity, PederstrianParent.transform);
				Pedestrian newPedestrianScript = newPedestrian.GetComponent<Pedestrian>();
				// Warp places the navigation agent at the spawn point on the navmesh, rather than
				// letting it move there.
				newPedestrianScript.agent.Warp(spawnPosition);
				SpawnedPedestrians.Add(newPedestrianScript);
				newPedestrianScript.Initialize(PedestrianType.Normal, PedestrianDestination(true), this, index, i);
				normalSpawnedAmount++;
			}
			else
			{
				Vector3 spawnPosition = SpawnLocation(false);
				GameObject newPedestrian = Instantiate(PedestrianPrefab, spawnPosition, Quaternion.identity, PederstrianParent.transform);
				Pedestrian newPedestrianScript = newPedestrian.GetComponent<Pedestrian>();
				newPedestrianScript.agent.Warp(spawnPosition);
				SpawnedPedestrians.Add(newPedestrianScript);
				newPedestrianScript.Initialize(PedestrianType.Drunk, PedestrianDestination(false), this, index, i);
			}
			index++;
		}
	}

	public Vector3 SpawnLocation(bool IsNormal)
	{
		Vector3 pos = Vector3.zero;

		if(IsNormal)
		{
			Transform TransformPos = Buildings.NormalSpawnPoints[Random.Range(0, Buildings.NormalSpawnPoints.Count)];
			// Used spawn points are removed, so each one hosts a single pedestrian. There must be
			// at least as many points of each kind as pedestrians of that kind.
			Buildings.NormalSpawnPoints.Remove(TransformPos);
			pos = TransformPos.position;
		}
		else
		{
			Transform TransformPos = Buildings.DrunkSpawnPoints[Random.Range(0, Buildings.DrunkSpawnPoints.Count)];
			Buildings.DrunkSpawnPoints.Remove(TransformPos);
			pos = TransformPos.position;
		}

		return pos;
	}

	public Vector3 PedestrianDestination(bool IsNormal)
	{
		if(IsNormal)
		{
			// Destinations are not removed, so several pedestrians can share one.
			return Buildings.NormalDestinations[Random.Range(0, Buildings.NormalDestinations.Count)].position;
		}
		else
		{
			return Buildings.DrunkDestinations[Random.Range(0, Buildings.DrunkDestinations.Count)].position;
		}
	}

	public Vector3 ResetPedestrian(bool IsNormal, out Vector3 destination)
	{
		if(IsNormal)
		{
			destination = PedestrianDestination(true);
		}
		else
		{
			destination = PedestrianDestination(false);
		}
		// House spawn points are never removed, so respawns can reuse them.
		int index = Random.Range(0, Buildings.HouseSpawnPoints.Count);
		return Buildings.HouseSpawnPoints[index].position;
	}

	public void PedestrianAvoidance(int indexNum, float speed)
	{
		PedestrianIndexAndSpeed.Add(new Vector2(indexNum, speed));
		// The ranking runs only when the count first equals the total; later reports grow the list
		// past it.
		if(PedestrianIndexAndSpeed.Count == MaxAmountOfPedestrians)
		{
			// Sort the list according to the moving speed
			PedestrianIndexAndSpeed.Sort((vec1, vec2) => vec1.y.CompareTo(vec2.y));
			// Sorting ascending by speed and then reversing puts the fastest pedestrian first.
			PedestrianIndexAndSpeed.Reverse();

			for (int i = 0; i < SpawnedPedestrians.Count; i++) 
			{
				var pedestrianIndex = Mathf.RoundToInt(PedestrianIndexAndSpeed[i].x);
				// Lower avoidance priority means more important. With speeds 1.2, 2.0 and 0.8 for
				// pedestrians 0, 1 and 2, the priorities become 1, 0 and 2.
				SpawnedPedestrians[pedestrianIndex].agent.avoidancePriority = i;
			}
		}
	}
}
