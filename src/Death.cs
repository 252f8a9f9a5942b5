/*
 * Stores a completion callback, runs the overridable death step, then invokes the callback once
 * and clears it.
 */
using System;
using UnityEngine;

public class Death : MonoBehaviour
{
    Action callback;

    public void DoDeath(Action cb)
    {
        callback = cb;
        DoDeath();
    }

    protected virtual void DoDeath()
    {
        Complete();
    }

    protected virtual void Complete()
    {
        if(callback != null)
        {
            callback();
        }
        callback = null;
    }
}
