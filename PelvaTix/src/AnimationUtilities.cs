/*
 * Computes in-between values for animations from a step count: a value moves from a start to an
 * end as the caller advances the current step toward a total. The scalar Tween either blends the
 * two ends linearly or passes start, change and step to a PennerDoubleAnimation easing function
 * chosen by an enum value. The point helpers run that same scalar tween on X and on Y separately,
 * and the list helper pairs two point lists by index. Nothing is stored between calls, so the
 * caller keeps the step counter and calls again each frame with the next step.
 */
using System.Collections.Generic;
using System.Windows;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace PelvaTix
{
    /// <summary>
    /// All members are static and share no fields, so calls for different animations cannot
    /// interfere with each other.
    /// </summary>
    class AnimationUtilities
    {
        // Linear interpolation between the starting and final values.
        public static double Tween(double curStep, double StartingValue, double FinalValue, double totalSteps)
        {
            // Nothing to interpolate, or no steps to divide by.
            if ((StartingValue == FinalValue) || (totalSteps == 0))
            {
                // Returning here when totalSteps is 0 avoids the divisions below, and when start
                // equals end every step gives the same value anyway.
                return FinalValue;
            }

            // The final value is weighted by curStep/totalSteps and the start by the rest; e.g.
            // start 10, final 20, curStep 3, totalSteps 4 gives 20*3/4 + 10*1/4 = 15 + 2.5 = 17.5.
            // curStep is not clamped, so steps outside 0..totalSteps give values beyond the two
            // ends.
            return (FinalValue * curStep / totalSteps) + (StartingValue * (totalSteps - curStep) / totalSteps);
        }

        // Tweening with a selectable easing equation
        public static double Tween(double step, double sv, double ev, double totalSteps, PennerDoubleAnimation.Equations Equation)
        {
            // If Equation matches none of the values checked below, rv keeps 0.0 and that is what
            // is returned.
            double rv = 0.0;
            // The easing functions take a begin value and a change rather than two end points;
            // e.g. sv 10 and ev 25 give b 10 and c 15.
            double b = sv;
            double c = ev - sv;

            // With no change to apply, the start value is returned without calling any easing
            // function. Unlike the linear overload, a totalSteps of 0 is not intercepted here and
            // reaches the chosen function as is.
            if (c == 0)
            {
                rv = b;
            }
            else
            {
                // Each branch is a separate if rather than else-if, so every comparison runs; a
                // matching branch passes step, b, c and totalSteps to the function of the same
                // name.
                if (PennerDoubleAnimation.Equations.BackEaseIn == Equation)
                {
                    rv = PennerDoubleAnimation.BackEaseIn(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.BackEaseInOut == Equation)
                {
                    rv = PennerDoubleAnimation.BackEaseInOut(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.BackEaseOut == Equation)
                {
                    rv = PennerDoubleAnimation.BackEaseOut(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.BackEaseOutIn == Equation)
                {
                    rv = PennerDoubleAnimation.BackEaseOutIn(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.BounceEaseIn == Equation)
                {
                    rv = PennerDoubleAnimation.BounceEaseIn(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.BounceEaseInOut == Equation)
                {
                    rv = PennerDoubleAnimation.BounceEaseInOut(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.BounceEaseOut == Equation)
                {
                    rv = PennerDoubleAnimation.BounceEaseOut(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.BounceEaseOutIn == Equation)
                {
                    rv = PennerDoubleAnimation.BounceEaseOutIn(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.CircEaseIn == Equation)
                {
                    rv = PennerDoubleAnimation.CircEaseIn(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.CircEaseInOut == Equation)
                {
                    rv = PennerDoubleAnimation.CircEaseInOut(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.CircEaseOut == Equation)
                {
                    rv = PennerDoubleAnimation.CircEaseOut(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.CircEaseOutIn == Equation)
                {
                    rv = PennerDoubleAnimation.CircEaseOutIn(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.CubicEaseIn == Equation)
                {
                    rv = PennerDoubleAnimation.CubicEaseIn(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.CubicEaseInOut == Equation)
                {
                    rv = PennerDoubleAnimation.CubicEaseInOut(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.CubicEaseOut == Equation)
                {
                    rv = PennerDoubleAnimation.CubicEaseOut(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.CubicEaseOutIn == Equation)
                {
                    rv = PennerDoubleAnimation.CubicEaseOutIn(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.ElasticEaseIn == Equation)
                {
                    rv = PennerDoubleAnimation.ElasticEaseIn(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.ElasticEaseInOut == Equation)
                {
                    rv = PennerDoubleAnimation.ElasticEaseInOut(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.ElasticEaseOut == Equation)
                {
                    rv = PennerDoubleAnimation.ElasticEaseOut(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.ElasticEaseOutIn == Equation)
                {
                    rv = PennerDoubleAnimation.ElasticEaseOutIn(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.ExpoEaseIn == Equation)
                {
                    rv = PennerDoubleAnimation.ExpoEaseIn(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.ExpoEaseInOut == Equation)
                {
                    rv = PennerDoubleAnimation.ExpoEaseInOut(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.ExpoEaseOut == Equation)
                {
                    rv = PennerDoubleAnimation.ExpoEaseOut(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.ExpoEaseOutIn == Equation)
                {
                    rv = PennerDoubleAnimation.ExpoEaseOutIn(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.QuadEaseIn == Equation)
                {
                    rv = PennerDoubleAnimation.QuadEaseIn(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.QuadEaseInOut == Equation)
                {
                    rv = PennerDoubleAnimation.QuadEaseInOut(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.QuadEaseOut == Equation)
                {
                    rv = PennerDoubleAnimation.QuadEaseOut(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.QuadEaseOutIn == Equation)
                {
                    rv = PennerDoubleAnimation.QuadEaseOutIn(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.QuartEaseIn == Equation)
                {
                    rv = PennerDoubleAnimation.QuartEaseIn(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.QuartEaseInOut == Equation)
                {
                    rv = PennerDoubleAnimation.QuartEaseInOut(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.QuartEaseOut == Equation)
                {
                    rv = PennerDoubleAnimation.QuartEaseOut(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.QuartEaseOutIn == Equation)
                {
                    rv = PennerDoubleAnimation.QuartEaseOutIn(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.QuintEaseIn == Equation)
                {
                    rv = PennerDoubleAnimation.QuintEaseIn(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.QuintEaseInOut == Equation)
                {
                    rv = PennerDoubleAnimation.QuintEaseInOut(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.QuintEaseOut == Equation)
                {
                    rv = PennerDoubleAnimation.QuintEaseOut(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.QuintEaseOutIn == Equation)
                {
                    rv = PennerDoubleAnimation.QuintEaseOutIn(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.SineEaseIn == Equation)
                {
                    rv = PennerDoubleAnimation.SineEaseIn(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.SineEaseInOut == Equation)
                {
                    rv = PennerDoubleAnimation.SineEaseInOut(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.SineEaseOut == Equation)
                {
                    rv = PennerDoubleAnimation.SineEaseOut(step, b, c, totalSteps);
                }
                if (PennerDoubleAnimation.Equations.SineEaseOutIn == Equation)
                {
                    rv = PennerDoubleAnimation.SineEaseOutIn(step, b, c, totalSteps);
                }
                // Linear is just one more checked case, not a fallback for unmatched values.
                if (PennerDoubleAnimation.Equations.Linear == Equation)
                {
                    rv = PennerDoubleAnimation.Linear(step, b, c, totalSteps);
                }
            }
            return rv;
        }

        // Get a list of intermediate points (should be called each frame to update)
        public static List<Point> TweenPoints(List<Point> pp1, List<Point> pp2, double curStep, double totalSteps)
        {
            // Uses linear easing, so the result matches calling the five-argument overload with
            // Equations.Linear.
            return TweenPoints(pp1, pp2, curStep, totalSteps, PennerDoubleAnimation.Equations.Linear);
        }

        /// <summary>
        /// The count of points comes from pp1 and each pp1 point is paired with the pp2 point at
        /// the same index. pp2 needs at least as many points as pp1, otherwise pp2[c] throws
        /// ArgumentOutOfRangeException; extra pp2 points are ignored, and an empty pp1 gives an
        /// empty list.
        /// </summary>
        public static List<Point> TweenPoints(List<Point> pp1, List<Point> pp2, double curStep, double totalSteps, PennerDoubleAnimation.Equations Equation)
        {
            List<Point> tweenedPoints = new List<Point>();

            // c is the shared index into both lists, advanced once per pp1 element.
            int c = 0;
            foreach (Point pp1Point in pp1)
            {
                // Every point gets the same curStep, totalSteps and easing, so all points in the
                // list move in step with each other.
                tweenedPoints.Add(TweenPoint(pp1[c], pp2[c], curStep, totalSteps, Equation));
                c++;
            }

            return tweenedPoints;
        }

        // Tween individual point; defaults to linear easing, as TweenPoints does.
        public static Point TweenPoint(Point p1, Point p2, double curStep, double totalSteps)
        {
            // Matches the list overload's default, so single points and point lists ease the same
            // way when no equation is given.
            return TweenPoint(p1, p2, curStep, totalSteps, PennerDoubleAnimation.Equations.Linear);
        }

        // Tween individual point
        public static Point TweenPoint(Point p1, Point p2, double curStep, double totalSteps, PennerDoubleAnimation.Equations Equation)
        {
            double x1, y1, x2, y2, tx2, ty2;
            // Each coordinate is turned into text and parsed back into a double before being
            // tweened.
            x1 = double.Parse(p1.X.ToString());
            y1 = double.Parse(p1.Y.ToString());
            x2 = double.Parse(p2.X.ToString());
            y2 = double.Parse(p2.Y.ToString());

            // Starting from the end coordinates means that once curStep passes totalSteps the end
            // point is returned unchanged; e.g. curStep 12 with totalSteps 10 yields p2.
            tx2 = x2;
            ty2 = y2;
            // Any step up to totalSteps, including zero or negative steps, goes through the easing
            // call.
            if (curStep <= totalSteps)
            {
                // X and Y are eased independently with the same equation and step, so the point
                // moves along both axes together.
                tx2 = Tween(curStep, x1, x2, totalSteps, Equation);
                ty2 = Tween(curStep, y1, y2, totalSteps, Equation);
            }

            return (new Point(tx2, ty2));
        }
    }
}
