/*
 * A ScriptableObject asset, created from the editor's Create menu, that stores a serialized list
 * of AnimationCurves, each paired with a string ID.
 */
using UnityEngine;
using System.Collections.Generic;
using WelbeVel.Utility;

[System.Serializable]
[CreateAssetMenu(fileName = "AnimationCurveDatabase", menuName = "WelbeVel/AnimationCurveDatabase", order = 3)]
public class AnimationCurveDatabase : ScriptableObject
{
    [System.Serializable]
    public class Curve
    {
        public string ID;
        public AnimationCurve Acurve;
    }

    public List<Curve> Curves = new List<Curve>();
}
