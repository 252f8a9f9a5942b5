using UnityEngine;
using WelbeVel;
using WelbeVel.UI;
using WelbeVel.Garage;

/// <summary>
/// Holds a slot type and a garage player field; Start and Update do nothing.
/// </summary>
public class ShipYardStatsUI : MonoBehaviour
{
    public UpgradeSlotType SlotType;

    protected GaragePlayer _garagePlayer;

    private void Start()
    {

    }

    private void Update()
    {

    }

}
