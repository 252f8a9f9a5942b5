/*
 * Health for a breakable prop. On death it hides the intact model, shows the destroyed one, plays
 * every particle system collected under it and reports the kill through EventManager; resetting
 * health swaps the models back.
 */
using UnityEngine;

public class DestructiblePropHealth : Health
{
    public GameObject PropAlive;
    public GameObject PropDestroyed;
    private ParticleSystem[] destroyFX;
    protected override void Death()
    {
        base.Death();
        if (PropAlive != null)
            PropAlive.SetActive(false);
        if (PropDestroyed != null)
            PropDestroyed.SetActive(true);
        for (int i = 0; i < destroyFX.Length; i++)
        {
            destroyFX[i].Play();
        }
        EventManager.EnemyKilled(transform);
    }

    protected override void Start()
    {
        base.Start();
    }

    public override void ResetHealth()
    {
        base.ResetHealth();
        if (PropAlive != null)
            PropAlive.SetActive(true);
        if (PropDestroyed != null)
            PropDestroyed.SetActive(false);
        // The particle list is gathered only here, so Death depends on ResetHealth having run
        // before it to fill destroyFX.
        destroyFX = GetComponentsInChildren<ParticleSystem>();
    }
}
