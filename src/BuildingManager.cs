/*
 * On Start, broadcasts each building's saved level through HubEvents, with the array index used as
 * the BuildingType value.
 */
using UnityEngine;
using WelbeVel.Hub;

public class BuildingManager : MonoBehaviour
{
    public MenuBaseData[] buildings;

    private void Start()
    {
        SetBuildings();
    }

    public void SetBuildings()
    {
        int length = buildings.Length;

        for (int i = 0; i < length; i++)
        {
            HubEvents.BuildingUpdated((BuildingType)i, buildings[i].GetLevel());
        }
    }
}
