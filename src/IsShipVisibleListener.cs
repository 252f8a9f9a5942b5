/*
 * Swaps a pooled full ship and a placeholder depending on camera visibility. SetShipPrefabs stores
 * both prefabs and spawns the first instance. Each instance's IsShipVisible events call
 * SetVisibility, which flips VisibilityState. ToggleVisibility then recycles the current instance
 * and requests the other prefab from EventManager, placing it at this object's origin. After the
 * root Health reports death, no further swaps happen.
 */
using UnityEngine;
using WelbeVel;
using static Database;
using System;

public class IsShipVisibleListener : MonoBehaviour
{
    Transform Currentship;
    IsShipVisible curShip;
    GameObject shipPrefab;
    GameObject placeholderPrefab;
    protected Ship shipData;
    Transform destroyedShip;
    [HideInInspector]
    public bool VisibilityState;
    Action<GameObject> setLayer;

    bool isAlive = true;

    void Start()
    {
        // Death tracking is hooked up only if the root has a Health component.
        if (transform.root.GetComponent<Health>() != null)
            transform.root.GetComponent<Health>().OnDeath += isShipDead;
    }

    void OnDisable()
    {
        if (curShip != null)
        {
            curShip.BecameInVisible -= IsInvisible;
            curShip.BecameVisible -= IsVisible;
        }
    }

    public void Recycle()
    {
        ResetShip();
        EventManager.ShipRecycle(Currentship);
        // Cleared so a later ToggleVisibility does not recycle the same instance twice.
        Currentship = null;
    }

    /// <summary>
    /// Only one handler is subscribed at a time; both are removed so the current state need not match it.
    /// </summary>
    void ResetShip()
    {
        if (curShip == null)
            return;
        curShip.BecameInVisible -= IsInvisible;
        curShip.BecameVisible -= IsVisible;
    }

    void ToggleVisibility()
    {
        // Unity's overloaded == reports a destroyed component as null, so a destroyed listener
        // only unhooks.
        if (this == null)
        {
            curShip.BecameInVisible -= IsInvisible;
            curShip.BecameVisible -= IsVisible;
            return;
        }
        // The old instance goes back to the pool before the replacement is requested.
        if (Currentship != null)
        {
            ResetShip();
            EventManager.ShipRecycle(Currentship);
        }

        GameObject ship = null;
        if (VisibilityState)
        {
            // VisibilityState starts false, so the first spawn from SetShipPrefabs is the
            // placeholder.
            ship = EventManager.RequestEnemy(shipPrefab);
        }
        else
        {
            ship = EventManager.RequestEnemy(placeholderPrefab);
        }

        if (ship != null)
        {
            ship.transform.SetParent(transform);

            ship.transform.localPosition = Vector3.zero;
            ship.transform.localEulerAngles = Vector3.zero;

            Currentship = ship.transform;
            curShip = ship.GetComponentInChildren<IsShipVisible>();
            // An instance without IsShipVisible is kept but gets no handler and no layer change,
            // so it never swaps again.
            if (curShip == null)
                return;
            // The callback receives this listener's GameObject, not the spawned ship.
            if (setLayer != null)
                setLayer(this.gameObject);
            // A visible ship only needs to hear when it becomes invisible, and a placeholder only
            // when it becomes visible.
            if (VisibilityState)
            {
                curShip.BecameInVisible += IsInvisible;
            }
            else
            {
                curShip.BecameVisible += IsVisible;
            }
        }
    }

    public void IsVisible()
    {
        SetVisibility(true);
    }

    public void IsInvisible()
    {
        SetVisibility(false);
    }

    public void SetVisibility(bool state)
    {

        // Repeated callbacks with an unchanged state, or any callback after death, do not respawn
        // anything.
        if (isAlive && VisibilityState != state)
        {
            VisibilityState = state;
            ToggleVisibility();
        }
    }

    public void SetShipPrefabs(GameObject ship, GameObject placeholder, Action<GameObject> action)
    {
        shipPrefab = ship;
        placeholderPrefab = placeholder;
        setLayer = action;

        ToggleVisibility();
    }

    void isShipDead()
    {
        isAlive = false;
    }
}
