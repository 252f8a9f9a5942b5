/*
 * Replaces a structure's alive object with its destroyed object on death.
 */
using UnityEngine;

public class StructureDeath : Death
{
    public GameObject AliveState;
    public GameObject DestroyedState;

    protected override void DoDeath()
    {
        AliveState.SetActive(false);
        DestroyedState.SetActive(true);
    }
}
