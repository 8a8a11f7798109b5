/*
 * Draws a sine-like wave as one WPF path that slides along the x axis as the sprite's TimeTick
 * grows. The constructor reads the wave settings. UpdateSprite creates the path on first use,
 * copies the style's stroke and works out how far the pattern has slid. It then lays out control
 * and end points one half wave at a time and joins them with cubic Bezier segments. ClearCanvas
 * removes the path so the next update makes a new one.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Ink;
using System.Data.SqlServerCe;

namespace PelvaTix
{
    class TravelingStringBehavior:SpriteBehavior
    {
        /// <summary>
        /// Width the wave must cover, the stage width by default; the point loop adds enough
        /// wavelengths to span it.
        /// </summary>
        public double length = Stage.STAGE_WIDTH;

        //x value to start first sine
        public double startX;
        //y value for sine
        public double startY;
        //the frequency between uneven lines
        public double frequency;
        //max height of the wave
        public double height;
        //speed that sine should travel
        public double speed;
        /// <summary>
        /// Created on the first update and reused after that; null again after ClearCanvas.
        /// </summary>
        public Path path;


        public TravelingStringBehavior(string id, Sprite sprite, Dictionary<string, string> args)
        {
            this.BehaviorType = Type.TravelingStringBehavior;
            this.ID = id;
            this.Sprite = sprite;
            this.Arguments = args;

            // A missing or bad key, or a frequency of zero, which the wave math divides by,
            // stops the load with an error that names this behaviour.
            try
            {
                this.startY = double.Parse(args["Top"]);
                this.frequency = double.Parse(args["WaveFrequency"]);
                if (this.frequency == 0)
                    throw new ArgumentOutOfRangeException("WaveFrequency");
                this.height = double.Parse(args["MaxHeight"]);
                this.speed = double.Parse(args["TravelSpeed"]);
            }
            catch (Exception e)
            {
                throw new ArgumentException("Behavior " + id + ": " + e.Message, e);
            }





        }

        public override void UpdateSprite()
        {
            //get the timeTick of the current sprite and parent canvas of the Sprite
            PathSprite pathSprite = (PathSprite)this.Sprite;

            if (this.path == null)
            {
                this.path = new System.Windows.Shapes.Path();     //path is parent class 
                pathSprite.Parent.CanvasElement.Children.Add(this.path);
            }

            //Take theObjects current color, stroke and any other properties
            this.path.Opacity = .5;

            // Stroke color and thickness are copied from the current style on every update, so a
            // style change shows on the next redraw; with no style the stroke is left as it was.
            if (pathSprite.CurrentStyle != null)
            {
                this.path.Stroke = new SolidColorBrush(pathSprite.CurrentStyle.Color);
                this.path.StrokeThickness = pathSprite.CurrentStyle.Stroke;
            }



            //Recalculate where the wave should be at given time
            List<System.Windows.Point> points = new List<System.Windows.Point>();


            // curX is startX - 2 * frequency plus (TimeTick * speed) mod frequency: with frequency
            // 200, speed 3 and TimeTick 70 the travel is 210, 210 mod 200 is 10, and the wave
            // starts at startX - 390. The start moves right by speed each tick and jumps back one
            // wavelength, which keeps the drawn shape continuous.
            double curX;
            double curY;

            //Calculate current X position of start of this wave
            curX = (startX - frequency * 2) + (pathSprite.TimeTick * speed) - frequency * Math.Floor((pathSprite.TimeTick * speed) / frequency);
            curY = startY;
            points.Add(new System.Windows.Point(curX, curY));

            // Each pass adds one full wavelength as two half waves of four points; ceil(length /
            // frequency) + 2 passes cover the lead-in left of startX plus the whole length.
            for (int i = 0; i < Math.Ceiling(length / frequency) + 2; i++)
            {
                double quarterWave = frequency / 4.0;
                double crestControlX = points[points.Count - 1].X + quarterWave;
                // Crest points sit height below startY, since WPF y grows downward; points[0].Y is
                // always startY.
                double maxHeight = points[0].Y + height;
                double crestEndX = points[points.Count - 1].X + frequency / 2.0;
                double crestEndY = points[0].Y + height;

                points.Add(new System.Windows.Point(crestControlX, maxHeight));
                points.Add(new System.Windows.Point(crestEndX, crestEndY));

                // The return half runs from the crest end back to startY with the same
                // quarter-wave and half-wave offsets.
                double baseControlX = points[points.Count - 1].X + quarterWave;
                double baseControlY = startY;
                double baseEndX = points[points.Count - 1].X + frequency / 2.0;
                double baseEndY = startY;

                points.Add(new System.Windows.Point(baseControlX, baseControlY));
                points.Add(new System.Windows.Point(baseEndX, baseEndY));

            }


            System.Windows.Media.PathGeometry geometry = new System.Windows.Media.PathGeometry();
            System.Windows.Media.PathFigure figure = new System.Windows.Media.PathFigure();

            figure.StartPoint = points[0];

            // Walks control and end pairs; the list has 1 + 4n points, so every i + 1 is valid and
            // each pair becomes one segment that starts at the previous end.
            for (int i = 1; i < points.Count-1; i += 2)
            {
                // The first control point adds the step from control to end onto the segment's
                // start: with frequency 200 and a start at (0, Y) this gives (50, Y), then (50, Y
                // + height) and (100, Y + height). Each half wave therefore leaves and arrives
                // level, and every coordinate is cut to a whole number.
                System.Windows.Point thisP1 = new System.Windows.Point((int)(points[i - 1].X - (points[i].X - points[i + 1].X)), (int)(points[i - 1].Y - (points[i].Y - points[i + 1].Y)));
                System.Windows.Point thisP2 = new System.Windows.Point((int)(points[i].X), (int)(points[i].Y));
                System.Windows.Point thisP3 = new System.Windows.Point((int)(points[i + 1].X), (int)(points[i + 1].Y));

                System.Windows.Media.BezierSegment bezierSegment = new System.Windows.Media.BezierSegment(thisP1, thisP2, thisP3, true);
                figure.Segments.Add(bezierSegment);
            }

            geometry.Figures.Add(figure);

            this.path.Data = geometry;
        }

        /// <summary>
        /// Removes the path from the given canvas and drops it, so UpdateSprite will create and add
        /// a new one.
        /// </summary>
        public override void ClearCanvas(Canvas canvas)
        {
            if (this.path != null)
            {
                canvas.Children.Remove(path);
                path = null;
            }
        }


    }
}
