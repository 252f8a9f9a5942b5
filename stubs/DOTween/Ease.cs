// Stand-in for DOTween (DG.Tweening): the Ease types and their curves (standard easing equations).
using System;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        Unset,
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        InQuart,
        OutQuart,
        InOutQuart,
        InQuint,
        OutQuint,
        InOutQuint,
        InExpo,
        OutExpo,
        InOutExpo,
        InCirc,
        OutCirc,
        InOutCirc,
        InElastic,
        OutElastic,
        InOutElastic,
        InBack,
        OutBack,
        InOutBack,
        InBounce,
        OutBounce,
        InOutBounce,
        Flash,
        InFlash,
        OutFlash,
        InOutFlash
    }

    internal static class EaseMath
    {
        const double PI = Math.PI;
        /// <summary>
        /// The back overshoot is a fixed constant here, while DOTween lets SetEase pass a different
        /// overshoot for the Back eases. The Elastic cases below likewise take no amplitude or
        /// period.
        /// </summary>
        const double Back = 1.70158;
        /// <summary>
        /// Flash eases here always make two flashes. In DOTween the overshoot passed to SetEase
        /// gives the number of flashes and the period gives the ease power.
        /// </summary>
        const int Flashes = 2;

        internal static float Evaluate(Ease ease, AnimationCurve curve, float t)
        {
            if (curve != null) return curve.Evaluate(t);
            return (float)Eval(ease, t);
        }

        static double Eval(Ease ease, double t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - Math.Cos(t * PI / 2);
                case Ease.OutSine: return Math.Sin(t * PI / 2);
                case Ease.InOutSine: return -(Math.Cos(PI * t) - 1) / 2;
                case Ease.InQuad: return InPow(t, 2);
                case Ease.InOutQuad: return InOutPow(t, 2);
                case Ease.InCubic: return InPow(t, 3);
                case Ease.OutCubic: return OutPow(t, 3);
                case Ease.InOutCubic: return InOutPow(t, 3);
                case Ease.InQuart: return InPow(t, 4);
                case Ease.OutQuart: return OutPow(t, 4);
                case Ease.InOutQuart: return InOutPow(t, 4);
                case Ease.InQuint: return InPow(t, 5);
                case Ease.OutQuint: return OutPow(t, 5);
                case Ease.InOutQuint: return InOutPow(t, 5);
                case Ease.InExpo: return t <= 0 ? 0 : Math.Pow(2, 10 * t - 10);
                case Ease.OutExpo: return t >= 1 ? 1 : 1 - Math.Pow(2, -10 * t);
                case Ease.InOutExpo:
                    if (t <= 0 || t >= 1) return t <= 0 ? 0 : 1;
                    return t < 0.5 ? Math.Pow(2, 20 * t - 10) / 2 : (2 - Math.Pow(2, -20 * t + 10)) / 2;
                case Ease.InCirc: return 1 - Math.Sqrt(Math.Max(0, 1 - t * t));
                case Ease.OutCirc: return Math.Sqrt(Math.Max(0, 1 - (t - 1) * (t - 1)));
                case Ease.InOutCirc:
                    return t < 0.5 ? (1 - Math.Sqrt(Math.Max(0, 1 - 4 * t * t))) / 2
                        : (Math.Sqrt(Math.Max(0, 1 - Math.Pow(-2 * t + 2, 2))) + 1) / 2;
                case Ease.InElastic:
                    if (t <= 0 || t >= 1) return t <= 0 ? 0 : 1;
                    return -Math.Pow(2, 10 * t - 10) * Math.Sin((10 * t - 10.75) * (2 * PI / 3));
                case Ease.OutElastic:
                    if (t <= 0 || t >= 1) return t <= 0 ? 0 : 1;
                    return Math.Pow(2, -10 * t) * Math.Sin((10 * t - 0.75) * (2 * PI / 3)) + 1;
                case Ease.InOutElastic:
                    if (t <= 0 || t >= 1) return t <= 0 ? 0 : 1;
                    double s = Math.Sin((20 * t - 11.125) * (2 * PI / 4.5));
                    return t < 0.5 ? -(Math.Pow(2, 20 * t - 10) * s) / 2 : Math.Pow(2, -20 * t + 10) * s / 2 + 1;
                case Ease.InBack: return (Back + 1) * t * t * t - Back * t * t;
                case Ease.OutBack: return 1 + (Back + 1) * Math.Pow(t - 1, 3) + Back * Math.Pow(t - 1, 2);
                case Ease.InOutBack:
                    double c = Back * 1.525;
                    return t < 0.5 ? Math.Pow(2 * t, 2) * ((c + 1) * 2 * t - c) / 2
                        : (Math.Pow(2 * t - 2, 2) * ((c + 1) * (t * 2 - 2) + c) + 2) / 2;
                case Ease.InBounce: return 1 - OutBounce(1 - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5 ? (1 - OutBounce(1 - 2 * t)) / 2 : (1 + OutBounce(2 * t - 1)) / 2;
                case Ease.Flash:
                case Ease.InFlash:
                case Ease.OutFlash:
                case Ease.InOutFlash:
                    return Flash(ease, t);
                default: return OutPow(t, 2);
            }
        }

        static double InPow(double t, int n)
        {
            return Math.Pow(t, n);
        }

        static double OutPow(double t, int n)
        {
            return 1 - Math.Pow(1 - t, n);
        }

        static double InOutPow(double t, int n)
        {
            return t < 0.5 ? Math.Pow(2, n - 1) * Math.Pow(t, n) : 1 - Math.Pow(-2 * t + 2, n) / 2;
        }

        static double OutBounce(double t)
        {
            const double n = 7.5625, d = 2.75;
            if (t < 1 / d) return n * t * t;
            if (t < 2 / d) return n * (t -= 1.5 / d) * t + 0.75;
            if (t < 2.5 / d) return n * (t -= 2.25 / d) * t + 0.9375;
            return n * (t -= 2.625 / d) * t + 0.984375;
        }

        // Flashes: the value goes to the end and back Flashes times (an even count ends on the start value).
        static double Flash(Ease ease, double t)
        {
            double k = Math.Min(Math.Max(t, 0), 1) * Flashes;
            int i = Math.Min((int)k, Flashes - 1);
            double f = k - i;
            if (ease == Ease.InFlash) f = f * f;
            else if (ease == Ease.OutFlash) f = 1 - (1 - f) * (1 - f);
            else if (ease == Ease.InOutFlash) f = InOutPow(f, 2);
            return (i & 1) == 0 ? f : 1 - f;
        }
    }
}
