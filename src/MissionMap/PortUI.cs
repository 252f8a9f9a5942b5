/*
 * Hands the ship and warehouse inventories to any code that raises the mission-map inventory
 * requests. It also turns the transfer-all button into a warehouse transfer event. Awake wires the
 * button and both request handlers, and OnDestroy removes them again.
 */
using MissionMap;
using UnityEngine;
using UnityEngine.Events;
using WelbeVel.UI;

namespace MissionMap
{
    public class PortUI : MonoBehaviour
    {
        public UIButton ButtonEnterPort;

        public UIButton ButtonTransferAll;

        public Inventory ShipInventory;
        public Inventory WarehouseInventory;

        private void Awake()
        {
            // Clearing first leaves TransferAll as the only listener this component attaches, so
            // one click raises one transfer.
            ButtonTransferAll.onClick.RemoveAllListeners();
            ButtonTransferAll.onClick.AddListener(TransferAll);
            MissionMapEvents.OnRequestShipInventory += OnRequestShipInventory;
            MissionMapEvents.OnRequestWarehouseInventory += OnRequestWarehouseInventory;

        }

        private void OnDestroy()
        {
            ButtonTransferAll.onClick.RemoveAllListeners();
            // These events are static members of MissionMapEvents, so without removal a later
            // request would still call into this destroyed component.
            MissionMapEvents.OnRequestShipInventory -= OnRequestShipInventory;
            MissionMapEvents.OnRequestWarehouseInventory -= OnRequestWarehouseInventory;
        }

        private Inventory OnRequestShipInventory()
        {
            return ShipInventory;
        }

        private Inventory OnRequestWarehouseInventory()
        {
            return WarehouseInventory;
        }

        void TransferAll()
        {
            WarehouseEvents.TransferAllToWarehouse();
        }

    }
}
