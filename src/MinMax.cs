using System;
using UnityEngine;

/// <summary>
/// A float range set in the inspector; Enable says whether it is used at all.
/// </summary>
[Serializable]
public class MinMax
{
    public bool Enable;
    public float Min;
    public float Max;

    public float Lerp(float t)
    {
        return Mathf.Lerp(Min, Max, t);
    }

    /// <summary>
    /// From Max at t = 0 down to Min at t = 1.
    /// </summary>
    public float LerpInvert(float t)
    {
        return Mathf.Lerp(Max, Min, t);
    }

    public float LerpAngle(float t)
    {
        return Mathf.LerpAngle(Min, Max, t);
    }
}
