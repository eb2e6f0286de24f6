// Stand-in for DOTween (DG.Tweening): Ease enum and the easing curves from their math definitions.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce, Flash, InFlash, OutFlash, InOutFlash, INTERNAL_Zero, INTERNAL_Custom
    }

    internal static class EaseCalc
    {
        const double PI = Math.PI;

        internal static float Eval(Ease e, AnimationCurve curve, float t, float s, float p)
        {
            if (e == Ease.INTERNAL_Custom) return curve != null ? curve.Evaluate(t) : t;
            if (e == Ease.INTERNAL_Zero || t >= 1f) return 1f;
            if (t <= 0f) return 0f;
            return (float)Calc(e == Ease.Unset ? DOTween.defaultEaseType : e, t, s, p);
        }

        static double In(double t, int n) => Math.Pow(t, n);
        static double Out(double t, int n) => 1 - Math.Pow(1 - t, n);
        static double InOut(double t, int n) => t < 0.5 ? Math.Pow(2, n - 1) * Math.Pow(t, n) : 1 - Math.Pow(-2 * t + 2, n) / 2;

        static double Calc(Ease e, double t, double s, double p)
        {
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - Math.Cos(t * PI / 2);
                case Ease.OutSine: return Math.Sin(t * PI / 2);
                case Ease.InOutSine: return -(Math.Cos(PI * t) - 1) / 2;
                case Ease.InQuad: return In(t, 2);
                case Ease.OutQuad: return Out(t, 2);
                case Ease.InOutQuad: return InOut(t, 2);
                case Ease.InCubic: return In(t, 3);
                case Ease.OutCubic: return Out(t, 3);
                case Ease.InOutCubic: return InOut(t, 3);
                case Ease.InQuart: return In(t, 4);
                case Ease.OutQuart: return Out(t, 4);
                case Ease.InOutQuart: return InOut(t, 4);
                case Ease.InQuint: return In(t, 5);
                case Ease.OutQuint: return Out(t, 5);
                case Ease.InOutQuint: return InOut(t, 5);
                case Ease.InExpo: return Math.Pow(2, 10 * t - 10);
                case Ease.OutExpo: return 1 - Math.Pow(2, -10 * t);
                case Ease.InOutExpo: return t < 0.5 ? Math.Pow(2, 20 * t - 10) / 2 : (2 - Math.Pow(2, -20 * t + 10)) / 2;
                case Ease.InCirc: return 1 - Math.Sqrt(1 - t * t);
                case Ease.OutCirc: return Math.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.InOutCirc:
                    return t < 0.5 ? (1 - Math.Sqrt(1 - 4 * t * t)) / 2 : (Math.Sqrt(1 - Math.Pow(-2 * t + 2, 2)) + 1) / 2;
                case Ease.InBack: return (s + 1) * t * t * t - s * t * t;
                case Ease.OutBack: { double u = t - 1; return 1 + (s + 1) * u * u * u + s * u * u; }
                case Ease.InOutBack:
                    {
                        double s2 = s * 1.525;
                        return t < 0.5
                            ? 4 * t * t * ((s2 + 1) * 2 * t - s2) / 2
                            : (Math.Pow(2 * t - 2, 2) * ((s2 + 1) * (2 * t - 2) + s2) + 2) / 2;
                    }
                case Ease.InElastic: case Ease.OutElastic: case Ease.InOutElastic: return Elastic(e, t, s, p);
                case Ease.InBounce: return 1 - BounceOut(1 - t);
                case Ease.OutBounce: return BounceOut(t);
                case Ease.InOutBounce: return t < 0.5 ? (1 - BounceOut(1 - 2 * t)) / 2 : (1 + BounceOut(2 * t - 1)) / 2;
                case Ease.Flash: case Ease.InFlash: case Ease.OutFlash: case Ease.InOutFlash: return Flash(e, t, s);
                default: return Out(t, 2);
            }
        }

        static double Elastic(Ease e, double t, double a, double p)
        {
            if (a < 1) a = 1;
            if (p <= 0) p = e == Ease.InOutElastic ? 0.45 : 0.3;
            double sh = p / (2 * PI) * Math.Asin(1 / a), w = 2 * PI / p;
            if (e == Ease.InElastic) { double u = t - 1; return -(a * Math.Pow(2, 10 * u) * Math.Sin((u - sh) * w)); }
            if (e == Ease.OutElastic) return a * Math.Pow(2, -10 * t) * Math.Sin((t - sh) * w) + 1;
            double v = 2 * t - 1;
            return v < 0
                ? -0.5 * a * Math.Pow(2, 10 * v) * Math.Sin((v - sh) * w)
                : 0.5 * a * Math.Pow(2, -10 * v) * Math.Sin((v - sh) * w) + 1;
        }

        static double BounceOut(double t)
        {
            const double n = 7.5625, d = 2.75;
            if (t < 1 / d) return n * t * t;
            if (t < 2 / d) { t -= 1.5 / d; return n * t * t + 0.75; }
            if (t < 2.5 / d) { t -= 2.25 / d; return n * t * t + 0.9375; }
            t -= 2.625 / d;
            return n * t * t + 0.984375;
        }

        // Flashes back and forth between start and end an odd number of times (overshoot = flash count), ending at end.
        static double Flash(Ease e, double t, double s)
        {
            int n = Math.Max(1, (int)Math.Ceiling(s));
            // In this stub, even counts are bumped to odd and period is never read, so every flash
            // ease ends on the end value. In DOTween, an even count ends back on the start value,
            // and period (-1 to 1) shifts the flash's power over time.
            if (n % 2 == 0) n++;
            double x = t * n;
            int k = Math.Min((int)x, n - 1);
            double f = x - k;
            if (e == Ease.InFlash) f = f * f;
            else if (e == Ease.OutFlash) f = 1 - (1 - f) * (1 - f);
            else if (e == Ease.InOutFlash) f = InOut(f, 2);
            return k % 2 == 0 ? f : 1 - f;
        }
    }
}
