using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Xunit;

namespace PelvaTix.Tests
{
    public class PathUtilitiesTests
    {
        /// <summary>
        /// Every guide in the shipped Resources/Paths.xml comes back with the points its file
        /// lists, in order; and each call gives a list of its own, since callers reverse theirs in
        /// place.
        /// </summary>
        [Fact]
        public void GuidesComeBackWithTheirPointsInANewListEachCall()
        {
            foreach (XElement path in XElement.Load("Resources/Paths.xml").Elements("Path"))
            {
                List<Point> points = PathUtilities.GetPointsFromResource(path.Attribute("Name").Value);
                Assert.Equal(path.Attribute("Points").Value, string.Join(" ", points.Select(p => p.X.ToString(CultureInfo.InvariantCulture) + "," + p.Y.ToString(CultureInfo.InvariantCulture))));
            }

            List<Point> first = PathUtilities.GetPointsFromResource("KinectGuide");
            List<Point> second = PathUtilities.GetPointsFromResource("KinectGuide");
            Point start = first[0];
            first.Reverse();
            Assert.Equal(start, second[0]);
        }

        /// <summary>
        /// A point 100 to the right of the centre, turned a quarter turn, ends 100 below it (y
        /// points down on the stage, as PathArrowBehavior's headings do).
        /// </summary>
        [Fact]
        public void RotatePointTurnsAQuarterTurnAboutTheCentre()
        {
            Point turned = PathUtilities.rotatePoint(new Point(110, 50), new Point(10, 50), Math.PI / 2);

            Assert.Equal(10, turned.X, 9);
            Assert.Equal(150, turned.Y, 9);
        }
    }
}
