using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Smooths a polyline by sampling the Bezier curve that uses every input point as a control point.
/// </summary>
public class Curver : MonoBehaviour
{
    private static List<Vector3> points = new List<Vector3>();
    private static List<Vector3> curvedPoints = new List<Vector3>();

    //Pass in your array and a modifier defining how smooth you want your curve.
    //1 is minimum
    //If you pass in a float, it will round it for you.
    public static void MakeSmoothCurve(ref Vector3[] arrayToCurve, float smoothness)
    {
        int pointsLength = 0;
        int curvedLength = 0;

        // Values under 1 are raised to 1; the factor is rounded, so 2.4 acts as 2.
        if (smoothness < 1.0f) smoothness = 1.0f;

        pointsLength = arrayToCurve.Length;

        // Output size is length times factor: 4 points at smoothness 3 give 12 samples, t running
        // 0 to 1 in 11 steps.
        curvedLength = (pointsLength * Mathf.RoundToInt(smoothness)) - 1;
        curvedPoints.Clear();
        curvedPoints.Capacity = curvedLength;

        float t = 0.0f;
        for (int pointInTimeOnCurve = 0; pointInTimeOnCurve < curvedLength + 1; pointInTimeOnCurve++)
        {
            t = Mathf.InverseLerp(0, curvedLength, pointInTimeOnCurve);

            points.Clear();
            points.AddRange(arrayToCurve);

            // De Casteljau reduction: each pass blends neighbours at t until points[0] holds the
            // curve point.
            for (int j = pointsLength - 1; j > 0; j--)
            {
                for (int i = 0; i < j; i++)
                {
                    points[i] = (1 - t) * points[i] + t * points[i + 1];
                }
            }

            curvedPoints.Add(points[0]);
        }

        // Replaces the caller's array; the static lists are shared scratch, so calls must not
        // overlap.
        arrayToCurve = curvedPoints.ToArray();
    }
}
