// Stand-in for PennerDoubleAnimation, the class of Robert Penner's easing equations in a WPF
// animation library that no package registry here serves. It holds only what PelvaTix uses: the
// Equations enum that XmlUtilities maps names onto, and one static method per equation that
// AnimationUtilities calls. Written from the standard easing formulas.
using System;

namespace PelvaTix
{
    /// <summary>
    /// Easing curves. Each method gives the value at step t of d for a move that starts at b and
    /// changes by c: step 0 gives b and step d gives b + c. An EaseOutIn curve runs the out curve
    /// over the first half of the change and the in curve over the second.
    /// </summary>
    public class PennerDoubleAnimation
    {
        /// <summary>
        /// This stub is only a plain holder for the Equations enum and the static equation methods.
        /// The library's PennerDoubleAnimation is itself a WPF DoubleAnimationBase that is given an
        /// Equation, From and To and eases its own value. Nothing here can be used as an animation
        /// or timeline.
        /// </summary>
        public enum Equations
        {
            Linear,
            QuadEaseOut,
            QuadEaseIn,
            QuadEaseInOut,
            QuadEaseOutIn,
            ExpoEaseOut,
            ExpoEaseIn,
            ExpoEaseInOut,
            ExpoEaseOutIn,
            CubicEaseOut,
            CubicEaseIn,
            CubicEaseInOut,
            CubicEaseOutIn,
            QuartEaseOut,
            QuartEaseIn,
            QuartEaseInOut,
            QuartEaseOutIn,
            QuintEaseOut,
            QuintEaseIn,
            QuintEaseInOut,
            QuintEaseOutIn,
            CircEaseOut,
            CircEaseIn,
            CircEaseInOut,
            CircEaseOutIn,
            SineEaseOut,
            SineEaseIn,
            SineEaseInOut,
            SineEaseOutIn,
            ElasticEaseOut,
            ElasticEaseIn,
            ElasticEaseInOut,
            ElasticEaseOutIn,
            BounceEaseOut,
            BounceEaseIn,
            BounceEaseInOut,
            BounceEaseOutIn,
            BackEaseOut,
            BackEaseIn,
            BackEaseInOut,
            BackEaseOutIn
        }

        public static double Linear(double t, double b, double c, double d)
        {
            return c * t / d + b;
        }

        #region Quad

        public static double QuadEaseOut(double t, double b, double c, double d)
        {
            t /= d;
            return -c * t * (t - 2) + b;
        }

        public static double QuadEaseIn(double t, double b, double c, double d)
        {
            t /= d;
            return c * t * t + b;
        }

        public static double QuadEaseInOut(double t, double b, double c, double d)
        {
            t /= d / 2;
            if (t < 1)
            {
                return c / 2 * t * t + b;
            }
            t -= 1;
            return -c / 2 * (t * (t - 2) - 1) + b;
        }

        public static double QuadEaseOutIn(double t, double b, double c, double d)
        {
            if (t < d / 2)
            {
                return QuadEaseOut(t * 2, b, c / 2, d);
            }
            return QuadEaseIn((t * 2) - d, b + c / 2, c / 2, d);
        }

        #endregion

        #region Expo

        public static double ExpoEaseOut(double t, double b, double c, double d)
        {
            // The curve only approaches its end, so the last step is set exactly.
            if (t == d)
            {
                return b + c;
            }
            return c * (-Math.Pow(2, -10 * t / d) + 1) + b;
        }

        public static double ExpoEaseIn(double t, double b, double c, double d)
        {
            // The curve only approaches its start, so the first step is set exactly.
            if (t == 0)
            {
                return b;
            }
            return c * Math.Pow(2, 10 * (t / d - 1)) + b;
        }

        public static double ExpoEaseInOut(double t, double b, double c, double d)
        {
            if (t == 0)
            {
                return b;
            }
            if (t == d)
            {
                return b + c;
            }
            t /= d / 2;
            if (t < 1)
            {
                return c / 2 * Math.Pow(2, 10 * (t - 1)) + b;
            }
            return c / 2 * (-Math.Pow(2, -10 * (t - 1)) + 2) + b;
        }

        public static double ExpoEaseOutIn(double t, double b, double c, double d)
        {
            if (t < d / 2)
            {
                return ExpoEaseOut(t * 2, b, c / 2, d);
            }
            return ExpoEaseIn((t * 2) - d, b + c / 2, c / 2, d);
        }

        #endregion

        #region Cubic

