namespace WelbeVel.Easing
{
    /// <summary>
    /// Quadratic easing (an EaseDelegate): t is the time, b the start, c the change, d the duration.
    /// </summary>
    public static class Quad
    {
        public static double EaseIn(double t, double b, double c, double d)
        {
            t /= d;
            return c * t * t + b;
        }
    }
}
