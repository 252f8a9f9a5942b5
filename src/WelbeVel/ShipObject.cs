using UnityEngine;

namespace WelbeVel
{
    /// <summary>
    /// Sits on the root of a ship prefab listed in the Database: the ship's data asset for the
    /// player (ShipData, a PlayerShipData on player ships) and, for enemy ships, EnemyData.
    /// </summary>
    public class ShipObject : MonoBehaviour
    {
        public ShipDataObject ShipData;
        public ShipDataObject EnemyData;
    }
}
