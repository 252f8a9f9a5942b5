/*
 * Advances the attached particle system, including its children, by unscaled frame time each frame
 * while it is alive, so it keeps moving when Time.timeScale is zero.
 */
using UnityEngine;

public class ParticleSystemUnscaledTime : MonoBehaviour
{
    private ParticleSystem ParticleSystem;

    private void Awake()
    {
        ParticleSystem = GetComponent<ParticleSystem>();
    }

    private void Update()
    {
        if (ParticleSystem.IsAlive())
        {
            ParticleSystem.Simulate(Time.unscaledDeltaTime, true, false);
        }
    }
}
