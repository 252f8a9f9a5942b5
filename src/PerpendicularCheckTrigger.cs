/*
 * Initialize parents this trigger to the scene's Player, five units back along its local z axis,
 * unrotated.
 */
using DG.Tweening;
using UnityEngine;
using WelbeVel.Tutorial;

public class PerpendicularCheckTrigger : TutorialTrigger
{
    public void Initialize()
    {
        Transform player = FindObjectOfType<Player>().transform;
        transform.SetParent(player);
        transform.localPosition = new Vector3(0, 0, -5);
        transform.localEulerAngles = Vector3.zero;
    }
}
