using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A group of mission targets (ships, forts, props) that objective conditions count. Kills of
/// its items are counted in DestroyedItems while it is enabled, so targets destroyed before a
/// condition is built still count toward it.
/// </summary>
public class MissionDestructibles : MonoBehaviour
{
    public string LocalisedID;
    public string Description;
    public Transform[] DestructibleItems;

    public uint DestroyedItems { get; protected set; }

    protected virtual void OnEnable()
    {
        EventManager.OnEnemyKilled += OnItemKilled;
    }

    protected virtual void OnDisable()
    {
        EventManager.OnEnemyKilled -= OnItemKilled;
    }

    /// <summary>
    /// Takes every object with Health placed under this one.
    /// </summary>
    public void SetDestructibles()
    {
        Health[] items = GetComponentsInChildren<Health>();
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < items.Length; i++)
            list.Add(items[i].transform);
        SetDestructibles(list);
    }

    /// <summary>
    /// Takes the given targets, e.g. the ships a mission has just spawned.
    /// </summary>
    public void SetDestructibles(List<Transform> items)
    {
        DestructibleItems = items.ToArray();
        DestroyedItems = 0;
    }

    private void OnItemKilled(Transform item)
    {
        if (DestructibleItems != null && Array.IndexOf(DestructibleItems, item) >= 0)
            ++DestroyedItems;
    }
}