        public static double CubicEaseOut(double t, double b, double c, double d)
        {
            t = t / d - 1;
            return c * (t * t * t + 1) + b;
        }

        public static double CubicEaseIn(double t, double b, double c, double d)
        {
            t /= d;
            return c * t * t * t + b;
        }

        public static double CubicEaseInOut(double t, double b, double c, double d)
        {
            t /= d / 2;
            if (t < 1)
            {
                return c / 2 * t * t * t + b;
            }
            t -= 2;
            return c / 2 * (t * t * t + 2) + b;
        }

        public static double CubicEaseOutIn(double t, double b, double c, double d)
        {
            if (t < d / 2)
            {
                return CubicEaseOut(t * 2, b, c / 2, d);
            }
            return CubicEaseIn((t * 2) - d, b + c / 2, c / 2, d);
        }

        #endregion

        #region Quart

        public static double QuartEaseOut(double t, double b, double c, double d)
        {
            t = t / d - 1;
            return -c * (t * t * t * t - 1) + b;
        }

        public static double QuartEaseIn(double t, double b, double c, double d)
        {
            t /= d;
            return c * t * t * t * t + b;
        }

        public static double QuartEaseInOut(double t, double b, double c, double d)
        {
            t /= d / 2;
            if (t < 1)
            {
                return c / 2 * t * t * t * t + b;
            }
            t -= 2;
            return -c / 2 * (t * t * t * t - 2) + b;
        }

        public static double QuartEaseOutIn(double t, double b, double c, double d)
        {
            if (t < d / 2)
            {
                return QuartEaseOut(t * 2, b, c / 2, d);
            }
            return QuartEaseIn((t * 2) - d, b + c / 2, c / 2, d);
        }

        #endregion

        #region Quint

        public static double QuintEaseOut(double t, double b, double c, double d)
        {
            t = t / d - 1;
            return c * (t * t * t * t * t + 1) + b;
        }

        public static double QuintEaseIn(double t, double b, double c, double d)
        {
            t /= d;
            return c * t * t * t * t * t + b;
        }

        public static double QuintEaseInOut(double t, double b, double c, double d)
        {
            t /= d / 2;
            if (t < 1)
            {
                return c / 2 * t * t * t * t * t + b;
            }
            t -= 2;
            return c / 2 * (t * t * t * t * t + 2) + b;
        }

        public static double QuintEaseOutIn(double t, double b, double c, double d)
        {
            if (t < d / 2)
            {
                return QuintEaseOut(t * 2, b, c / 2, d);
            }
            return QuintEaseIn((t * 2) - d, b + c / 2, c / 2, d);
        }

        #endregion

        #region Circ

        public static double CircEaseOut(double t, double b, double c, double d)
        {
            t = t / d - 1;
            return c * Math.Sqrt(1 - t * t) + b;
        }

        public static double CircEaseIn(double t, double b, double c, double d)
        {
            t /= d;
            return -c * (Math.Sqrt(1 - t * t) - 1) + b;
        }

        public static double CircEaseInOut(double t, double b, double c, double d)
        {
            t /= d / 2;
            if (t < 1)
            {
                return -c / 2 * (Math.Sqrt(1 - t * t) - 1) + b;
            }
            t -= 2;
            return c / 2 * (Math.Sqrt(1 - t * t) + 1) + b;
        }

        public static double CircEaseOutIn(double t, double b, double c, double d)
        {
            if (t < d / 2)
            {
                return CircEaseOut(t * 2, b, c / 2, d);
            }
            return CircEaseIn((t * 2) - d, b + c / 2, c / 2, d);
        }

        #endregion

        #region Sine

        public static double SineEaseOut(double t, double b, double c, double d)
        {
            return c * Math.Sin(t / d * (Math.PI / 2)) + b;
        }

        public static double SineEaseIn(double t, double b, double c, double d)
        {
            return -c * Math.Cos(t / d * (Math.PI / 2)) + c + b;
        }

        public static double SineEaseInOut(double t, double b, double c, double d)
        {
            return -c / 2 * (Math.Cos(Math.PI * t / d) - 1) + b;
        }

        public static double SineEaseOutIn(double t, double b, double c, double d)
        {
            if (t < d / 2)
            {
                return SineEaseOut(t * 2, b, c / 2, d);
            }
            return SineEaseIn((t * 2) - d, b + c / 2, c / 2, d);
        }

        #endregion

        #region Elastic

