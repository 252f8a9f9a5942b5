/*
 * On the abort button, calls MissionEvents.AbortMission and then EventManager.LoadMenu, in that
 * order.
 */
using UnityEngine;

public class AbortMission : MonoBehaviour {

    public void OnAbortButton()
    {
        MissionEvents.AbortMission();
        EventManager.LoadMenu();
    }

}
