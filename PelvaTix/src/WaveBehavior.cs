/*
 * Draws a set of horizontal wave lines that scroll sideways as the sprite's TimeTick advances.
 * Each UpdateSprite call rebuilds every line's Bezier geometry from the current TimeTick and
 * assigns it to that line's Path. The first time, it creates the Path on the parent canvas. Stop
 * and ClearCanvas remove those paths and null them, so the next UpdateSprite creates them again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PelvaTix
{
    class WaveBehavior : SpriteBehavior
    {
        #region Properties

        private double startY;
        private double spacing;

        /// <summary>
        /// Kept as a double, so the constructor makes ceil(Count) lines.
        /// </summary>
        private double lineCount;
        private double frequency;
        private double height;
        private double speed;

        private List<WaveLine> WaveLines = new List<WaveLine>();

        #endregion Properties

        #region Constructor

        public WaveBehavior(string id, Sprite sprite, Dictionary<string, string> args)
        {
            BehaviorType = Type.WaveBehavior;
            ID = id;
            Sprite = sprite;
            Arguments = args;

            // A missing key or an unparsable number is rethrown as an ArgumentException that
            // carries this behavior's id.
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
            } catch(Exception e) {
                throw new ArgumentException("Behavior " + id + ": " + e.Message, e);
            }

            // Each line copies the shared settings and sits spacing below the one before it;
            // unlike the geometry, these values are fixed after construction.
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

            }
        }

        #endregion Constructor

        #region Update

        /// <summary>
        /// The geometry depends only on TimeTick and the line settings, so two calls with the same
        /// tick draw the same wave.
        /// </summary>
        public override void UpdateSprite()
        {
            PathSprite sp = (PathSprite)Sprite;

            foreach (WaveLine wl in WaveLines)
            {
                // create WaveLines path if not created yet
                if (wl.path == null)
                {
                    wl.path = new Path();
                    sp.Parent.CanvasElement.Children.Add(wl.path);
                    // Sets z-index 10 on the parent canvas element, not on the new path.
                    Panel.SetZIndex(sp.Parent.CanvasElement, 10);
                }

                System.Windows.Shapes.Path path = wl.path;

                // style path
                if (sp.CurrentStyle != null)
                {
                    path.Stroke = new SolidColorBrush(sp.CurrentStyle.Color);
                    // The color comes from the style, but the thickness is fixed at 4. With no
                    // style, the path keeps whatever stroke it already had.
                    path.StrokeThickness = 4;
                }

                List<Point> points = new List<Point>();

                // create waveform as a set of curves.
                double x1 = wl.startX - (wl.frequency * 2) + (sp.TimeTick * wl.speed) - (wl.frequency * Math.Floor((sp.TimeTick * wl.speed ) / wl.frequency ));
                double y1 = wl.startY;
                points.Add(new Point(x1, y1));

                // Each pass appends four anchors spanning one frequency; ceil(length / frequency)
                // + 2 passes that start at most 2f before startX end at or past startX + length.
                for (int i = 0; i < Math.Ceiling(wl.length / wl.frequency) + 2; i++ )
                {
                    double circleCurve = wl.frequency / 4;

                    double xcurve1 = points[points.Count - 1].X + circleCurve;
                    double ycurve1 = points[0].Y + (wl.height);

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

                // Turns each crest or trough anchor pair into one cubic segment covering half a
                // wavelength, with control points truncated to int.
                for (int i = 1; i < points.Count - 1; i = i + 2)
                {
                    Point BezierControlPoint1 = new Point((int) (points[i - 1].X - (points[i].X - points[i + 1].X)), (int) ( points[i - 1].Y - (points[i].Y - points[i + 1].Y)));
                    Point BezierControlPoint2 = new Point((int) points[i].X, (int) points[i].Y);
                    Point BezierControlPoint3 = new Point((int) points[i + 1].X, (int) points[i + 1].Y);
                    BezierSegment bezierSegment = new BezierSegment(BezierControlPoint1, BezierControlPoint2, BezierControlPoint3, true);
                    pathFigure.Segments.Add(bezierSegment);
                }

                pathGeometry.Figures.Add(pathFigure);
                path.Data = pathGeometry;

            }
        }
        

        #endregion Update

        

        /// <summary>
        /// Empties each line's kinectWaves, removes its Path from the parent canvas and nulls it so
        /// UpdateSprite creates a fresh one, then runs the base Stop.
        /// </summary>
        public override void Stop()
        {
            foreach (WaveLine wl in WaveLines)
            {
                wl.kinectWaves = new List<KinectWave>();
                
                Sprite.Parent.CanvasElement.Children.Remove(wl.path);
                wl.path = null;
            }

            base.Stop();
        }

        /// <summary>
        /// Removes the paths from whichever canvas the caller passes; null paths are skipped.
        /// </summary>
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

        #region WaveLines

        public class WaveLine
        {
            public double startX;
            public double startY;
            public double frequency;
            public double height;
            public double length;
            public double speed;
            public System.Windows.Shapes.Path path;

            /// <summary>
            /// In this class it is only reset, by Stop.
            /// </summary>
            public List<KinectWave> kinectWaves = new List<KinectWave>();
        }

        #endregion WaveLines

        #region KinectWaves

        /// <summary>
        /// Plain data record; none of its fields are read or written in this class.
        /// </summary>
        public class KinectWave
        {
            public double startX;
            public double startY;
            public double waveX;
            public double waveY;
            public double waveMaxHeight;
            public double curTick;
            public bool waveComplete;
            public KinectManager.KinectZone kz;
        }

        #endregion KinectWaves

        
    }
}
