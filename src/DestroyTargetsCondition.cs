/*
 * Tracks a destroy-targets objective. The constructor flattens every group's items into one target
 * array and seeds the kill counts from each group's already destroyed items. Begin subscribes to
 * enemy kills and may succeed at once; each matching kill then raises a progress update and checks
 * for completion. useSeperateRequiredTargets chooses between one total against requiredTargets or
 * a count per group against groupRequiredTargets. Convoy groups report targets reaching their
 * destination, which fails the condition once that count reaches requiredTargets, and GetPrefixes
 * and GetSuffix build the label and a coloured progress fraction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DestroyTargetsCondition : ObjectiveCondition
{
    /// <summary>
    /// Every item of every group, in group order; used for matching kills in total mode and for
    /// matching destination reports.
    /// </summary>
    protected Transform[] targets;
    public readonly uint requiredTargets;
    public readonly uint[] groupRequiredTargets;
    public readonly MissionDestructibles[] destructibles;
    /// <summary>
    /// When true, completion needs each group to reach its own entry in groupRequiredTargets, which
    /// is indexed by group and so needs an entry per group; otherwise the summed count is compared
    /// with requiredTargets.
    /// </summary>
    public readonly bool useSeperateRequiredTargets;

    /// <summary>
    /// Count of this condition's convoy targets that reached their destination; it only rises and
    /// is compared with requiredTargets to decide failure.
    /// </summary>
    private uint destinationReachedTargets;

    public DestroyTargetsCondition(MissionDestructibles[] _destructibles, uint _requiredTargets, bool _useSeperateRequiredTargets, uint[] _groupRequiredTargets)
    {
        requiredTargets = _requiredTargets;
        groupRequiredTargets = _groupRequiredTargets;
        useSeperateRequiredTargets = _useSeperateRequiredTargets;
        destructibles = _destructibles;

        List<Transform> destructibleTransforms = new List<Transform>();
        // Both counters start from items already destroyed when the condition is built, so earlier
        // kills carry over into progress.
        destroyedTargets = 0;
        groupDestroyedTargets = new uint[_destructibles.Length];

        for (int i = 0; i < _destructibles.Length; i++)
        {
            destroyedTargets += _destructibles[i].DestroyedItems;
            groupDestroyedTargets[i] = _destructibles[i].DestroyedItems;

            // A group without an item array adds nothing to targets but still contributes its
            // destroyed count.
            if (_destructibles[i].DestructibleItems != null)
            {
                for (int j = 0; j < _destructibles[i].DestructibleItems.Length; j++)
                {
                    destructibleTransforms.Add(_destructibles[i].DestructibleItems[j]);
                }
            }

            // The arrival subscription is made at construction, before Begin, so reports that come
            // before Begin are dropped by the _active check in the handler.
            if (_destructibles[i] is ConvoyObjective)
            {
                ConvoyObjective convoyObjective = _destructibles[i] as ConvoyObjective;
                convoyObjective.TargetsReachedDestinationChanged += TargetsReachedDestination;
            }
        }

        targets = destructibleTransforms.ToArray();
    }

    public uint destroyedTargets
    {
        get; protected set;
    }


    public uint[] groupDestroyedTargets
    {
        get; protected set;
    }

    public uint DestinationReachedTargets { get { return destinationReachedTargets; } }

    public override void Begin()
    {
        // Subscribing before the completion check lets TargetsDestroyed unsubscribe again if the
        // seeded counts already meet the requirement.
        EventManager.OnEnemyKilled += OnTargetKilled;
        base.Begin();

        if (useSeperateRequiredTargets)
        {
            bool complete = true;
            for (int i = 0; i < destructibles.Length; i++)
            {
                // The ternary can only clear complete, so any one group short keeps it false; e.g.
                // required {2,3} with destroyed {2,1} stays incomplete.
                complete = groupDestroyedTargets[i] < groupRequiredTargets[i] ? false : complete;
            }

            if (complete)
            {
                TargetsDestroyed();
            }
        }
        else
        {
            if (destroyedTargets >= requiredTargets)
            {
                TargetsDestroyed();
            }
        }

        // Active is read after the completion check: if a success handler has already stopped this
        // condition, these ships are set paused; otherwise they are unpaused now that Begin made
        // the condition active.
        for (int i = 0; i < destructibles.Length; i++)
        {
            if (destructibles[i].DestructibleItems != null)
            {
                for (int j = 0; j < destructibles[i].DestructibleItems.Length; j++)
                {
                    CharacterShip shipFromDestructible = destructibles[i].DestructibleItems[j].GetComponent<CharacterShip>();
                    if (shipFromDestructible != null)
                    {
                        shipFromDestructible.Pause = !Active;
                    }
                }
            }
        }
    }

    public override void Stop()
    {
        EventManager.OnEnemyKilled -= OnTargetKilled;
        base.Stop();
    }

    private void TargetsReachedDestination(Transform target)
    {
        // Arrivals before Begin or after Stop are ignored.
        if (!_active)
        {
            return;
        }

        // Only reports about this condition's own targets count; any other transform is dropped.
        Transform targetTransform = Array.Find(targets, x => x == target);

        if (targetTransform == null)
        {
            return;
        }

        ++destinationReachedTargets;

        // Uses the same requiredTargets as the kill total; e.g. with 3 required, the third arrival
        // raises both fail events, and every later arrival raises them again.
        if (destinationReachedTargets >= requiredTargets)
        {
            if (GlobalConditionFail != null)
            {
                GlobalConditionFail();
            }

            if (ConditionFail != null)
            {
                ConditionFail();
            }
        }
    }

    private void OnTargetKilled(Transform targetTransform)
    {
        if (_active)
        {
            // A transform listed in several groups is counted in each of them, and
            // ConditionChanged fires once per match.
            if (useSeperateRequiredTargets)
            {
                for (int i = 0; i < destructibles.Length; i++)
                {
                    if (destructibles[i].DestructibleItems == null)
                    {
                        continue;
                    }

                    for (int j = 0; j < destructibles[i].DestructibleItems.Length; j++)
                    {
                        if (targetTransform == destructibles[i].DestructibleItems[j])
                        {
                            ++groupDestroyedTargets[i];
                            ConditionChanged();
                        }
                    }
                }

                // Completion is checked after every kill event, including kills that matched no
                // group.
                bool complete = true;
                for (int i = 0; i < destructibles.Length; i++)
                {
                    complete = groupDestroyedTargets[i] < groupRequiredTargets[i] ? false : complete;
                }

                if (complete)
                {
                    TargetsDestroyed();
                }
            }
            else
            {
                // A transform that appears twice in targets is counted twice.
                for (int i = 0; i < targets.Length; i++)
                {
                    if (targetTransform == targets[i])
                    {
                        ++destroyedTargets;
                        ConditionChanged();

                        // Just do specific checking here, less operations
                        if (destroyedTargets >= requiredTargets)
                        {
                            TargetsDestroyed();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unsubscribing first stops later kills from raising success again; the global event is raised
    /// before the local one.
    /// </summary>
    private void TargetsDestroyed()
    {
        EventManager.OnEnemyKilled -= OnTargetKilled;
        if (GlobalConditionSuccess != null)
        {
            GlobalConditionSuccess();
        }

        if (ConditionSuccess != null)
        {
            ConditionSuccess();
        }
    }

    public override int GetConditionAmount()
    {
        // One progress row per group in separate mode, otherwise a single row.
        return useSeperateRequiredTargets ? destructibles.Length : 1;
    }

    public override List<string> GetPrefixes()
    {
        List<string> messages = new List<string>();

        // For each row, the label is the localised LocalisedID, else the raw Description, else the
        // default localised text; the first two get a trailing space and the default does not.
        if (useSeperateRequiredTargets)
        {
            for (int i = 0; i < destructibles.Length; i++)
            {
                string message = string.Empty;
                if (!string.IsNullOrEmpty(destructibles[i].LocalisedID))
                {
                    message = I2.Loc.ScriptLocalization.Get(destructibles[i].LocalisedID) + " ";
                }

                if (!string.IsNullOrEmpty(destructibles[i].Description) && string.IsNullOrEmpty(message))
                {
                    message = destructibles[i].Description + " ";
                }

                if (string.IsNullOrEmpty(message))
                {
                    message = I2.Loc.ScriptLocalization.Get("Objectives/Destroy Targets Objective");
                }

                messages.Add(message);
            }
        }
        else
        {
            string message = string.Empty;
            // In total mode only the first group's text is used, and an empty group array falls
            // back to the default text.
            if (destructibles.Length > 0)
            {
                if (!string.IsNullOrEmpty(destructibles[0].LocalisedID))
                {
                    message = I2.Loc.ScriptLocalization.Get(destructibles[0].LocalisedID) + " ";
                }

                if (!string.IsNullOrEmpty(destructibles[0].Description) && string.IsNullOrEmpty(message))
                {
                    message = destructibles[0].Description + " ";
                }
            }

            if (string.IsNullOrEmpty(message))
            {
                message = I2.Loc.ScriptLocalization.Get("Objectives/Destroy Targets Objective");
            }

            messages.Add(message);
        }

        return messages;
    }

    public override List<string> GetSuffix()
    {
        List<string> messages = new List<string>();

        if (useSeperateRequiredTargets)
        {
            for (int i = 0; i < groupRequiredTargets.Length; i++)
            {
                // The shown count is capped at the requirement: 6 destroyed of 5 required shows a
                // green 5/5, and 2 of 5 shows an orange 2/5.
                string colour = groupDestroyedTargets[i] >= groupRequiredTargets[i] ? "<color=green>" : "<color=orange>";
                messages.Add(colour + Mathf.Min(groupDestroyedTargets[i], groupRequiredTargets[i]) + "/" + groupRequiredTargets[i] + "</color>");
            }
        }
        else
        {
            string colour = destroyedTargets >= requiredTargets ? "<color=green>" : "<color=orange>";
            messages.Add(colour + Mathf.Min(destroyedTargets, requiredTargets) + "/" + requiredTargets + "</color>");
        }

        return messages;
    }
}
