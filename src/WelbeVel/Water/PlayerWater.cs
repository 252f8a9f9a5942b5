/*
 * While enabled, snaps at once to the grid point under a newly registered player plus offset,
 * without waiting for Update.
 */
using UnityEngine;

namespace WelbeVel.Water
{
public class PlayerWater : Water
{

	private void OnEnable()
	{
		EventManager.OnRegisterPlayer += EventManager_OnRegisterPlayer;
	}

	private void OnDisable()
	{
		EventManager.OnRegisterPlayer -= EventManager_OnRegisterPlayer;
	}

	void EventManager_OnRegisterPlayer (Transform item)
	{
		Target = item;
		if (Target != null)
		{
			transform.position = GetPointIndex(Target.position + offset);
		}
	}
}
}
