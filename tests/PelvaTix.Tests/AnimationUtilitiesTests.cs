using System;
using System.Linq;
using System.Windows;
using Xunit;

namespace PelvaTix.Tests
{
    public class AnimationUtilitiesTests
    {
        /// <summary>
        /// Under every easing equation, TweenPoint gives its first point at step 0 and its second
        /// at the last step, so an eased move neither jumps at the start nor misses its end.
        /// </summary>
        [Fact]
        public void EasedTweenPointStartsAtItsFirstPointAndEndsAtItsSecond()
        {
            Point from = new Point(20, 700);
            Point to = new Point(2000, 300);

            foreach (PennerDoubleAnimation.Equations equation in Enum.GetValues(typeof(PennerDoubleAnimation.Equations)).Cast<PennerDoubleAnimation.Equations>())
            {
                Point start = AnimationUtilities.TweenPoint(from, to, 0, 90, equation);
                Point end = AnimationUtilities.TweenPoint(from, to, 90, 90, equation);

                Assert.True(Math.Abs(start.X - from.X) < 1e-6 && Math.Abs(start.Y - from.Y) < 1e-6, equation + " starts at " + start);
                Assert.True(Math.Abs(end.X - to.X) < 1e-6 && Math.Abs(end.Y - to.Y) < 1e-6, equation + " ends at " + end);
            }
        }
    }
}
