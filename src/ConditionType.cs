/*
 * Serializable list of mission condition kinds, from destroying targets to watching narrative.
 */
using System;
using UnityEngine;

[Serializable]
public enum ConditionType
{
    DestroyTargets,
    ReachDestination,
    ProtectTargets,
    TimeLimit,
    SubscribeToGlobal,
    EnableGameObjects,
    WatchNarrative
}
