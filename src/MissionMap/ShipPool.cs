/*
 * Keeps inactive ship transforms under a ship id so they can be reused instead of recreated. Ships
 * are sent in and requested back through MissionMapEvents. Those handlers are hooked only while
 * this component is enabled, so requests made while it is disabled reach no pool.
 */
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;

namespace MissionMap
{
    public class ShipPool : MonoBehaviour
    {
        List<Ship> pool = new List<Ship>();

        private void OnEnable()
        {
            MissionMapEvents.OnRequestFromShipPool += OnRequestFromShipPool;
            MissionMapEvents.OnSendToShipPool += OnSendToShipPool;
        }

        private void OnDisable()
        {
            MissionMapEvents.OnRequestFromShipPool -= OnRequestFromShipPool;
            MissionMapEvents.OnSendToShipPool -= OnSendToShipPool;
        }

        /// <summary>
        /// The same id may be stored more than once; each request then removes one of those
        /// entries.
        /// </summary>
        private void OnSendToShipPool(Transform shipTransform, string shipId)
        {
            pool.Add(new Ship(shipId, shipTransform));
            shipTransform.gameObject.SetActive(false);
        }

        /// <summary>
        /// Returns the first stored transform with a matching id and removes it from the pool, or
        /// returns null when none matches. The returned object is still inactive, so the caller has
        /// to activate it.
        /// </summary>
        private Transform OnRequestFromShipPool(string shipId)
        {
            int index = pool.FindIndex(x => x.ShipId == shipId);

            if(index == -1)
            {
                return null;
            }

            Transform shipTransform = pool[index].Transform;

            pool.RemoveAt(index);

            return shipTransform;
        }

        private class Ship
        {
            public string ShipId;

            public Transform Transform;

            public Ship(string shipId, Transform transform)
            {
                ShipId = shipId;
                Transform = transform;
            }
        }
    }
}
