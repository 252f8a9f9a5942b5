/*
 * Global on/off state for settlement icons: Toggle flips Active, which starts false, and then
 * notifies any OnToggle subscribers.
 */
using System;
using UnityEngine;
using WelbeVel.Hub;

public static class SettlementToggle
{
    public static System.Action OnToggle;

    public static bool Active { get; private set; }

    public static void Toggle()
    {
        Active = !Active;

        if(OnToggle != null)
        {
            OnToggle();
        }
    }

}
