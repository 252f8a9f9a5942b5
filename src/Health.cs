/*
 * Tracks hull health, crew and sail integrity, starting from the inspector values. TakeDamage
 * routes each hit to one of these pools by projectile type. Only hull health reaching zero calls
 * Death, which plays the destroy sound, sets hasDied and raises OnDeath. Subclasses react to
 * changes through the empty virtual On…Changed hooks. The init flag lets values restored by a
 * ResetHealth call made before Start survive Start.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tactical;
using WelbeVel.Audio;
using System;

public class Health : MonoBehaviour, IDamageable {

    public float StartHealth = 100;

    public int StartCrew = 100;

    public float StartSailIntegrity = 50f;

    public AudioClip DestroySound;

    [HideInInspector]
    public Transform lastAttacker;

    public float CurrentHealth { get { return currentHealth; } }
    /// <summary>
    /// For example, 25 health out of 100 gives 0.25.
    /// </summary>
    public float CurrentHealth01 { get { return currentHealth / StartHealth; } }
    public float CurrentCrew { get { return currentCrew; } }
    public float CurrentSailIntegrity { get { return currentSailIntegrity; } }
    public float CurrentSailIntegrity01 { get { return currentSailIntegrity / StartSailIntegrity; } }

    protected float currentHealth, currentCrew, currentSailIntegrity;
    protected bool hasDied = false;
    protected bool init = false;

    protected virtual void Start() {
        // If a ResetHealth overload already ran, for example to restore stored values, Start keeps
        // those values instead of overwriting them.
        if (init) {
            return;
        }
        ResetHealth();
    }

    public virtual void ResetHealth() {
        currentHealth = StartHealth;
        currentSailIntegrity = StartSailIntegrity;
        currentCrew = StartCrew;
        OnHealthChanged();
        OnCrewChanged();
        OnSailsIntegrityChanged();

        hasDied = false;
        init = true;
    }

    public virtual void ResetHealth(float curHealth) {
        currentHealth = curHealth;
        currentSailIntegrity = StartSailIntegrity;
        currentCrew = StartCrew;
        OnHealthChanged();
        OnCrewChanged();
        OnSailsIntegrityChanged();

        hasDied = false;
        init = true;
    }

    public virtual void ResetHealth(float curHealth, float curCrew) {
        currentHealth = curHealth;
        currentSailIntegrity = StartSailIntegrity;
        currentCrew = curCrew;
        OnHealthChanged();
        OnCrewChanged();
        OnSailsIntegrityChanged();

        hasDied = false;
        init = true;
    }

    public virtual void RecoverHealth(float amount) {
        // This clears hasDied even when the result is still zero, so a dead object takes damage
        // again after any recovery call.
        currentHealth = Mathf.Clamp(currentHealth + amount, 0f, StartHealth);
        hasDied = false;
        OnHealthChanged();
    }

    public virtual void RecoverCrew(float amount) {
        currentCrew = Mathf.Clamp(currentCrew + amount, 0f, StartCrew);
        OnCrewChanged();
    }

    public virtual void SetHealth(float peek) {
        // SetHealth neither calls Death at zero nor changes hasDied.
        currentHealth = Mathf.Clamp(peek, 0f, StartHealth);
        OnHealthChanged();
    }

    /// <summary>
    /// values between 0 and 1
    /// </summary>
    /// <param name="health"></param>
    /// <param name="sails"></param>
    /// <param name="crew"></param>
    public void GetHealthStates(out float health, out float sails, out float crew) {
        health = currentHealth / StartHealth;
        sails = currentSailIntegrity / StartSailIntegrity;
        crew = currentCrew / StartCrew;
    }


    public virtual void TakeDamage(float amount, ProjectileType type) {
        // After death, every hit is ignored and OnHit is not raised.
        if (hasDied) {
            return;
        }
        switch (type) {
            case ProjectileType.None:
            case ProjectileType.Cannonball:
            case ProjectileType.Fireball:
                // The Max clamp makes the result exactly zero, so the equality test below is
                // reliable. For example, 10 health minus 15 gives 0, which calls Death in place of
                // OnHealthChanged.
                currentHealth = Mathf.Max(currentHealth - amount, 0f);
                if (currentHealth == 0) Death();
                else OnHealthChanged();
                break;
            case ProjectileType.Chain:
                // Chain and Scatter damage only lower sails or crew. Reaching zero in either never
                // calls Death.
                currentSailIntegrity = Mathf.Max(currentSailIntegrity - amount, 0f);
                OnSailsIntegrityChanged();
                break;
            case ProjectileType.Scatter:
                currentCrew = Mathf.Max(currentCrew - amount, 0f);
                OnCrewChanged();
                break;
            case ProjectileType.MortarBall:
                currentHealth = Mathf.Max(currentHealth - amount, 0f);
                if (currentHealth == 0) Death();
                else OnHealthChanged();
                break;
            default:
                //this only happens when a projectile type is  added without implementing it
                break;
        }

        // OnHit is raised for every hit taken while alive, including types in the default case
        // that changed nothing.
        HitCallback();

    }

    public event Action OnDeath;

    public event Action OnHit;

    protected void HitCallback() {
        if (OnHit != null) {
            OnHit.Invoke();
        }
    }

    public void SetCallback(Action cb) {
        // Assigning here replaces every existing OnHit subscriber with this single delegate.
        // Passing null clears them all.
        OnHit = cb;
    }

    public virtual bool IsAlive() {
        return !hasDied;
    }

    protected virtual void OnHealthChanged() { }
    protected virtual void OnCrewChanged() { }
    protected virtual void OnSailsIntegrityChanged() { }
    protected virtual void Death() {
        if (DestroySound != null) {
            // Plays at volume 1 with a random pitch between 0.5 and 1.4.
            AudioManager.Instance.PlayOneShot(DestroySound, 1f, SoundType.FX, UnityEngine.Random.Range(0.5f, 1.4f));
        }
        hasDied = true;

        if (OnDeath != null) {
            OnDeath.Invoke();
        }
    }
    public void Damage(float amount) {
        Debug.Log("<color=yellow>Warning:</color> This should not happen here, but through a projectile");
        // Damage coming through IDamageable is treated as Fireball, so it hits the hull and can
        // kill.
        TakeDamage(amount, ProjectileType.Fireball);
    }
}
