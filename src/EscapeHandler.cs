using System;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;

/// <summary>
/// The back key (Android back = Escape): each press runs the action registered with the highest
/// priority (the latest one among equals). Actions stay registered until UnRegister.
/// Priorities in use: 0 offer popup, 5 level up, 6 header, 7 quest log, 8 dialogs and main quest,
/// 9 equipment tutorial, 10 dialogue text, 14 dragging, 15 item inspector, 20 tutorial chapter.
/// </summary>
public class EscapeHandler : Singleton<EscapeHandler>
{
    public enum Priority
    {
        Dialogs = 8
    }

    public static class Type
    {
        public const int Chapter = 20;
    }

    protected readonly List<KeyValuePair<int, Action>> _actions = new List<KeyValuePair<int, Action>>();

    /// <summary>
    /// Registering the same action at the same priority again only moves it to the top.
    /// </summary>
    public void Register(int priority, Action action)
    {
        if (action == null)
        {
            return;
        }
        _actions.RemoveAll(a => a.Key == priority && a.Value == action);
        _actions.Add(new KeyValuePair<int, Action>(priority, action));
    }

    /// <summary>
    /// Removes the latest registration at this priority, or every one when all is set.
    /// </summary>
    public void UnRegister(int priority, bool all = false)
    {
        if (all)
        {
            _actions.RemoveAll(a => a.Key == priority);
            return;
        }
        int index = _actions.FindLastIndex(a => a.Key == priority);
        if (index >= 0)
        {
            _actions.RemoveAt(index);
        }
    }

    protected virtual void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Escape();
        }
    }

    /// <summary>
    /// What a back key press does; false when nothing is registered.
    /// </summary>
    public bool Escape()
    {
        int best = -1;
        for (int i = 0; i < _actions.Count; i++)
        {
            if (best < 0 || _actions[i].Key >= _actions[best].Key)
            {
                best = i;
            }
        }
        if (best < 0)
        {
            return false;
        }
        _actions[best].Value();
        return true;
    }
}
