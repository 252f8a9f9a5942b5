/*
 * Hides its fire particle systems at start and shows and plays them all when the root object's
 * Health raises OnDeath; ResetFX hides and stops them again.
 */
using UnityEngine;

/// <summary>
/// Play the fire effects when the root object's health runs out. 
/// </summary>
public class PlayDeathFX : MonoBehaviour
{
    public ParticleSystem[] fire;

    /// <summary>
    /// Health is looked up on the transform root. Without one, the effects only ever change through
    /// ResetFX.
    /// </summary>
    void Start()
    {
        var h = transform.root.GetComponent<Health>();
        if (h != null)
        {
            h.OnDeath += PlayDeathFX_onDeath;
        }

        for (int i = 0; i < fire.Length; i++)
        {
            fire[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Looks up the root Health again so it can remove the same handler.
    /// </summary>
    private void OnDestroy()
    {
        var h = transform.root.GetComponent<Health>();
        if (h != null)
        {
            h.OnDeath -= PlayDeathFX_onDeath;
        }
    }

    public void ResetFX()
    {
        for (int i = 0; i < fire.Length; i++)
        {
            fire[i].gameObject.SetActive(false);
            fire[i].Stop();
        }
    }

    private void PlayDeathFX_onDeath()
    {
        for (int i = 0; i < fire.Length; i++)
        {
            fire[i].gameObject.SetActive(true);
            fire[i].Play();
        }
    }
}
