/*
 * Collects a death inventory pile when a trigger entry happens, and only while its map location is
 * targeted and not colliding. It needs both a TriggerObject and a MapLocation on the same object.
 */
using UnityEngine;

namespace MissionMap
{
    /// <summary>
    /// Clears pirate from pool of pirates that are dropping his inventory when he collects it
    /// </summary>
    [RequireComponent(typeof(TriggerObject))]
    public class DeathPile : MonoBehaviour
    {
        [SerializeField]
        public Account.DeathInventoryPile DeathPileInstance;

        TriggerObject trigger;
        MapLocation mapLocation;

        void Awake()
        {
            mapLocation = GetComponent<MapLocation>();
            trigger = GetComponent<TriggerObject>();
            trigger.OnTriggerEnterEvent += CollectDeathPile;
            trigger.SetLayer(LayerMask.NameToLayer("MapLocation"));
        }

        void CollectDeathPile()
        {
            if (!mapLocation.isTargeted || mapLocation.isColliding)
                return;

            DeathPileInstance.Collect();
            // Unsubscribing and deactivating make the collection happen once; entries that fail
            // the check leave the pile in place.
            trigger.OnTriggerEnterEvent -= CollectDeathPile;
            gameObject.SetActive(false);
        }
    }
}