        public static double ElasticEaseOut(double t, double b, double c, double d)
        {
            if (t == 0)
            {
                return b;
            }
            t /= d;
            if (t == 1)
            {
                return b + c;
            }
            // Period p and phase shift s, both in steps.
            double p = d * 0.3;
            double s = p / 4;
            return c * Math.Pow(2, -10 * t) * Math.Sin((t * d - s) * (2 * Math.PI) / p) + c + b;
        }

        public static double ElasticEaseIn(double t, double b, double c, double d)
        {
            if (t == 0)
            {
                return b;
            }
            t /= d;
            if (t == 1)
            {
                return b + c;
            }
            double p = d * 0.3;
            double s = p / 4;
            t -= 1;
            return -(c * Math.Pow(2, 10 * t) * Math.Sin((t * d - s) * (2 * Math.PI) / p)) + b;
        }

        public static double ElasticEaseInOut(double t, double b, double c, double d)
        {
            if (t == 0)
            {
                return b;
            }
            t /= d / 2;
            if (t == 2)
            {
                return b + c;
            }
            // A longer period than the one-way curves, so each half swings less often.
            double p = d * (0.3 * 1.5);
            double s = p / 4;
            t -= 1;
            if (t < 0)
            {
                return -0.5 * (c * Math.Pow(2, 10 * t) * Math.Sin((t * d - s) * (2 * Math.PI) / p)) + b;
            }
            return c * Math.Pow(2, -10 * t) * Math.Sin((t * d - s) * (2 * Math.PI) / p) * 0.5 + c + b;
        }

        public static double ElasticEaseOutIn(double t, double b, double c, double d)
        {
            if (t < d / 2)
            {
                return ElasticEaseOut(t * 2, b, c / 2, d);
            }
            return ElasticEaseIn((t * 2) - d, b + c / 2, c / 2, d);
        }

        #endregion

        #region Bounce

        public static double BounceEaseOut(double t, double b, double c, double d)
        {
            // Four parabolas, each lower than the last, meeting the end value at their ends.
            t /= d;
            if (t < (1 / 2.75))
            {
                return c * (7.5625 * t * t) + b;
            }
            if (t < (2 / 2.75))
            {
                t -= (1.5 / 2.75);
                return c * (7.5625 * t * t + 0.75) + b;
            }
            if (t < (2.5 / 2.75))
            {
                t -= (2.25 / 2.75);
                return c * (7.5625 * t * t + 0.9375) + b;
            }
            t -= (2.625 / 2.75);
            return c * (7.5625 * t * t + 0.984375) + b;
        }

        public static double BounceEaseIn(double t, double b, double c, double d)
        {
            // The out curve played backwards.
            return c - BounceEaseOut(d - t, 0, c, d) + b;
        }

        public static double BounceEaseInOut(double t, double b, double c, double d)
        {
            if (t < d / 2)
            {
                return BounceEaseIn(t * 2, 0, c, d) * 0.5 + b;
            }
            return BounceEaseOut(t * 2 - d, 0, c, d) * 0.5 + c * 0.5 + b;
        }

        public static double BounceEaseOutIn(double t, double b, double c, double d)
        {
            if (t < d / 2)
            {
                return BounceEaseOut(t * 2, b, c / 2, d);
            }
            return BounceEaseIn((t * 2) - d, b + c / 2, c / 2, d);
        }

        #endregion

        #region Back

        public static double BackEaseOut(double t, double b, double c, double d)
        {
            // s sets how far the curve overshoots; 1.70158 gives about 10%.
            double s = 1.70158;
            t = t / d - 1;
            return c * (t * t * ((s + 1) * t + s) + 1) + b;
        }

        public static double BackEaseIn(double t, double b, double c, double d)
        {
            double s = 1.70158;
            t /= d;
            return c * t * t * ((s + 1) * t - s) + b;
        }

        public static double BackEaseInOut(double t, double b, double c, double d)
        {
            double s = 1.70158 * 1.525;
            t /= d / 2;
            if (t < 1)
            {
                return c / 2 * (t * t * ((s + 1) * t - s)) + b;
            }
            t -= 2;
            return c / 2 * (t * t * ((s + 1) * t + s) + 2) + b;
        }

        public static double BackEaseOutIn(double t, double b, double c, double d)
        {
            if (t < d / 2)
            {
                return BackEaseOut(t * 2, b, c / 2, d);
            }
            return BackEaseIn((t * 2) - d, b + c / 2, c / 2, d);
        }

        #endregion
    }
}
