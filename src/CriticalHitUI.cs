/*
 * Hides every entry in GameObjects on Awake, skipping null entries. PlayAnim shows them again and
 * replays the critical-hit animation on the attached Animator.
 */
using UnityEngine;
using WelbeVel.UI;

[RequireComponent(typeof(Animator))]
public class CriticalHitUI : WelbeVel.Tools.DynamicSingleton<CriticalHitUI>
{
    public GameObject[] GameObjects;
    protected Animator _animator;

    protected override void Awake()
    {
        base.Awake();
        SetActive(false);
        _animator = GetComponent<Animator>();
    }

    [ContextMenu("PlayAnim")]
    public void PlayAnim()
    {
        SetActive(true);
        // Layer -1 and normalized time 0 restart the state from its first frame, even if it is
        // already playing.
        _animator.Play("CriticalHitAnim",-1, 0);
    }

    protected void SetActive(bool value)
    {
        foreach (var i in GameObjects)
        {
            if (i != null)
            {
                i.SetActive(value);
            }
        }
    }


}
