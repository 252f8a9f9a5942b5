/*
 * Forwards Unity's renderer visibility callbacks both to local listeners and, with the root
 * transform, to EventManager. Disabling or destroying the object also reports it as invisible.
 */
using WelbeVel;
using UnityEngine;

public class IsShipVisible : MonoBehaviour
{
    public event EventManager.Event BecameVisible;
    public event EventManager.Event BecameInVisible;

    /// <summary>
    /// Unity calls this when a renderer on this object becomes visible to any camera.
    /// </summary>
    public void OnBecameVisible()
    {
        if (BecameVisible != null)
            BecameVisible();
        EventManager.ShipBecameVisible(transform.root);
    }

    public void OnBecameInvisible()
    {
        if (BecameInVisible != null)
            BecameInVisible();
        
        EventManager.ShipBecameInvisible(transform.root);
    }

    private void OnDisable()
    {
        EventManager.ShipBecameInvisible(transform.root);
    }

    private void OnDestroy()
    {
        EventManager.ShipBecameInvisible(transform.root);
    }
}
