/*
 * Player health that halves incoming damage under the DoubleDefence power-up, reports health,
 * sails and crew as fractions through events, and fully restores health on the Repair special.
 * Death runs in two steps: Death only raises PreKillPlayer, and the base death runs when the
 * OnPlayerKilled event calls DoDeath.
 */
using UnityEngine;
using DG.Tweening;
using WelbeVel.UI;
using WelbeVel;

public class PlayerHealth : Health
{
    bool doubleDefence;
    void OnEnable()
    {
        EventManager.OnSpecialUsed += EventManager_OnSpecialUsed;
        EventManager.OnPlayerKilled += DoDeath;
    }

    void OnDisable()
    {
        EventManager.OnSpecialUsed -= EventManager_OnSpecialUsed;
        EventManager.OnPlayerKilled -= DoDeath;
    }
    void EventManager_OnSpecialUsed(SpecialType special, int amount)
    {
        if (special != SpecialType.Repair)
            return;

        // After a death, the death effects are reset before health comes back.
        if (hasDied)
        {
            GetComponentInChildren<PlayDeathFX>().ResetFX();
        }
        RecoverHealth(StartHealth);
    }
    protected override void Start()
    {
        doubleDefence = Singleton<PowerUpsManager>.Instance.HasActivePowerUp(PowerUpType.DoubleDefence);
    }
    public override void ResetHealth()
    {
        base.ResetHealth();

    }
    public override void TakeDamage(float amount, ProjectileType type)
    {
        // With DoubleDefence a hit of 30 becomes 15.
        if (doubleDefence)
            amount /= 2;
        
        base.TakeDamage(amount, type);
    }
    protected override void OnHealthChanged()
    {
        EventManager.PlayerHealthChanged(currentHealth / StartHealth);
    }
    protected override void OnSailsIntegrityChanged()
    {
        EventManager.PlayerSailIntegrityChanged(currentSailIntegrity / StartSailIntegrity);
    }

    protected override void OnCrewChanged()
    {
        EventManager.PlayerCrewChanged(currentCrew/StartCrew, StartCrew);
    }

    protected override void Death()
    {
        EventManager.PreKillPlayer();
    }

    void DoDeath()
    {
        base.Death();
    }
}
