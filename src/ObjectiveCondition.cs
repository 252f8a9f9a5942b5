/*
 * Base class for mission objective conditions. Begin marks a condition active, and Stop marks it
 * complete and inactive whatever the outcome. Subclasses report results through the four Action
 * fields: local ones for the owning objective and global ones for conditions that mirror them.
 * Progress goes through ConditionChanged, which passes the index set by
 * SetConditionUpdatedCallback to the stored callback.
 */
using System;
using System.Collections.Generic;

public abstract class ObjectiveCondition
{
    protected bool _active;
    protected bool _complete;

    /// <summary>
    /// These are plain delegate fields, so assigning with = replaces every handler added before.
    /// </summary>
    public Action ConditionFail;
    public Action ConditionSuccess;
    public Action GlobalConditionSuccess;
    public Action GlobalConditionFail;

    public Action<int> OnConditionUpdated;

    private int conditionIndex;

    protected ObjectiveCondition()
    {
    }

    public bool Active { get { return _active; } }
    public bool Complete { get { return _complete; } }

    /// <summary>
    /// Clears any progress callback set earlier.
    /// </summary>
    public virtual void Awake()
    {
        OnConditionUpdated = null;
    }

    public virtual void Begin()
    {
        _active = true;
    }

    public virtual void Stop()
    {
        _complete = true;
        _active = false;
    }

    public virtual void UpdateCondition()
    {
        if (!_active)
            return;
        // nothing here, mostly do it with events
    }

    /// <summary>
    /// Do not use this unless you require a state change. Use events instead for better performance
    /// </summary>
    public virtual void SetConditionUpdatedCallback(Action<int> cb, int index)
    {
        conditionIndex = index;
        OnConditionUpdated = cb;
    }

    /// <summary>
    /// With no callback set this does nothing; otherwise the callback gets the index given to
    /// SetConditionUpdatedCallback, or 0 if that was never called.
    /// </summary>
    protected virtual void ConditionChanged()
    {
        if (OnConditionUpdated != null)
        {
            OnConditionUpdated(conditionIndex);
        }
    }

    public virtual int GetConditionAmount()
    {
        return 1;
    }

    public virtual List<string> GetPrefixes()
    {
        return new List<string>();
    }

    public virtual List<string> GetSuffix()
    {
        return new List<string>();
    }
}
