/*
 * Draws five curved lines that grow one point per frame from left to right, with an arrowhead and
 * short marks at the growing tip. The constructor reads two pairs of top and bottom guide curves
 * and aligns them left to right and onto the given top and bottom heights. It then precomputes
 * every point of each line, spacing the lines between top and bottom and morphing each line from
 * the first pair's shape into the second's along its length. UpdateSprite redraws each line
 * through its first curStep points on the parent canvas and draws the head on the sprite's own
 * path, advancing curStep until the last point. Stop restarts the drawing, and ClearCanvas removes
 * the line paths so that they are created again on the next frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Linq;
using System.Windows.Media.Animation;

namespace PelvaTix
{
    class TweenArrowBehavior : SpriteBehavior
    {
        /// <summary>
        /// Per-line data: points holds the precomputed positions drawn in order, guidePathPoints
        /// holds the line's interpolated copy of each guide pair, and path is the WPF element that
        /// draws the line, created on the first update.
        /// </summary>
        public class RibbonLine
        {
            public List<Point> pathPoints;
            public Path path;
            public List<List<Point>> guidePathPoints = new List<List<Point>>();
            public List<Point> points = new List<Point>();
        }

        public List<RibbonLine> ribbonLines = new List<RibbonLine>();

        /// <summary>
        /// Heights that the first point of each top guide and each bottom guide is moved to.
        /// </summary>
        double topY, bottomY;
        /// <summary>
        /// Index 0 holds the first guide pair and index 1 the second; the top and bottom lists at
        /// the same index belong together.
        /// </summary>
        List<List<Point>> topGuidePathPoints = new List<List<Point>>();
        List<List<Point>>bottomGuidePathPoints = new List<List<Point>>();

        /// <summary>
        /// Indices into each line's guide curves: a line's points start on the currentGuide curve
        /// and end on the nextGuide curve.
        /// </summary>
        int currentGuide = 0;
        double lineCount = 5;
        int nextGuide = 1;
        /// <summary>
        /// Number of points drawn per line, and points[curStep - 1] is the tip. Starting at 2 makes
        /// the first frame draw one segment, from point 0 to point 1.
        /// </summary>
        int curStep = 2;
        double segsteps = 2;

        string topGuideResource1 = "";
        string bottomGuideResource1 = "";
        string topGuideResource2 = "";
        string bottomGuideResource2 = "";

        public TweenArrowBehavior(string id, Sprite sprite, Dictionary<string, string> args)
        {
            this.BehaviorType = Type.TweenArrowBehavior;
            this.ID = id;
            this.Sprite = sprite;
            this.Arguments = args;
            try
            {
                this.topY = double.Parse(args["TopY"]);
                this.bottomY = double.Parse(args["BottomY"]);
                this.topGuideResource1 = args["TopGuide1"];
                this.bottomGuideResource1 = args["BottomGuide1"];
                this.topGuideResource2 = args["TopGuide2"];
                this.bottomGuideResource2 = args["BottomGuide2"];
            }
            catch (Exception e)
            {
                throw new ArgumentException("Behavior " + id + ": " + e.Message, e);
            }

            List<Point> topPoints = PathUtilities.GetPointsFromResource(this.topGuideResource1);
            List<Point> bottomPoints = PathUtilities.GetPointsFromResource(this.bottomGuideResource1);
            List<Point> topPoints2 = PathUtilities.GetPointsFromResource(this.topGuideResource2);
            List<Point> bottomPoints2 = PathUtilities.GetPointsFromResource(this.bottomGuideResource2);

            // Each curve is put in left-to-right order, so index 0 is its left end and both
            // drawing and sampling start from the left.
            if (topPoints[0].X > topPoints[topPoints.Count - 1].X)
                topPoints.Reverse();
            if (bottomPoints[0].X > bottomPoints[bottomPoints.Count - 1].X)
                bottomPoints.Reverse();
            if (topPoints2[0].X > topPoints2[topPoints2.Count - 1].X)
                topPoints2.Reverse();
            if (bottomPoints2[0].X > bottomPoints2[bottomPoints2.Count - 1].X)
                bottomPoints2.Reverse();

            // Shifts every point of a curve by the same amount so that its first point lands on
            // topY or bottomY while its shape is kept. For example, topY 300 and a first point at
            // Y 280 give offset 20, so a point at Y 250 moves to 270.
            double offset = topY - topPoints[0].Y;

            List<Point> temp = new List<Point>();
            foreach (Point p in topPoints)
                temp.Add(new Point(p.X, p.Y + offset));
            topPoints = temp;
            offset = topY - topPoints2[0].Y;
            temp = new List<Point>();
            foreach (Point p in topPoints2)
                temp.Add(new Point(p.X, p.Y + offset));
            topPoints2 = temp;
            offset = bottomY - bottomPoints[0].Y;
            temp = new List<Point>();
            foreach (Point p in bottomPoints)
                temp.Add(new Point(p.X, p.Y + offset));
            bottomPoints = temp;
            offset = bottomY - bottomPoints2[0].Y;
            temp = new List<Point>();
            foreach (Point p in bottomPoints2)
                temp.Add(new Point(p.X, p.Y + offset));
            bottomPoints2 = temp;

            this.topGuidePathPoints.Add(topPoints);
            this.bottomGuidePathPoints.Add(bottomPoints);

            this.topGuidePathPoints.Add(topPoints2);
            this.bottomGuidePathPoints.Add(bottomPoints2);

            // Line i is interpolated i/lineCount of the way between the two guides for each guide
            // pair; with lineCount 5 that gives fractions 0, 0.2, 0.4, 0.6 and 0.8. Its points
            // are guideSteps + 1 evenly spaced places along its first guide curve, each tweened
            // toward the same place on its second by how far along it is, so the line starts on
            // the first pair's shape and ends on the second's. Every line has the same count.
            double guideSteps = 200;
            for (int i = 0; i < lineCount; i++)
            {
                RibbonLine ribbonLine = new RibbonLine();
                List<PathGeometry> guideCurves = new List<PathGeometry>();
                for (int j = 0; j < this.topGuidePathPoints.Count; j++)
                {
                    List<Point> pathPoints = AnimationUtilities.TweenPoints(this.topGuidePathPoints[j], this.bottomGuidePathPoints[j], i, lineCount);
                    ribbonLine.guidePathPoints.Add(pathPoints);
                    // The interpolated points become a poly-Bezier curve starting at the first
                    // point; the loop below samples it by length, not by point index.
                    guideCurves.Add(new PathGeometry(new PathFigure[] { new PathFigure(pathPoints[0], new PathSegment[] { new PolyBezierSegment(pathPoints.Skip(1), true) }, false) }));
                }
                for (int s = 0; s <= guideSteps; s++)
                {
                    Point p1, p2, tangent;
                    // Both curves are sampled at the same fraction of their own length, s / 200,
                    // so point s pairs places that are the same share of the way along each curve.
                    guideCurves[currentGuide].GetPointAtFractionLength(s / guideSteps, out p1, out tangent);
                    guideCurves[nextGuide].GetPointAtFractionLength(s / guideSteps, out p2, out tangent);
                    ribbonLine.points.Add(AnimationUtilities.TweenPoint(p1, p2, s, guideSteps));
                }
                ribbonLines.Add(ribbonLine);
            }            
        }

        public override void UpdateSprite()
        {
            PathSprite sprite = (PathSprite)this.Sprite;
            Path path;

            int count = 0;
            foreach (RibbonLine ribbonLine in ribbonLines)
            {
                // Line paths are added to the parent's canvas, not to the sprite's own element, so
                // ClearCanvas has to remove them separately.
                if (ribbonLine.path == null)
                {
                    ribbonLine.path = new Path();
                    sprite.Parent.CanvasElement.Children.Add(ribbonLine.path);
                }

                path = ribbonLine.path;
                // The style is applied again to every line on each frame, so a style change shows
                // on the next update; with no style, the lines keep their last stroke.
                if (sprite.CurrentStyle != null)
                {
                    path.Stroke = new SolidColorBrush(sprite.CurrentStyle.Color);
                    path.StrokeThickness = sprite.CurrentStyle.Stroke;
                }

                PathGeometry pathGeometry = new PathGeometry();
                PathFigure pathFigure = new PathFigure();
                pathFigure.StartPoint = new Point(ribbonLine.points[0].X, ribbonLine.points[0].Y);

                // Rebuilds the whole polyline from the start on every frame. At curStep 2 this
                // draws one segment, and at curStep 201 it draws all 200 segments up to point 200.
                for (int j = 1; j < this.curStep; j++)
                {
                    LineSegment lineSegment = new LineSegment(ribbonLine.points[j], true);
                    pathFigure.Segments.Add(lineSegment);
                }
                pathGeometry.Figures.Add(pathFigure);
                path.Data = pathGeometry;
                count++;
            }

            if (sprite.CanvasElement == null)
            {
                path = new Path();
                sprite.CanvasElement = path;
               sprite.Parent.CanvasElement.Children.Add(path);
            }
            else
            {
                path = (Path)sprite.CanvasElement;
            }

            if (sprite.CurrentStyle != null)
            {
                path.Stroke = new SolidColorBrush(sprite.CurrentStyle.Color);
                path.StrokeThickness = sprite.CurrentStyle.Stroke;
            }

            List<Point> midPoints = new List<Point>();
            // The tip of the middle line (index 2) sets the X position of every mark in the head;
            // the fixed indices 0 to 4 below need at least five lines, which lineCount 5 provides.
            Point p = ribbonLines[2].points[curStep - 1];
            PathGeometry pathGeometry2 = new PathGeometry();
            // Read in start/end pairs: two strokes from 100 px ahead of the tip back to 50 px
            // ahead and 50 px above or below form a chevron pointing right.
            midPoints.Add(new Point(p.X + 100, p.Y));
            midPoints.Add(new Point(p.X + 50, p.Y - 50));
            midPoints.Add(new Point(p.X + 100, p.Y));
            midPoints.Add(new Point(p.X + 50, p.Y + 50));

            for (int i = 0; i < midPoints.Count; i += 2)
            {
                PathFigure pathFigure = new PathFigure();
                pathFigure.StartPoint = midPoints[i];
                LineSegment lineSegment = new LineSegment(midPoints[i + 1], true);
                pathFigure.Segments.Add(lineSegment);
                pathGeometry2.Figures.Add(pathFigure);
            }

            Point p0 = new Point(p.X + 50, ribbonLines[0].points[curStep - 1].Y - 10);
            Point p1 = new Point(p.X + 70, ribbonLines[0].points[curStep - 1].Y - 10);

            PathFigure tailFigure = new PathFigure();
            tailFigure.StartPoint = p0;
            LineSegment tailSegment = new LineSegment(p1, true);
            tailFigure.Segments.Add(tailSegment);
            pathGeometry2.Figures.Add(tailFigure);

            // Tail strokes start at the tip's X, one for each line at that line's current height.
            // Their lengths are 80, 90, 100, 90 and 80, so the middle one is longest and meets the
            // chevron's point at X + 100.
            p0 = new Point(p.X, ribbonLines[0].points[curStep - 1].Y);
            p1 = new Point(p.X + 80, ribbonLines[0].points[curStep - 1].Y);
            tailFigure = new PathFigure();
            tailFigure.StartPoint = p0;
            tailSegment = new LineSegment(p1, true);
            tailFigure.Segments.Add(tailSegment);
            pathGeometry2.Figures.Add(tailFigure);

            p0 = new Point(p.X, ribbonLines[1].points[curStep - 1].Y);
            p1 = new Point(p.X + 90, ribbonLines[1].points[curStep - 1].Y);
            tailFigure = new PathFigure();
            tailFigure.StartPoint = p0;
            tailSegment = new LineSegment(p1, true);
            tailFigure.Segments.Add(tailSegment);
            pathGeometry2.Figures.Add(tailFigure);

            p0 = new Point(p.X, ribbonLines[2].points[curStep - 1].Y);
            p1 = new Point(p.X + 100, ribbonLines[2].points[curStep - 1].Y);
            tailFigure = new PathFigure();
            tailFigure.StartPoint = p0;
            tailSegment = new LineSegment(p1, true);
            tailFigure.Segments.Add(tailSegment);
            pathGeometry2.Figures.Add(tailFigure);

            p0 = new Point(p.X, ribbonLines[3].points[curStep - 1].Y);
            p1 = new Point(p.X + 90, ribbonLines[3].points[curStep - 1].Y);
            tailFigure = new PathFigure();
            tailFigure.StartPoint = p0;
            tailSegment = new LineSegment(p1, true);
            tailFigure.Segments.Add(tailSegment);
            pathGeometry2.Figures.Add(tailFigure);

            p0 = new Point(p.X, ribbonLines[4].points[curStep - 1].Y);
            p1 = new Point(p.X + 80, ribbonLines[4].points[curStep - 1].Y);
            tailFigure = new PathFigure();
            tailFigure.StartPoint = p0;
            tailSegment = new LineSegment(p1, true);
            tailFigure.Segments.Add(tailSegment);
            pathGeometry2.Figures.Add(tailFigure);


            p0 = new Point(p.X + 50, ribbonLines[4].points[curStep - 1].Y + 10);
            p1 = new Point(p.X + 70, ribbonLines[4].points[curStep - 1].Y + 10);
            tailFigure = new PathFigure();
            tailFigure.StartPoint = p0;
            tailSegment = new LineSegment(p1, true);
            tailFigure.Segments.Add(tailSegment);
            pathGeometry2.Figures.Add(tailFigure);

            path.Data = pathGeometry2;
            // Holds at the last point; all lines have the same number of points.
            if (curStep < ribbonLines[2].points.Count)
                curStep++;
        }

        /// <summary>
        /// Setting curStep back to 2 makes the next UpdateSprite redraw every line from its first
        /// segment; the precomputed points are kept.
        /// </summary>
        public override void Stop()
        {
            currentGuide = 0;
            nextGuide = 1;
            curStep = 2;
            base.Stop();
        }

        /// <summary>
        /// Setting each path to null makes UpdateSprite create and add a new one on the next frame;
        /// the sprite's own head element is not removed here.
        /// </summary>
        public override void ClearCanvas(Canvas canvas)
        {
            foreach (RibbonLine ribbonLine in ribbonLines)
            {
                if (ribbonLine.path != null)
                {
                    canvas.Children.Remove(ribbonLine.path);
                    ribbonLine.path = null;
                }
            }
        }
    }
}
