/*
 * Keeps one status widget per networked ship, keyed by the ship's transform. Spawn events map the
 * master ship to the fixed LocalStatus and give every other ship a new instance of StatusPrefab
 * under this object. Destroy events remove and destroy those instances, and visibility events are
 * forwarded to the matching widget. Subscriptions last only between OnEnable and OnDisable.
 */
using System.Collections.Generic;
using UnityEngine;

public class HUD : MonoBehaviour
{
    public GameObject StatusPrefab;
    public NetworkPlayerStatus LocalStatus;

    /// <summary>
    /// Filled on spawn and emptied on destroy; both visibility handlers ignore transforms that are
    /// not in it.
    /// </summary>
    Dictionary<Transform, NetworkPlayerStatus> statuses = new Dictionary<Transform, NetworkPlayerStatus>();

    void OnEnable()
    {
        EventManager.OnNetworkPlayerSpawned += NetworkEvents_OnPlayerSpawned;
        EventManager.OnNetworkPlayerDestroyed += NetworkEvents_OnPlayerDestroyed;
        EventManager.OnShipBecameVisible += EventManager_OnShipBecameVisible;
        EventManager.OnShipBecameInvisible += EventManager_OnShipBecameInvisible;
    }

    void OnDisable()
    {
        EventManager.OnNetworkPlayerSpawned -= NetworkEvents_OnPlayerSpawned;
        EventManager.OnNetworkPlayerDestroyed -= NetworkEvents_OnPlayerDestroyed;
        EventManager.OnShipBecameVisible -= EventManager_OnShipBecameVisible;
        EventManager.OnShipBecameInvisible -= EventManager_OnShipBecameInvisible;
    }

    void NetworkEvents_OnPlayerSpawned(Transform player)
    {
        NetworkPlayerStatus status;
        var networkController = player.GetComponent<INetworkShipController>();
        string ID = networkController.GetNetworkID;

        if (networkController.IsMaster)
        {
            status = LocalStatus;
        }
        else
        {
            status = Instantiate(StatusPrefab).GetComponent<NetworkPlayerStatus>();
            // Parented while keeping world position, then moved to the world origin with unit
            // local scale.
            status.transform.SetParent(transform, true);
            status.transform.position = Vector3.zero;
            status.transform.localScale = Vector3.one;
        }

        // Dictionary.Add throws if the transform is already registered, so a ship must be
        // destroyed before the same transform can spawn again.
        statuses.Add(player, status);

        status.Initialize(player, networkController.IsMaster, ID);
    }

    void NetworkEvents_OnPlayerDestroyed(Transform player)
    {
        NetworkPlayerStatus status;
        INetworkShipController shipController = player.GetComponent<INetworkShipController>();

        // LocalStatus is an assigned object, not one this class created, so it is not destroyed
        // here.
        if (!shipController.IsMaster)
        {
            if (statuses.TryGetValue(player, out status))
            {
                Destroy(status.gameObject);
                statuses.Remove(player);
            }
        }
    }

    void EventManager_OnShipBecameVisible(Transform player)
    {
        NetworkPlayerStatus status;
        if (statuses.TryGetValue(player, out status))
        {
            status.OnTargetVisibilityChanged(true);
        }
    }

    void EventManager_OnShipBecameInvisible(Transform player)
    {
        NetworkPlayerStatus status;
        if (statuses.TryGetValue(player, out status))
        {
            status.OnTargetVisibilityChanged(false);
        }
    }
}
