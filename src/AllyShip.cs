/*
 * Enemy-derived ship that registers its transform as an ally, then spawns, and layers its objects
 * recursively on Ally.
 */
using UnityEngine;
using WelbeVel.Utility;

public class AllyShip : Enemy
{
    protected override void Start()
    {
        EventManager.RegisterAlly(transform);
        SpawnShip(ShipType.ToString());
    }


    protected override void SetShipLayer(GameObject go)
    {
        go.SetLayerRecursively(LayerMask.NameToLayer("Ally"));
    }
}
