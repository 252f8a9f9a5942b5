/*
 * Health for enemy ships. It raises optional callbacks when health, sails or crew change and sets
 * crew to 50 on reset. On death it reports the kill, drops a pickup and sinks the ship: movement
 * and all guns are disabled, colliders are switched off, the IsShipVisible component is removed
 * and the Death component plays out, after which colliders are re-enabled and the object
 * destroyed.
 */
using UnityEngine;

public class EnemyHealth : Health
{
    Collider[] shipColliders;
    public System.Action OnHealthChangedEvent;
    public System.Action OnSailsIntegrityChangedEvent;
    public System.Action OnCrewChangedEvent;

    public override void ResetHealth()
    {
        base.ResetHealth();

        // Set after the base reset, so it overrides any crew value the base assigns.
        currentCrew = 50f;
    }

    protected override void Death()
    {
        base.Death();

        EventManager.EnemyKilled(transform);
        EventManager.DropPickup(transform.position);
        SinkShip();

        Destroy(transform.GetComponentInChildren<IsShipVisible>());
    }

    protected override void OnHealthChanged()
    {
        // Base handling runs first, then any subscriber is told.
        base.OnHealthChanged();

        if (OnHealthChangedEvent != null)
        {
            OnHealthChangedEvent();
        }
    }

    protected override void OnSailsIntegrityChanged()
    {
        base.OnSailsIntegrityChanged();

        if (OnSailsIntegrityChangedEvent != null)
        {
            OnSailsIntegrityChangedEvent();
        }
    }

    protected override void OnCrewChanged()
    {
        base.OnCrewChanged();

        if (OnCrewChangedEvent != null)
        {
            OnCrewChangedEvent();
        }
    }

    void SinkShip()
    {
        GetComponent<CharacterShip>().enabled = false;
        Fireable[] fireables = GetComponents<Fireable>();
        for (int i = 0; i < fireables.Length; i++)
        {
            fireables[i].enabled = false;
        }

        DisableColliders();
        // SinkComplete is passed as the callback to run when the death sequence ends.
        GetComponent<Death>().DoDeath(SinkComplete);
    }

    public void DisableColliders()
    {
        // The array is kept so SinkComplete can switch the same colliders back on.
        shipColliders = GetComponentsInChildren<Collider>();
        for (int i = 0; i < shipColliders.Length; i++)
        {
            shipColliders[i].enabled = false;
        }
    }

    void SinkComplete()
    {
        for (int i = 0; i < shipColliders.Length; i++)
        {
            // Colliders destroyed during sinking are skipped.
            if (shipColliders[i] != null)
                shipColliders[i].enabled = true;
        }

        Destroy(gameObject);
    }
}
