/*
 * Animates a set of horizontal wave lines that grow left to right across the stage, with an arrow
 * head at the tip of the middle line, and then erase from the left. The constructor parses the
 * arguments and, through SetupFlattenedGeometry, computes once for each WaveLine a dense list of
 * points along a flattened Bezier wave. Each UpdateSprite call draws a leading or trailing part of
 * those points, chosen by curDirection and curStep, and advances curStep by one. curDirection goes
 * from drawing (1) to erasing (-1) to done (0) each time the middle line's current point reaches
 * Stage.STAGE_WIDTH. Stop returns it to drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PelvaTix
{
    class WaveArrowBehavior : SpriteBehavior
    {
        #region Properties

        private double startY;
        private double spacing;

        /// <summary>
        /// Kept as a double, so the constructor's loop makes ceil(Count) lines; for example, Count
        /// 2.5 gives three lines and Count 0 gives none.
        /// </summary>
        private double lineCount;
        private double frequency;
        private double height;
        private double speed;
        /// <summary>
        /// Number of subdivisions between each pair of flattened points; SetupFlattenedGeometry
        /// adds segsteps + 1 points for each pair.
        /// </summary>
        private double segsteps;

        private List<WaveLine> WaveLines = new List<WaveLine>();

        /// <summary>
        /// Phase of the animation: 1 draws the lines in, -1 erases them, and 0 means finished,
        /// which only clears the wave paths.
        /// </summary>
        private int curDirection = 1;
        /// <summary>
        /// One-based count of frames in the current phase; while drawing, it is the number of
        /// precomputed points rendered.
        /// </summary>
        private int curStep = 1;

        /// <summary>
        /// Multiplier on curStep while erasing; with 1.5, frame 10 drops the first 15 points.
        /// </summary>
        private double undrawSpeed = 1.5;

        #endregion Properties

        #region Constructor

        public WaveArrowBehavior(string id, Sprite sprite, Dictionary<string, string> args)
        {
            BehaviorType = Type.WaveArrowBehavior;
            ID = id;
            Sprite = sprite;
            Arguments = args;

            // A missing key or an unparsable number is rethrown as an ArgumentException that
            // carries this behavior's id; only UndrawSpeed is optional.
            try {
                this.startY = double.Parse(args["Top"]);
                this.spacing = double.Parse(args["Spacing"]);
                this.lineCount = double.Parse(args["Count"]);
                this.frequency = double.Parse(args["WaveFrequency"]);
                // A wave needs a width; with 0 the drawing loop would never end.
                if (this.frequency == 0)
                    throw new ArgumentOutOfRangeException("WaveFrequency");
                this.height = double.Parse(args["WaveHeight"]);
                this.speed = double.Parse(args["Speed"]);
                this.segsteps = double.Parse(args["Steps"]);
                if (args.ContainsKey("UndrawSpeed")) {
                    this.undrawSpeed = double.Parse(args["UndrawSpeed"]);
                }
            } catch(Exception e) {
                throw new ArgumentException("Behavior " + id + ": " + e.Message, e);
            }

            // Each line copies the shared wave settings and is offset vertically; Top 100 and
            // Spacing 20 give lines at 100, 120 and 140. Its points are computed once here, not on
            // every frame.
            for (int i = 0; i < lineCount; i++)
            {
                WaveLine wl = new WaveLine();
                wl.startX = 0;
                wl.startY = startY + i * spacing;
                wl.frequency = this.frequency;
                wl.height = this.height;
                wl.length = Stage.STAGE_WIDTH;
                wl.speed = this.speed;

                WaveLines.Add(wl);
                SetupFlattenedGeometry(wl);
            }
        }

        #endregion Constructor

        /// <summary>
        /// Fills wl.points by laying out anchor points, joining them with Bezier curves, flattening
        /// those curves to polylines and subdividing them, so UpdateSprite can reveal the wave one
        /// small point at a time.
        /// </summary>
        private void SetupFlattenedGeometry(WaveLine wl)
        {
            PathSprite sp = (PathSprite)Sprite;

            List<Point> points = new List<Point>();

            // create waveform as a set of curves.
            double x1 = wl.startX + (sp.TimeTick * wl.speed) - (wl.frequency * Math.Floor((sp.TimeTick * wl.speed) / wl.frequency));
            double y1 = wl.startY;

            points.Add(new Point(x1, y1));

            // Each pass adds four anchors and advances x by one frequency: a crest pair at +f/4
            // and +f/2, then a pair back on startY at +3f/4 and +f. With length 1920 and frequency
            // 100, that is 22 passes and 89 points.
            for (int step = 0; step < Math.Ceiling(wl.length / wl.frequency) + 2; step++)
            {
                double circleCurve = wl.frequency / 4;

                double xcurve1 = points[points.Count - 1].X + circleCurve;
                // Uses points[0].Y, which is always startY, so every crest is offset by height
                // from the baseline; a positive height is drawn lower, because WPF y grows
                // downward.
                double ycurve1 = points[0].Y + (wl.height);

                // Computed from the same last point as xcurve1, before either point is added, so
                // it lands at +f/2 rather than +3f/4.
                double xcurve2 = points[points.Count - 1].X + (wl.frequency / 2);
                double ycurve2 = points[0].Y + (wl.height);

                points.Add(new Point(xcurve1, ycurve1));
                points.Add(new Point(xcurve2, ycurve2));

                double xcurve3 = points[points.Count - 1].X + circleCurve;
                double ycurve3 = wl.startY;
                double xcurve4 = points[points.Count - 1].X + (wl.frequency / 2);
                double ycurve4 = wl.startY;

                points.Add(new Point(xcurve3, ycurve3));
                points.Add(new Point(xcurve4, ycurve4));
            }

            PathGeometry pathGeometry = new PathGeometry();
            PathFigure pathFigure = new PathFigure();
            pathFigure.StartPoint = points[0];

            // Each odd j and the point after it give one cubic segment ending at points[j + 1].
            // The first control point is points[j - 1] shifted by points[j + 1] - points[j], so
            // (0,0), (25,h), (50,h) yields the control point (25,0). Coordinates are truncated to
            // int.
            for (int j = 1; j < points.Count - 1; j = j + 2)
            {
                Point BezierControlPoint1 = new Point((int)(points[j - 1].X - (points[j].X - points[j + 1].X)), (int)(points[j - 1].Y - (points[j].Y - points[j + 1].Y)));
                Point BezierControlPoint2 = new Point((int)points[j].X, (int)points[j].Y);
                Point BezierControlPoint3 = new Point((int)points[j + 1].X, (int)points[j + 1].Y);
                BezierSegment bezierSegment = new BezierSegment(BezierControlPoint1, BezierControlPoint2, BezierControlPoint3, true);
                pathFigure.Segments.Add(bezierSegment);
            }

            pathGeometry.Figures.Add(pathFigure);
            // Flattening with an absolute tolerance of 10 replaces the curves with polylines that
            // stay within 10 units of them.
            PathGeometry wavePath = pathGeometry.GetFlattenedPathGeometry(10, ToleranceType.Absolute);

            // break path into small steps
            foreach (PathFigure fig in wavePath.Figures)
            {
                foreach (PathSegment seg in fig.Segments)
                {
                    PolyLineSegment linesegment = seg as PolyLineSegment;
                    if (linesegment != null)
                    {
                        // Starts at 1 so each point pairs with the one before it. For each pair, k
                        // runs from 0 through segsteps inclusive, so Steps 4 adds five points, and
                        // the shared end of one pair repeats as the start of the next.
                        for (int i = 1; i < linesegment.Points.Count; i++ )
                        {
                            Point p1 = linesegment.Points[i - 1];
                            Point p2 = linesegment.Points[i];
                            for (int k = 0; k <= segsteps; k++)
                            {
                                double x = AnimationUtilities.Tween(k, p1.X, p2.X, segsteps);
                                double y = AnimationUtilities.Tween(k, p1.Y, p2.Y, segsteps);
                                Point pnew = new Point(x, y);
                                wl.points.Add(pnew);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called once per frame. When finished, it only clears. Otherwise it rebuilds every line's
        /// path and, while drawing, the arrow head; then it tests for the stage edge and advances
        /// curStep.
        /// </summary>
        public override void UpdateSprite()
        {
            PathSprite sp = (PathSprite)Sprite;

            if( curDirection == 0 )
            {
                // ClearCanvas removes only the wave line paths, and it repeats on every later call
                // until Stop.
                ClearCanvas(sp.Parent.CanvasElement);
                return;
            }


            int linesDrawn = 0;
            foreach(WaveLine wl in WaveLines)
            {
                // create WaveLines path if not created yet
                if (wl.path == null)
                {
                    wl.path = new Path();
                    sp.Parent.CanvasElement.Children.Add(wl.path);
                }

                Path path = wl.path;

                // style path
                if (sp.CurrentStyle != null)
                {
                    path.Stroke = new SolidColorBrush(sp.CurrentStyle.Color);
                    path.StrokeThickness = sp.CurrentStyle.Stroke;
                }

                PathGeometry pathGeometry = new PathGeometry();
                PathFigure pathFigure = new PathFigure();

                // Drawing phase: a polyline from the line's start through the first curStep
                // points, growing by one point per frame.
                if( curDirection == 1 )
                {
                    pathFigure.StartPoint = new Point(wl.startX, wl.startY);
                    for (int j = 0; j < curStep; j++)
                    {
                        LineSegment lineSegment = new LineSegment(wl.points[j], true);
                        pathFigure.Segments.Add(lineSegment);
                    }
                }
                else
                {
                    // Erase phase: skips the first curStep * undrawSpeed points, truncated. Once
                    // that count passes the end of the list, the figure stays empty and the path
                    // shows nothing.
                    int step = (int) ((float) curStep * undrawSpeed);
                    if (step < wl.points.Count)
                    {
                        pathFigure.StartPoint = wl.points[step];
                        for (int j = step; j < wl.points.Count; j++)
                        {
                            LineSegment lineSegment = new LineSegment(wl.points[j], true);
                            pathFigure.Segments.Add(lineSegment);
                        }
                    }
                }

                pathGeometry.Figures.Add(pathFigure);
                path.Data = pathGeometry;

                linesDrawn++;
            }

            // draw arrow at head
            if (curDirection > 0)
            {
                Path path;

                // create Head path if not created yet
                if (sp.CanvasElement == null)
                {
                    path = new Path();
                    sp.CanvasElement = path;
                    sp.Parent.CanvasElement.Children.Add(path);
                } else {
                    path = (Path) sp.CanvasElement;
                }

                // style path
                if (sp.CurrentStyle != null)
                {
                    path.Stroke = new SolidColorBrush(sp.CurrentStyle.Color);
                    path.StrokeThickness = sp.CurrentStyle.Stroke;
                }

                // create arrow head
                List<Point> points = new List<Point>();
                Point headPoint = WaveLines[WaveLines.Count / 2].points[curStep - 1];

                // Two strokes from the tip (x + 40, y) back to (x - 10, y ∓ 50) form the chevron.
                points.Add(new Point(headPoint.X + 40, headPoint.Y));
                points.Add(new Point(headPoint.X - 10, headPoint.Y - 50));

                points.Add(new Point(headPoint.X + 40, headPoint.Y));
                points.Add(new Point(headPoint.X - 10, headPoint.Y + 50));

                // Adds four mirrored pairs of horizontal strokes starting at x, of lengths 10, 20,
                // 30 and 40 at offsets ±30, ±20, ±10 and 0, for 20 points in all.
                for (int i = 0; i < 4; i++)
                {
                    points.Add(new Point(headPoint.X + ((i + 1) * 10), headPoint.Y - (30 - (i * 10))));
                    points.Add(new Point(headPoint.X, headPoint.Y - (30 - (i * 10))));

                    points.Add(new Point(headPoint.X + ((i + 1) * 10), headPoint.Y + (30 - (i * 10))));
                    points.Add(new Point(headPoint.X, headPoint.Y + (30 - (i * 10))));
                }

                PathGeometry pathGeometry = new PathGeometry();

                // Each consecutive pair of points becomes its own open figure, so the strokes are
                // not joined to each other.
                for (int i = 0; i < points.Count; i = i + 2)
                {
                    PathFigure pathFigure = new PathFigure();
                    pathFigure.StartPoint = points[i];
                    LineSegment lineSegment = new LineSegment(points[i + 1], true);
                    pathFigure.Segments.Add(lineSegment);
                    pathGeometry.Figures.Add(pathFigure);
                }

                path.Data = pathGeometry;

            }

            // stop animation when reaching the right side of the stage
            if (WaveLines[WaveLines.Count / 2].points[curStep-1].X >= Stage.STAGE_WIDTH)
            {
                if (curDirection > 0)
                {
                    // Reset to 1 and then incremented below, so the next phase starts at curStep
                    // 2.
                    curStep = 1;
                    curDirection = -1;
                } else {
                    curStep = 1;
                    curDirection = 0;
                }
            }

            curStep++;

        }

        

        public override void ClearCanvas(Canvas canvas)
        {
            foreach (WaveLine wl in WaveLines)
            {
                if( wl.path != null )
                {
                    canvas.Children.Remove(wl.path);
                    wl.path = null;
                }
            }
        }

        /// <summary>
        /// Restarts the drawing phase from the first point; existing paths stay on the canvas and
        /// the next UpdateSprite reuses them.
        /// </summary>
        public override void Stop()
        {
            curStep = 1;
            curDirection = 1;
        }

        #region WaveLines

        /// <summary>
        /// One line's settings, its precomputed points, and a Path that UpdateSprite creates on
        /// first use.
        /// </summary>
        public class WaveLine
        {
            public double startX;
            public double startY;
            public double frequency;
            public double height;
            public double length;
            public double speed;
            public System.Windows.Shapes.Path path;

            public List<Point> points = new List<Point>();
        }

        #endregion WaveLines

    }
}
