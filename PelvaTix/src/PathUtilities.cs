using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

namespace PelvaTix
{
    /// <summary>
    /// Static helpers for the guide curves the path behaviours draw along. Only WindowsBase types
    /// are used here.
    /// </summary>
    static class PathUtilities
    {
        /// <summary>
        /// Reads the named guide from Resources/Paths.xml: its Points attribute holds "x,y" pairs
        /// in stage pixels, separated by spaces, with '.' as the decimal separator. A new list is
        /// returned on every call because callers reverse it in place. An unknown name throws.
        /// </summary>
        public static List<Point> GetPointsFromResource(string name)
        {
            List<Point> points = new List<Point>();
            XElement path = XElement.Load("Resources/Paths.xml").Elements("Path").First(p => p.Attribute("Name").Value == name);

            foreach (string pair in path.Attribute("Points").Value.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] xy = pair.Split(',');
                points.Add(new Point(double.Parse(xy[0], CultureInfo.InvariantCulture), double.Parse(xy[1], CultureInfo.InvariantCulture)));
            }

            return points;
        }

        /// <summary>
        /// Turns point about centre by angle radians. With y pointing down, a positive angle
        /// turns clockwise on screen, as Math.Atan2 of a screen heading expects.
        /// </summary>
        public static Point rotatePoint(Point point, Point centre, double angle)
        {
            double dx = point.X - centre.X;
            double dy = point.Y - centre.Y;

            return new Point(centre.X + dx * Math.Cos(angle) - dy * Math.Sin(angle), centre.Y + dx * Math.Sin(angle) + dy * Math.Cos(angle));
        }
    }
}
