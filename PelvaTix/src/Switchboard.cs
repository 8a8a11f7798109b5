/*
 * Two frame-driven canvas animations, each advanced by UpdateSprite on every call.
 * MouseStringBehavior keeps three wavy Bezier strokes on the sprite's parent canvas. The strokes
 * travel sideways while fading in and then out. At zero opacity they draw fresh random size,
 * speed, position and a sound, then fade in again. GeoLineBehavior loads locations from XML and
 * precomputes, for each one, a curved route to a fixed point in both directions. When a Kinect
 * zone's clock is running over a location's x, it reveals one such route point by point, lights
 * its circle and fades both out. ClearCanvas removes the strokes in the first class and only hides
 * the paths in the second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Controls;
using System.Xml.Linq;
using Microsoft.Kinect;
using Microsoft.Win32.SafeHandles;

using PelvaTix;

namespace PelvaTix
{
    /// <summary>
    /// Every call rebuilds all three wave shapes from the fields below and moves one fade cycle
    /// shared by the three paths: opacityDir 1 fades in, any other value fades out.
    /// </summary>
    class MouseStringBehavior : SpriteBehavior
    {
        /// <summary>
        /// Wave origin minus the distance already travelled: drawing adds TimeTick * speed back, so
        /// at the reset tick the wave starts at myRX and then moves speed units per tick.
        /// </summary>
        public double startX;
        public double startXW2;
        public double startY;
        public double startYW2;
        /// <summary>
        /// Span to cover; the drawing loop emits ceil(length / frequency) + 2 wavelengths, so the
        /// curve always runs past it.
        /// </summary>
        public double length = Stage.STAGE_WIDTH;
        public double lengthW2 = Stage.STAGE_WIDTH;
        /// <summary>
        /// Wavelength in canvas units; each pass of a drawing loop advances x by one frequency.
        /// </summary>
        public double frequency;
        /// <summary>
        /// Offset of the crest points from the baseline startY; heightW2 plays the same role for
        /// pathW2.
        /// </summary>
        public double height;
        public double heightW2;
        public double speed;
        public double speed2;
        /// <summary>
        /// Starts at 0, so the very first frame pushes opacity below zero and runs the reset branch
        /// at once.
        /// </summary>
        public double opacityDir;
        /// <summary>
        /// path is the main wave, pathR a copy shifted right by myRRXD with a wider swing, and
        /// pathW2 a second wave 1000 units behind with its own height and speed2. All are null
        /// until UpdateSprite adds them to the parent canvas.
        /// </summary>
        public Path path;
        public Path pathR;
        public Path pathW2;
        /// <summary>
        /// Number of the StringsMouseAudio sprite played last, used to avoid the same one twice in
        /// a row.
        /// </summary>
        public double curSound = 1;
        public double myRY;
        public double myRX = 0;
        /// <summary>
        /// Per-cycle random offsets: myRRD and myRW2D widen the swing of pathR and pathW2, while
        /// myRRXD and myRW2XD shift them along x.
        /// </summary>
        public double myRRD = 0;
        public double myRRXD = 0;
        public double myRW2D = 0;
        public double myRW2XD = 0;

        /// <summary>
        /// A missing key or unparsable number among WaveFrequency, MaxHeight and TravelSpeed is
        /// rethrown as an ArgumentException that names the behavior id and keeps the original as
        /// inner exception.
        /// </summary>
        public MouseStringBehavior(string id, Sprite sprite, Dictionary<string, string> args)
        {
            BehaviorType = Type.MouseStringBehavior;
            ID = id;
            Sprite = sprite;
            Arguments = args;
            opacityDir = 0;

            try
            {
                Random ran = new Random();
                // Next's upper bound is exclusive, so startY lands in 100..979.
                myRY = ran.Next(100, 980);
                startY = myRY;
                frequency = Double.Parse(args["WaveFrequency"]);
                // A wave needs a width; with 0 the drawing loop would never end.
                if (frequency == 0)
                    throw new ArgumentOutOfRangeException("WaveFrequency");
                height = Double.Parse(args["MaxHeight"]);
                speed = Double.Parse(args["TravelSpeed"]);
                // Overrides the Stage.STAGE_WIDTH initializer for the first cycle.
                length = 1000;

                startX = 0;
            }
            catch (Exception e)
            {
                throw new ArgumentException("Behavior " + id + ": " + e.Message, e);
            }
        }

        /// <summary>
        /// Any exception in the body is swallowed, so a failing frame keeps whatever it had already
        /// changed and draws nothing more.
        /// </summary>
        public override void UpdateSprite()
        {
            PathSprite pathSprite = (PathSprite)Sprite;
            try
            {
                // Paths are created lazily at zero opacity; ClearCanvas sets them back to null so
                // they are rebuilt here.
                if (path == null)
                {
                    path = new Path();
                    pathSprite.Parent.CanvasElement.Children.Add(path);
                    path.Opacity = 0;
                }
                Path path1 = path;

                if (pathW2 == null)
                {

                    pathW2 = new Path();
                    pathSprite.Parent.CanvasElement.Children.Add(pathW2);
                    pathW2.Opacity = 0;
                }
                Path path2 = pathW2;

                if (pathR == null)
                {

                    pathR = new Path();
                    pathSprite.Parent.CanvasElement.Children.Add(pathR);
                    pathR.Opacity = 0;
                }
                Path path3 = pathR;

                // Fading in grows the main crest by 1.8 per frame, shrinks pathW2's by 0.8 and
                // lifts the baseline 0.4; fading out reverses these. One direction takes about 100
                // frames at 0.01 opacity each. speed2 rises in both directions.
                if (opacityDir == 1)
                {
                    path1.Opacity += .01;
                    path3.Opacity += .01;
                    path2.Opacity += .01;
                    height += 1.8;
                    heightW2 -= .8;
                    speed2 += .01;
                    startY -= .4;
                }
                else
                {
                    path1.Opacity -= .01;
                    path3.Opacity -= .01;
                    path2.Opacity -= .01;
                    height -= 1.8;
                    heightW2 += .8;
                    speed2 += .01;
                    startY += .4;
                }

                // At full opacity the direction flips, so fading out starts on the next frame.
                if (path1.Opacity >= 1)
                {
                    opacityDir = 0;
                }

                // At zero opacity the cycle restarts: a sound may play, every wave parameter is
                // re-drawn at random, and fade-in begins on the next frame.
                if (path1.Opacity <= 0)
                {
                    Random r = new Random();
                    // rr is 1..4. If it matches curSound it is bumped by one, wrapping past 5 to
                    // 1, and that sprite plays instead.
                    double rr = r.Next(1, 5);
                    AudioSprite audioSprite = (AudioSprite)pathSprite.Stage.FindSprite("StringsMouseAudio" + rr);
                    if (audioSprite != null && audioSprite.hasPlayed == false)
                    {
                        if (curSound == rr)
                        {
                            rr++;
                            if (rr > 5)
                                rr = 1;

                            audioSprite = (AudioSprite)pathSprite.Stage.FindSprite("StringsMouseAudio" + rr);
                            audioSprite.Play();
                            curSound = rr;
                        }
                        else
                        {
                            audioSprite.Play();
                            curSound = rr;
                        }
                    }

                    Random rrr = new Random();
                    myRY = rrr.Next(100, 900);
                    // The baseline comes from rr after any bump, e.g. rr 3 gives 450; both waves
                    // share it.
                    startY = rr * 150;

                    Random rr3 = new Random();
                    rr3.Next(100, 900);
                    startYW2 = rr * 150;

                    opacityDir = 1;

                    Random rr2 = new Random();
                    // Next(5, 7) yields 5 or 6; speed2 starts equal to speed and then creeps up
                    // 0.01 per frame.
                    double rrr2 = rr2.Next(5, 7);
                    speed = rrr2;

                    rr2.Next(11, 12);
                    speed2 = rrr2;

                    Random l = new Random();
                    // Next with equal bounds returns that bound, so length and lengthW2 are always
                    // 300.
                    double ll = l.Next(300, 300);
                    length = ll;

                    Random l2 = new Random();
                    lengthW2 = l2.Next(300, 300);

                    Random rrx = new Random();
                    // myRX is in -500..499 and is then moved left by length, e.g. 200 - 300 =
                    // -100.
                    myRX = rrx.Next(-500, 500);
                    myRX -= ll;
                    // Subtracting TimeTick * speed cancels the term added when drawing, so this
                    // frame the wave starts at myRX however long the sprite has run.
                    startX = myRX - (pathSprite.TimeTick * speed);
                    startXW2 = myRX - (pathSprite.TimeTick * speed2);

                    Random h = new Random();
                    // height 15..59, heightW2 60..149, frequency 300..699; myRRXD is always 220
                    // and myRW2XD always 1000.
                    height = h.Next(15, 60);

                    Random h2 = new Random();
                    heightW2 = h2.Next(60, 150);

                    Random f = new Random();
                    frequency = f.Next(300, 700);

                    Random rrd = new Random();
                    myRRD = rrd.Next(-60, 60);

                    Random rrxd = new Random();
                    myRRXD = rrxd.Next(220, 220);

                    Random rw2d = new Random();
                    myRW2D = rw2d.Next(-120, 120);

                    Random rw2xd = new Random();
                    myRW2XD = rw2xd.Next(1000, 1000);
                }
                // Diagonal gradients that go transparent at both ends: lgb peaks white at 0.85,
                // lgb2 runs through red to white, and lgb3 stays white from 0.35 to 0.65.
                LinearGradientBrush lgb = new LinearGradientBrush();
                lgb.StartPoint = new Point(1, 0);
                lgb.EndPoint = new Point(0, 1);
                lgb.GradientStops.Add(new GradientStop(Color.FromArgb(0, 150, 150, 150), 0));
                lgb.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 255, 255), .85));
                lgb.GradientStops.Add(new GradientStop(Color.FromArgb(0, 150, 150, 150), 1));

                LinearGradientBrush lgb2 = new LinearGradientBrush();
                lgb2.StartPoint = new Point(1, 0);
                lgb2.EndPoint = new Point(0, 1);
                lgb2.GradientStops.Add(new GradientStop(Color.FromArgb(0, 150, 0, 0), 0));
                lgb2.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 0, 0), .15));
                lgb2.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 255, 255), .65));
                lgb2.GradientStops.Add(new GradientStop(Color.FromArgb(0, 0, 0, 0), 1));

                LinearGradientBrush lgb3 = new LinearGradientBrush();
                lgb3.StartPoint = new Point(1, 0);
                lgb3.EndPoint = new Point(0, 1);
                lgb3.GradientStops.Add(new GradientStop(Color.FromArgb(0, 150, 150, 150), 0));
                lgb3.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 255, 255), .35));
                lgb3.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 255, 255), .65));
                lgb3.GradientStops.Add(new GradientStop(Color.FromArgb(0, 150, 150, 150), 1));
                
                // The main stroke is set only when the sprite has a current style; a fresh Path
                // has no stroke and stays invisible.
                if (pathSprite.CurrentStyle != null)
                {
                    path1.Stroke = lgb;
                    path1.StrokeThickness = pathSprite.CurrentStyle.Stroke;
                }
                path3.Stroke = lgb2;
                path3.StrokeThickness = 4;

                path2.Stroke = lgb3;
                path2.StrokeThickness = 4;

                // Each pass appends four points, one wavelength long: two crest points at a
                // quarter and a half wavelength, then two baseline points at three quarters and a
                // full one. Example: start (0, 450), frequency 400, height 30 gives (100,480),
                // (200,480), (300,450), (400,450). Length 300 means ceil(0.75) + 2 = 3 passes, 13
                // points.
                List<Point> points = new List<Point>();
                double x = startX  + (pathSprite.TimeTick * speed);
                double y = startY;

                points.Add(new Point(x, y));
                for (int i = 0; i < Math.Ceiling((length / frequency)) + 2; i++)
                {
                    double x2 = (frequency / 4.0);
                    double x3 = points[points.Count - 1].X + x2;
                    double y4 = points[0].Y + height;
                    double x4 = points[points.Count - 1].X + frequency / 2.0;
                    double y1 = points[0].Y + height;
                    points.Add(new Point(x3, y4));
                    points.Add(new Point(x4, y1));

                    double x5 = points[points.Count - 1].X + x2;
                    double y5 = startY;
                    double ss = points[points.Count - 1].X + frequency / 2.0;
                    double ss2 = startY;
                    points.Add(new Point(x5, y5));
                    points.Add(new Point(ss, ss2));
                }

                PathGeometry pathGeo = new PathGeometry();
                PathFigure pathFig = new PathFigure();
                pathFig.StartPoint = points[0];
                // Each segment runs from points[j-1] to points[j+1]. Its second control is
                // points[j]; its first is points[j-1] shifted by points[j+1] - points[j]. The
                // result is an S-shaped half wave. In the example, (0,450) to (200,480) gets
                // controls (100,450) and (100,480); 13 points give six segments, truncated to
                // whole numbers.
                for (int j = 1; j < points.Count - 1; j += 2) //Beziers require 3 points
                {
                    Point cntrl1 = new Point((int)(points[j - 1].X-(points[j].X - points[j +1].X)),
                       (int)(points[j - 1].Y - (points[j].Y - points[j +1].Y)));
                    Point cntrl2 = new Point((int)(points[j].X), (int)(points[j].Y));
                    Point anchor = new Point((int)(points[j + 1].X), (int)(points[j + 1].Y));
                                      
                    BezierSegment mySegment = new BezierSegment(cntrl1, cntrl2, anchor, true);
                    pathFig.Segments.Add(mySegment);
                }
                pathGeo.Figures.Add(pathFig);

                path1.Data = pathGeo;

                List<Point> pointsR = new List<Point>();
                // pathR's crest is pushed out by myRRD and its baseline the other way, so its
                // swing is height + 2 * myRRD; a negative myRRD narrows or inverts it.
                double xR = startX + (pathSprite.TimeTick * speed) + myRRXD;
                double yR = startY;

                pointsR.Add(new Point(xR, yR));
                for (int o = 0; o < Math.Ceiling(length / frequency) + 2; o++)
                {
                    double x2 = (frequency / 4.0);
                    double x3 = pointsR[pointsR.Count - 1].X + x2;
                    double y4 = pointsR[0].Y + height + myRRD;
                    double x4 = pointsR[pointsR.Count - 1].X + frequency / 2.0;
                    double y1 = pointsR[0].Y + height + myRRD;
                    pointsR.Add(new Point(x3, y4));
                    pointsR.Add(new Point(x4, y1));

                    double x5 = pointsR[pointsR.Count - 1].X + x2;
                    double y5 = startY - myRRD;
                    double ss = pointsR[pointsR.Count - 1].X + frequency / 2.0;
                    double ss2 = startY - myRRD;
                    pointsR.Add(new Point(x5, y5));
                    pointsR.Add(new Point(ss, ss2));
                }

                PathGeometry pathGeoR = new PathGeometry();
                PathFigure pathFigR = new PathFigure();
                pathFigR.StartPoint = pointsR[0];
                for (int io = 1; io < pointsR.Count - 1; io += 2) //Beziers require 3 points
                {
                    Point cntrl1 = new Point((int)(pointsR[io - 1].X - (pointsR[io].X - pointsR[io + 1].X)),
                       (int)(pointsR[io - 1].Y - (pointsR[io].Y - pointsR[io + 1].Y)));
                    Point cntrl2 = new Point((int)(pointsR[io].X), (int)(pointsR[io].Y));
                    Point anchor = new Point((int)(pointsR[io + 1].X), (int)(pointsR[io + 1].Y));

                    BezierSegment mySegment = new BezierSegment(cntrl1, cntrl2, anchor, true);
                    pathFigR.Segments.Add(mySegment);
                }

                pathGeoR.Figures.Add(pathFigR);

                pathR.Data = pathGeoR;


                List<Point> pointsW2 = new List<Point>();
                // pathW2 trails the main wave by myRW2XD, moves at speed2, uses startYW2 and
                // heightW2, and takes its pass count from lengthW2.
                double xW2 = startX + (pathSprite.TimeTick * speed2) - myRW2XD;
                double yW2 = startYW2;

                pointsW2.Add(new Point(xW2, yW2));
                for (int p = 0; p < Math.Ceiling((lengthW2 / frequency)) + 2; p++)
                {
                    double x2 = (frequency / 4.0);
                    double x3 = pointsW2[pointsW2.Count - 1].X + x2;
                    double y4 = pointsW2[0].Y + heightW2 + myRW2D;
                    double x4 = pointsW2[pointsW2.Count - 1].X + frequency / 2.0;
                    double y1 = pointsW2[0].Y + heightW2 + myRW2D;
                    pointsW2.Add(new Point(x3, y4));
                    pointsW2.Add(new Point(x4, y1));

                    double x5 = pointsW2[pointsW2.Count - 1].X + x2;
                    double y5 = startYW2 - myRW2D;
                    double ss = pointsW2[pointsW2.Count - 1].X + frequency / 2.0;
                    double ss2 = startYW2 - myRW2D;
                    pointsW2.Add(new Point(x5, y5));
                    pointsW2.Add(new Point(ss, ss2));
                }

                PathGeometry pathGeoW2 = new PathGeometry();
                PathFigure pathFigW2 = new PathFigure();
                pathFigW2.StartPoint = pointsW2[0];
                for (int pp = 1; pp < pointsW2.Count - 1; pp += 2) //Beziers require 3 points
                {
                    Point cntrl1 = new Point((int)(pointsW2[pp - 1].X - (pointsW2[pp].X - pointsW2[pp + 1].X)),
                       (int)(pointsW2[pp - 1].Y - (pointsW2[pp].Y - pointsW2[pp + 1].Y)));
                    Point cntrl2 = new Point((int)(pointsW2[pp].X), (int)(pointsW2[pp].Y));
                    Point anchor = new Point((int)(pointsW2[pp + 1].X), (int)(pointsW2[pp + 1].Y));

                    BezierSegment mySegment = new BezierSegment(cntrl1, cntrl2, anchor, true);
                    pathFigW2.Segments.Add(mySegment);
                }
                pathGeoW2.Figures.Add(pathFigW2);

                pathW2.Data = pathGeoW2; 
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Acts only once the paths exist. It re-reads the three arguments, picks a new startY and
        /// removes the strokes, so the next UpdateSprite recreates them at zero opacity. opacityDir
        /// and the other random fields are kept, and any exception is swallowed.
        /// </summary>
        public override void ClearCanvas(Canvas canvas)
        {
            if (path != null)
            {
                try
                {
                    Random r = new Random();
                    myRY = r.Next(100, 980);
                    startY = myRY;
                    frequency = Double.Parse(Arguments["WaveFrequency"]);
                    height = Double.Parse(Arguments["MaxHeight"]);
                    speed = Double.Parse(Arguments["TravelSpeed"]);

                    canvas.Children.Remove(path);
                    path = null;
                    canvas.Children.Remove(pathR);
                    pathR = null;
                    canvas.Children.Remove(pathW2);
                    pathW2 = null;

                }
                catch (Exception ee)
                { }
            }
        }
    }

    /// <summary>
    /// Keeps a pool of precomputed routes. Each started route goes through a draw phase
    /// (currentDirection 1) and a fade phase (-1), then becomes idle (0) and is taken off the
    /// canvas on the next frame.
    /// </summary>
    class GeoLineBehavior : SpriteBehavior
    {
        /// <summary>
        /// One route between a location and (redmondX, redmondY), drawn in one direction.
        /// </summary>
        public class GeoLine
        {
            public double startX;
            public double startY;
            public double endX;
            public double endY;
            /// <summary>
            /// The location's x in both directions; zone matching uses it even for reversed lines,
            /// whose startX has been swapped.
            /// </summary>
            public double zoneX;
            /// <summary>
            /// 1 while drawing, -1 while fading, 0 when idle and eligible to start.
            /// </summary>
            public int currentDirection;
            /// <summary>
            /// Phase clock: +50 per drawing frame, +1 per fading frame.
            /// </summary>
            public double timeTick = 0;
            public Boolean reverse = false;
            public Path path;
            public PathGeometry pg;
            /// <summary>
            /// Assigned when the line falls in a zone; its opacity follows the line.
            /// </summary>
            public GeoCircleBehavior.GeoCircle gc;
            /// <summary>
            /// Dense points along the route in draw order, revealed a prefix at a time.
            /// </summary>
            public List<Point> pp = new List<Point>();
        }

        private List<GeoLine> GeoLines = new List<GeoLine>();
        private List<GeoLine> ActiveLines = new List<GeoLine>();
        /// <summary>
        /// Filled in step with GeoLines with each circle added twice, so GeoCircles[i] belongs to
        /// GeoLines[i] and a location's two lines share one circle object.
        /// </summary>
        private List<GeoCircleBehavior.GeoCircle> GeoCircles = new List<GeoCircleBehavior.GeoCircle>();
        private int currentDirection = 0;
        private double timeTick = 0;
        /// <summary>
        /// End point of every route.
        /// </summary>
        double redmondX = 366;
        double redmondY = 264;
        /// <summary>
        /// Added to a line's timeTick per frame; with the thresholds in UpdateSprite a line draws
        /// for three frames and fades for 21.
        /// </summary>
        double drawSpeed = 50;
        double undrawSpeed = 1;

        /// <summary>
        /// Loads a relative path; each Geolocation element needs numeric x and y attributes, and a
        /// missing attribute or bad number throws out of the constructor.
        /// </summary>
        public GeoLineBehavior(string id, Sprite sprite, Dictionary<string, string> args)
        {
            BehaviorType = Type.GeoLineBehavior;
            ID = id;
            Sprite = sprite;
            Arguments = args;

            string path = "Resources/Geolocations.xml";
            var xml = XElement.Load(path);
            var list = from e in xml.Elements("Geolocation")
                       select e;

            foreach (XElement b in list)
            {
                // Each location yields an outbound line and a reversed one.
                GeoLines.Add(MakeGeoLine(Double.Parse(b.Attribute("x").Value), 
                    Double.Parse(b.Attribute("y").Value), false));
                GeoLines.Add(MakeGeoLine(Double.Parse(b.Attribute("x").Value),
                    Double.Parse(b.Attribute("y").Value), true));

                GeoCircleBehavior.GeoCircle ic = new GeoCircleBehavior.GeoCircle();
                ic.left = Double.Parse(b.Attribute("x").Value);
                ic.top = Double.Parse(b.Attribute("y").Value);

                GeoCircles.Add(ic);
                GeoCircles.Add(ic);
            }
        }

        public override void UpdateSprite()
        {
            PathSprite pathSprite = (PathSprite)Sprite;
            // While TimeTick is at most 1.0, circles from the first one without a path onward get
            // a fresh hidden path, or all of them if none is missing. A circle's first new path is
            // removed again on its second visit.
            if (Sprite.TimeTick <= 1.0)
            {
                int startI = 0;
                for (int i = 0; i < GeoCircles.Count - 1; i++)
                {
                    if (GeoCircles[i].path == null)
                    {
                        startI = i;
                        break;
                    }
                }
                for (int i = startI; i < GeoCircles.Count; i++)
                {
                    GeoCircleBehavior.GeoCircle gc = GeoCircles[i];
                    if (gc.path != null)
                    {
                        pathSprite.Parent.CanvasElement.Children.Remove(gc.path);
                        gc.path = null;
                    }
                    gc.path = new Path();
                    pathSprite.Parent.CanvasElement.Children.Add(gc.path);
                    // Sets the z-index on the parent canvas element itself.
                    Canvas.SetZIndex(pathSprite.Parent.CanvasElement, 20);

                    EllipseGeometry circle = new EllipseGeometry(new Point(gc.left, gc.top), 12, 12);
                    LinearGradientBrush circleColor = new LinearGradientBrush();
                    circleColor.StartPoint = new Point(0, 1);
                    circleColor.EndPoint = new Point(1, 0);
                    circleColor.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 255, 255), 1.0));
                    circleColor.GradientStops.Add(new GradientStop(Color.FromArgb(255, 180, 0, 255), .5));
                    circleColor.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 255, 255), 0));

                    gc.path.Stroke = circleColor;
                    gc.path.StrokeThickness = 4;
                    gc.path.Data = circle;
                    gc.path.Opacity = 0;
                }
            }

            // Drawing ends once timeTick passes 130 (80 + 50), fading once it passes 170 (100 +
            // 70).
            double startFrame = 80;
            double endFrame = 100;

            double startFrame2 = 50;
            double endFrame2 = 70;


            if (ActiveLines.Count > 0)
            {
                for (int i = 0; i < ActiveLines.Count; i++)
                {
                    GeoLine gl = ActiveLines[i];
                    // Lines that went idle last frame have their circle hidden, their path removed
                    // and set to null, and leave the active list; the line can then be chosen
                    // again.
                    if (gl.currentDirection == 0)
                    {
                        gl.gc.path.Opacity = 0;
                        pathSprite.Parent.CanvasElement.Children.Remove(gl.path);
                        gl.path = null;
                        gl.timeTick = 0;
                        ActiveLines.Remove(gl);
                        gl = null;
                        // The next line has moved into this index, so it is looked at next.
                        i--;
                    }
                }

            }

            // The cap is checked once before the zone loop, so a frame can add one line per zone
            // and pass 25.
            if (ActiveLines.Count < 25)
            {
                Random r = pathSprite.Stage.random;
                KinectManager.KinectZone kinectZone = null;
                for (int k = 0; k < pathSprite.Stage.kinectManager.kinectZones.Count; k++)
                {
                    kinectZone = pathSprite.Stage.kinectManager.kinectZones[k];
                    double dur = kinectZone.duration;
                    // Each zone's clock wraps at 40; right after the wrap the zone offers no line,
                    // since TimeTick must be above 0.
                    if (kinectZone.TimeTick >= 40.0)
                    {
                        kinectZone.TimeTick = 0.0;
                    }
                    double curTime = kinectZone.TimeTick;
                    // The zone's right edge.
                    double newWidth = kinectZone.left + kinectZone.width;

                    // find geolines in zone
                    List<GeoLine> zoneLines = new List<GeoLine>();
                    List<GeoCircleBehavior.GeoCircle> zoneCircles = new List<GeoCircleBehavior.GeoCircle>();
                    for (int i = 0; i < GeoLines.Count; i++)
                    {
                        GeoLine gl = GeoLines[i];
                        // Bounds are strict, so a location exactly on a zone edge is never picked.
                        if (gl.zoneX > kinectZone.left && gl.zoneX < newWidth && kinectZone.TimeTick > 0.0)
                        {
                            zoneLines.Add(gl);
                            gl.gc = GeoCircles[i];
                        }
                    }

                    if (kinectZone.TimeTick > 0.0 && zoneLines.Count > 0)
                    {
                        // pick one at random
                        int j = r.Next(0, zoneLines.Count);
                        // If the chosen line is busy, nothing starts for this zone this frame;
                        // there is no retry.
                        if (zoneLines[j].currentDirection == 0  && zoneLines[j].path == null)
                        {
                                GeoLine l = zoneLines[j];
                                l.path = new Path();
                                LinearGradientBrush lgb = new LinearGradientBrush();
                                lgb.StartPoint = new Point(0, 1);
                                lgb.EndPoint = new Point(1, 0);
                                // The colour order along the brush is swapped for reversed lines.
                                if (zoneLines[j].reverse)
                                {
                                    lgb.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 255, 255), 1.0));
                                    lgb.GradientStops.Add(new GradientStop(Color.FromArgb(255, 182, 6, 255), 0));
                                }
                                else
                                {
                                    lgb.GradientStops.Add(new GradientStop(Color.FromArgb(255, 182, 6, 255), 1.0));
                                    lgb.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 255, 255), 0));
                                }

                                l.path.Stroke = lgb;
                                l.path.StrokeThickness = 4;
                                pathSprite.Parent.CanvasElement.Children.Add(l.path);
                                Canvas.SetZIndex(pathSprite.Parent.CanvasElement, 21);
                            
                            // With timeTick 0, the first drawing frame adds no segments.
                            l.currentDirection = 1;
                            l.timeTick = 0;

                            ActiveLines.Add(l);

                            // Next(1, 3) gives 1 or 2.
                            int soundNumber = r.Next(1, 3);
                            AudioSprite audioSprite = (AudioSprite)pathSprite.Stage.FindSprite("HomeKinectAudio" + soundNumber);
                            if (audioSprite != null && audioSprite.hasPlayed == false)
                            {
                                audioSprite.Play();
                            }
                        }

                    }
                }
            }


            // Exceptions are caught per line, so one failing line does not stop the rest.
            foreach (GeoLine geo in ActiveLines)
            {
                try
                {
                    if (geo.currentDirection > 0)
                    {
                        PathGeometry pg = new PathGeometry();
                        PathFigure pf = new PathFigure();
                        pf.StartPoint = new Point(geo.startX, geo.startY);
                        // Reveals up to timeTick * (pp.Count / 50) points, using integer division.
                        // Example: 420 points give a factor of 8, so 400 show at timeTick 50 and
                        // all at 100. Under 50 points the factor is 0 and nothing is drawn. Index
                        // 0 is skipped because StartPoint already begins the figure.
                        for (int i = 0; i < geo.timeTick * (geo.pp.Count / 50) && i < geo.pp.Count; i++)
                        {
                            if (i > 0 && i < geo.pp.Count)
                            {
                                // add a segment
                                LineSegment line = new LineSegment(geo.pp[i], true);
                                pf.Segments.Add(line);
                            }
                        }

                        pg.Figures.Add(pf);
                        geo.path.Data = pg;

                        // The circle shows at full opacity while its line draws.
                        geo.gc.path.Opacity = 1;

                        geo.timeTick += drawSpeed;
                    }

                    if (geo.currentDirection < 0)
                    {
                        // Line and circle lose 0.05 opacity per frame, from 1 to below 0 over the
                        // 21 fading frames.
                        geo.path.Opacity -= .05;
                        geo.gc.path.Opacity -= .05;

                        geo.timeTick += undrawSpeed;
                    }

                    // Phase changes are tested after the increments, so a line crossing 130 now
                    // starts fading next frame.
                    if ((geo.currentDirection > 0) && (geo.timeTick > (startFrame + startFrame2)))
                    {
                        geo.currentDirection = -1;
                    }

                    if ((geo.currentDirection < 0) && (geo.timeTick > (endFrame + endFrame2)))
                    {
                        geo.currentDirection = 0;
                    }
                }
                catch (Exception e)
                {

                }
            }
        }

        /// <summary>
        /// Joins (x, y) to (redmondX, redmondY) with two cubic Beziers. They meet at a point pushed
        /// sideways from the chord's midpoint by an eighth of its length. Their controls lie a
        /// quarter length along the chord on either side of that point, so the curve is smooth
        /// there. If (x, y) equals the end point the length is 0 and the divisions give NaN.
        /// </summary>
        private GeoLine MakeGeoLine(double x, double y, Boolean reverse)
        {
            GeoLine geo = new GeoLine();
            geo.reverse = reverse;
            geo.zoneX = x;
            geo.startX = x;
            geo.startY = y;
            geo.endX = redmondX;
            geo.endY = redmondY;

            double midX = (geo.startX + geo.endX) / 2;
            double midY = (geo.startY + geo.endY) / 2;
            double deltaX = geo.startX - geo.endX;
            double deltaY = geo.startY - geo.endY;

            double geolen = Math.Sqrt(deltaX * deltaX + deltaY * deltaY);

            double span = geolen / 4;

            double moveby = geolen / 8;

            deltaX = deltaX / geolen;
            deltaY = deltaY / geolen;

            // Offsets along the perpendicular (deltaY, -deltaX). Example: start (766, 264) gives
            // length 400, unit (1, 0) and middle point (566, 214).
            double bezierM1X = midX + (moveby * deltaY);
            double bezierM1Y = midY - (moveby * deltaX);

            // This direction is perpendicular to the chord, and rotating it again gives the chord
            // direction, so p1 lies toward the start and p2 toward the end.
            deltaX = midX - bezierM1X;
            deltaY = midY - bezierM1Y;

            geolen = Math.Sqrt(deltaX * deltaX + deltaY * deltaY);
            deltaX = deltaX / geolen;
            deltaY = deltaY / geolen;


            // In the example p1 = (666, 214) and p2 = (466, 214).
            double bezierP1X = bezierM1X + (span * deltaY);
            double bezierP1Y = bezierM1Y - (span * deltaX);
            double bezierP2X = bezierM1X - (span * deltaY);
            double bezierP2Y = bezierM1Y + (span * deltaX);

            Point startPoint = new Point(geo.startX, geo.startY);
            Point middlePoint = new Point(bezierM1X, bezierM1Y);
            Point endPoint = new Point(geo.endX, geo.endY);
            Point p1 = new Point(bezierP1X, bezierP1Y);
            Point p2 = new Point(bezierP2X, bezierP2Y);

            geo.pg = new PathGeometry();
            PathFigure pf = new PathFigure();
            pf.StartPoint = startPoint;
            // The first segment uses the start itself as its first control point.
            BezierSegment bs = new BezierSegment(startPoint, p1, middlePoint, true);
            pf.Segments.Add(bs);
            BezierSegment bs2 = new BezierSegment(middlePoint, p2, endPoint, true);
            pf.Segments.Add(bs2);
            geo.pg.Figures.Add(pf);


            // Flattening to within 1 unit turns the Beziers into polyline pieces; only
            // PolyLineSegment pieces feed pp below.
            geo.pg = geo.pg.GetFlattenedPathGeometry(1, ToleranceType.Absolute);

            double stepSize = 20;

            foreach (PathFigure fig in geo.pg.Figures)
            {
                foreach (PathSegment seg in fig.Segments)
                {
                    PolyLineSegment pl = seg as PolyLineSegment;

                    if (pl != null)
                    {
                        for (int i = 1; i < pl.Points.Count; i++)
                        {
                            Point p0 = pl.Points[i - 1];
                            Point p1a = pl.Points[i];

                            // Each polyline edge is sampled at j = 0..20 through
                            // AnimationUtilities.Tween, 21 points per edge.
                            for (int j = 0; j <= stepSize; j++)
                            {
                                double deltaXX = AnimationUtilities.Tween(j, p0.X, p1a.X, stepSize);
                                double deltaYY = AnimationUtilities.Tween(j, p0.Y, p1a.Y, stepSize);

                                Point np = new Point(deltaXX, deltaYY);
                                geo.pp.Add(np);
                            }
                        }
                    }
                }
            }

            // The reversed line walks the same points backwards with its ends swapped, so it draws
            // from the fixed point toward the location.
            if (reverse)
            {
                geo.pp.Reverse();
                geo.startX = geo.endX;
                geo.startY = geo.endY;
                geo.endX = x;
                geo.endY = y;
            }

            return geo;
        }

        /// <summary>
        /// Only zeroes opacity on existing paths; nothing is removed from the canvas, and
        /// ActiveLines and the line phases stay as they are.
        /// </summary>
        public override void ClearCanvas(Canvas canvas)
        {
            foreach (GeoLine gl in GeoLines)
            {
                if (gl.path != null)
                {
                    gl.path.Opacity = 0;
                }
            }
            foreach (GeoCircleBehavior.GeoCircle ic in GeoCircles)
            {
                if (ic.path != null)
                {
                    ic.path.Opacity = 0;
                }
            }
        }
    }
}
