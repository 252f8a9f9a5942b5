// Stand-in for the Math3D helper script (3D maths utilities): only the members the game calls, written for this project.
using UnityEngine;

public static class Math3D
{
    /// <summary>
    /// Cubic Bezier through four values: y0 at t = 0, y3 at t = 1, pulled towards y1 and y2 in
    /// between (e.g. an arc that rises before it lands).
    /// </summary>
    public static float CubicInterpolate(float y0, float y1, float y2, float y3, float t)
    {
        float u = 1f - t;
        return u * u * u * y0 + 3f * u * u * t * y1 + 3f * u * t * t * y2 + t * t * t * y3;
    }

    /// <summary>
    /// The point of the segment from a to b that is nearest to point.
    /// </summary>
    public static Vector3 ProjectPointOnLineClamp(Vector3 a, Vector3 b, Vector3 point)
    {
        Vector3 ab = b - a;
        float lengthSquared = Vector3.Dot(ab, ab);
        if (lengthSquared < 1e-12f)
        {
            return a;
        }
        return a + ab * Mathf.Clamp01(Vector3.Dot(point - a, ab) / lengthSquared);
    }
}
