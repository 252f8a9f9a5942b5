using UnityEngine;

/// <summary>
/// Sits on a ship's behaviour-tree object; its attack task calls ShipAttack and the ship's
/// fireables, subscribed to OnShipAttack, fire a volley.
/// </summary>
public class BehaviorEventListener : MonoBehaviour
{
    public event EventManager.GenericDelegate<Transform> OnShipAttack;

    public void ShipAttack(Transform target)
    {
        if (OnShipAttack != null)
            OnShipAttack(target);
    }
}
