/*
 * Each time it is enabled, this picks a camera target according to FindObject and asks
 * MissionMapEvents to move the camera there. When the move reports done, it invokes OnComplete and
 * deactivates its own object, so enabling it again replays the step.
 */
using System;
using UnityEngine;
using MissionMap;
using UnityEngine.Events;

public class TutorialMissionMapCamera : MonoBehaviour {

    public enum FindType
    {
        LocationID,
        PlayerShip,
        EnemyShip,
        Reset
    }

    public FindType FindObject;
    public LocationID LocationID;

    public UnityEvent OnComplete;

    private void OnEnable()
    {
        // This object's own transform is the fallback target, used for Reset and whenever a lookup
        // finds nothing.
        Transform targetTransform = gameObject.transform;

        switch(FindObject)
        {
            case FindType.LocationID:
                if(LocationID != LocationID.None)
                {
                    MapLocation[] locations = FindObjectsOfType<MapLocation>();
                    if (locations != null)
                    {
                        // A LocationID of None skips the search, and the first MapLocation with a
                        // matching ID wins.
                        MapLocation destLocation = Array.Find(locations, a => a.LocationID == LocationID);
                        if(destLocation != null)
                            targetTransform = destLocation.transform;
                    }
                }
                break;

            case FindType.PlayerShip:
                PlayerMapShip destShip = FindObjectOfType<PlayerMapShip>();
                if (destShip != null)
                    targetTransform = destShip.transform;

                break;

            case FindType.EnemyShip:
                // FindObjectOfType returns a single MapShip with no ordering rule.
                MapShip destEnemyShip = FindObjectOfType<MapShip>();
                if (destEnemyShip != null)
                    targetTransform = destEnemyShip.transform;

                break;
        }
        

        MissionMapEvents.CameraMoveToTarget(targetTransform, () => {
            if(OnComplete != null)
                OnComplete.Invoke();

			gameObject.SetActive(false);
        });
    }
}
