/*
 * Signature shared by easing functions: four doubles t, b, c and d in, one double out.
 */
namespace WelbeVel.Easing
{
    public delegate double EaseDelegate(double t, double b, double c, double d);
}
