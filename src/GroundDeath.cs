/*
 * On death, spawns a destroyed-building object through EventManager at this object's position and
 * rotation, then completes the death.
 */
#region

using UnityEngine;

#endregion

public class GroundDeath : Death
{
    public string DestroyedBuildingPrefab;

    protected override void DoDeath()
    {
        // An empty name falls back to "Building_Destroyed". The prefab is looked up in the
        // database's ship table.
        string prefabName = string.IsNullOrEmpty(DestroyedBuildingPrefab) ? "Building_Destroyed" : DestroyedBuildingPrefab;

        var destroyedBuilding = EventManager.RequestEnemy(WelbeVel.Singleton<Database>.Instance.GetShip(prefabName).Prefab);
        destroyedBuilding.transform.position = transform.position;
        destroyedBuilding.transform.rotation = transform.rotation;

        Complete();
    }
}
