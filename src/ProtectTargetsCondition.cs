/*
 * Tracks a protect-targets objective: it fails once fewer than requiredAliveTargets of the grouped
 * targets remain alive, and succeeds once enough convoy targets reach their destination. The
 * constructor flattens all groups' items into one array and derives the alive count from the
 * groups' already destroyed items. Begin listens to both ally and enemy kill events, and each
 * matching kill lowers the count and reports progress. GetPrefixes and GetSuffix show the first
 * group's label and a coloured alive-of-required fraction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ProtectTargetsCondition : ObjectiveCondition
{
    protected Transform[] targets;
    public readonly uint requiredAliveTargets;

    private uint destinationReachedTargets;

    public readonly MissionDestructibles[] destructibles;
    private readonly int groupAmount;

    public ProtectTargetsCondition(MissionDestructibles[] _destructibles, uint _requiredTargets)
    {
        requiredAliveTargets = _requiredTargets;

        List<Transform> protectedTargetTransforms = new List<Transform>();
        uint destroyed = 0;

        for (int i = 0; i < _destructibles.Length; i++)
        {
            destroyed += _destructibles[i].DestroyedItems;

            // Every group must have a non-null DestructibleItems array here.
            for (int j = 0; j < _destructibles[i].DestructibleItems.Length; j++)
            {
                protectedTargetTransforms.Add(_destructibles[i].DestructibleItems[j]);
            }

            if (_destructibles[i] is ConvoyObjective)
            {
                ConvoyObjective convoyObjective = _destructibles[i] as ConvoyObjective;
                convoyObjective.TargetsReachedDestinationChanged += TargetsReachedDestination;
            }
        }

        targets = protectedTargetTransforms.ToArray();
        // Alive count is total items minus those already destroyed; e.g. 6 items with 2 destroyed
        // start at 4.
        aliveTargets = (uint)targets.Length - destroyed;
        destructibles = _destructibles;

        groupAmount = _destructibles.Length;
    }

    public uint aliveTargets
    {
        get; protected set;
    }

    public uint DestinationReachedTargets { get { return destinationReachedTargets; } }

    public override void Begin()
    {
        EventManager.OnAllyKilled += OnTargetKilled;
        // Both kill events are handled, so the protected targets can be allies or enemies.
        EventManager.OnEnemyKilled += OnTargetKilled;

        for (int i = 0; i < destructibles.Length; i++)
        {
            ConvoyObjective convoyObjective = destructibles[i] as ConvoyObjective;
            if (convoyObjective != null)
            {
                // Removing before adding keeps a single subscription, even though the constructor
                // or an earlier Begin already added one.
                convoyObjective.TargetsReachedDestinationChanged -= TargetsReachedDestination;
                convoyObjective.TargetsReachedDestinationChanged += TargetsReachedDestination;
            }
        }

        base.Begin();

        // Targets lost before Begin can fail the condition at once; e.g. 3 required with only 2
        // alive.
        if (aliveTargets < requiredAliveTargets)
        {
            TargetsDestroyed();
        }
    }

    public override void Stop()
    {
        EventManager.OnAllyKilled -= OnTargetKilled;
        EventManager.OnEnemyKilled -= OnTargetKilled;
        for (int i = 0; i < destructibles.Length; i++)
        {
            ConvoyObjective convoyObjective = destructibles[i] as ConvoyObjective;
            if (convoyObjective != null)
            {
                convoyObjective.TargetsReachedDestinationChanged -= TargetsReachedDestination;
            }
        }
        base.Stop();
    }

    private void TargetsReachedDestination(Transform target)
    {
        // Reports about transforms outside targets are ignored; arrivals are counted whether or
        // not the condition is active.
        Transform targetTransform = Array.Find(targets, x => x == target);

        if (targetTransform == null)
        {
            return;
        }

        ++destinationReachedTargets;

        // Equality fires success only once, when the count first hits the requirement, and Max
        // makes a requirement of 0 still need one arrival; e.g. with 2 required, the second
        // arrival succeeds and the third does nothing.
        if (destinationReachedTargets == Math.Max(requiredAliveTargets, 1u))
        {
            if (GlobalConditionSuccess != null)
            {
                GlobalConditionSuccess();
            }

            if (ConditionSuccess != null)
            {
                ConditionSuccess();
            }
        }
    }

    private void OnTargetKilled(Transform targetTransform)
    {
        if (_active)
        {
            for (int i = 0; i < targets.Length; i++)
            {
                // Null entries are skipped, and these include destroyed Unity objects, which
                // compare equal to null.
                if (targets[i] != null && targets[i].transform == targetTransform)
                {
                    --aliveTargets;
                    ConditionChanged();

                    // Fails on the kill that drops the alive count below the requirement; e.g.
                    // with 5 targets and 3 required, the third death leaves 2 and fails.
                    if (aliveTargets < requiredAliveTargets)
                    {
                        TargetsDestroyed();
                    }
                }
            }
        }
    }

    private void TargetsDestroyed()
    {
        // Only the ally kill subscription is removed here; the enemy one stays until Stop.
        EventManager.OnAllyKilled -= OnTargetKilled;

        if (GlobalConditionFail != null)
        {
            GlobalConditionFail();
        }

        if (ConditionFail != null)
        {
            ConditionFail();
        }
    }

    public override int GetConditionAmount()
    {
        // Returns the group count fixed at construction.
        return groupAmount;
    }

    public override List<string> GetPrefixes()
    {
        List<string> messages = new List<string>();

        string message = string.Empty;
        // Label priority is the first group's localised LocalisedID, then its Description, then
        // the default text, so at least one group is needed.
        if (!string.IsNullOrEmpty(destructibles[0].LocalisedID))
        {
            message = I2.Loc.ScriptLocalization.Get(destructibles[0].LocalisedID) + " ";
        }

        if (!string.IsNullOrEmpty(destructibles[0].Description) && string.IsNullOrEmpty(message))
        {
            message = destructibles[0].Description + " ";
        }

        if (string.IsNullOrEmpty(message))
        {
            message = I2.Loc.ScriptLocalization.Get("Objectives/Protect Targets Objective");
        }

        messages.Add(message);

        return messages;
    }

    public override List<string> GetSuffix()
    {
        List<string> messages = new List<string>();

        // Green while the alive count meets the requirement; the shown number is capped, so 5
        // alive of 3 required shows 3/3.
        string colour = aliveTargets >= requiredAliveTargets ? "<color=green>" : "<color=orange>";
        messages.Add(colour + Mathf.Min(aliveTargets, requiredAliveTargets) + "/" + requiredAliveTargets + "</color>");

        return messages;
    }
}
