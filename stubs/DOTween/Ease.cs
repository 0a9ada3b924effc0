// Stand-in for the DOTween tweening library: ease curves, written from their formulas.
using System;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        InSine,
        OutSine,
        InQuad,
        OutQuad,
        OutCubic,
        OutExpo,
        OutBack,
        OutElastic
    }

    internal static class EaseMath
    {
        private const float DefaultOvershoot = 1.70158f;
        private const float ElasticPeriod = 0.3f;

        // Progress t (0..1, unclamped) through the curve; overshoot is the Back overshoot or the
        // Elastic amplitude (NaN: the default).
        internal static float Evaluate(Ease ease, float t, float overshoot = float.NaN)
        {
            const double halfPi = Math.PI / 2;
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InSine:
                    return (float)(1 - Math.Cos(t * halfPi));
                case Ease.OutSine:
                    return (float)Math.Sin(t * halfPi);
                case Ease.InQuad:
                    return t * t;
                case Ease.OutQuad:
                    return 1 - (1 - t) * (1 - t);
                case Ease.OutCubic:
                    return 1 - (1 - t) * (1 - t) * (1 - t);
                case Ease.OutExpo:
                    return t >= 1f ? 1f : (float)(1 - Math.Pow(2, -10 * t));
                case Ease.OutBack:
                {
                    // 1 + (s + 1)(t - 1)^3 + s(t - 1)^2: overshoots past 1, then settles on it.
                    float s = float.IsNaN(overshoot) ? DefaultOvershoot : overshoot;
                    float u = t - 1;
                    return 1 + (s + 1) * u * u * u + s * u * u;
                }
                case Ease.OutElastic:
                {
                    if (t == 0f || t == 1f)
                    {
                        return t;
                    }

                    // A sine wave of period p decaying as 2^(-10t); an amplitude a above 1 shifts
                    // the phase so the curve still starts at 0.
                    double a = float.IsNaN(overshoot) || overshoot < 1f ? 1.0 : overshoot;
                    double p = ElasticPeriod;
                    double shift = p / (2 * Math.PI) * Math.Asin(1 / a);
                    return (float)(a * Math.Pow(2, -10 * t) * Math.Sin((t - shift) * 2 * Math.PI / p) + 1);
                }
                default:
                    return t;
            }
        }
    }
}
