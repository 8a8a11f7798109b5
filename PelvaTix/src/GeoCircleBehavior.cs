/*
 * Draws a small circle outline at each point listed in Resources/Geolocations.xml and tints each
 * circle by the Kinect zone it falls in. The constructor loads the points once. Each UpdateSprite
 * call adds at most five circle paths to the parent sprite's canvas, then recolours every drawn
 * circle from the stage's kinectManager zones. Stop and ClearCanvas both remove the paths and null
 * them, so the next update starts drawing from the first point again.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Xml.Linq;
using System.Linq;

namespace PelvaTix
{
    class GeoCircleBehavior : SpriteBehavior
    {
        /// <summary>
        /// One entry per Geolocation element, in file order; a null path marks a point not yet on
        /// the canvas.
        /// </summary>
        List<GeoCircle> GeoCircles = new List<GeoCircle>();

        public GeoCircleBehavior(string id, Sprite sprite, Dictionary<string, string> args)
        {
            this.BehaviorType = Type.GeoCircleBehavior;
            this.ID = id;
            this.Sprite = sprite;
            this.Arguments = args;

            String filename;
            filename = "Resources/Geolocations.xml";
            var XGeoLocations = from a in XElement.Load(filename).Elements("Geolocation")
                              select (a);
            

            foreach (var geo in XGeoLocations)
            {
                GeoCircle GC = new GeoCircle();
                // Each element needs x and y attributes; if one is missing, Attribute returns null
                // and the constructor throws.
                GC.left = double.Parse(geo.Attribute("x").Value);
                GC.top = double.Parse(geo.Attribute("y").Value);
                this.GeoCircles.Add(GC);
            }
        }

        public class GeoCircle
        {
            public double left;
            public double top;
            public System.Windows.Shapes.Path path;
        }

        /* Draws a max of 5 circles each update */
        public override void UpdateSprite()
        {
            // The sprite must be a PathSprite; the circles go on its Parent's canvas, not on an
            // element of its own.
            PathSprite ps = (PathSprite)this.Sprite;

            int startIndex = 0;
            // Finds the first dot that has not been drawn yet. When every dot is already drawn,
            // startIndex stays 0.
            for (int i = 0; i < GeoCircles.Count; i++)
            {
                if (this.GeoCircles[i].path == null)
                {
                    startIndex = i;
                    break;
                }
            }

            // Draws or redraws at most five dots per update, starting at startIndex. Any dot in that
            // window that is already drawn is removed and created again.
            for (int i = startIndex; i < startIndex + 5; i++)
            {
                // Example with 12 points: the first three updates draw points 0-4, 5-9 and 10-11.
                // From the fourth update on, startIndex is 0, and points 0-4 are removed and
                // redrawn each time.
                if (i > this.GeoCircles.Count - 1)
                    break;

                GeoCircle GC = this.GeoCircles[i];
                if (GC.path != null)
                {
                    ps.Parent.CanvasElement.Children.Remove(GC.path);
                    GC.path = null;
                }

                GC.path = new System.Windows.Shapes.Path();
                ps.Parent.CanvasElement.Children.Add(GC.path);
                // This sets the z-index of the parent canvas itself, not of the new path.
                System.Windows.Controls.Panel.SetZIndex(ps.Parent.CanvasElement, 20);

                // Circle of radius 4 centred on the stored point and stroked 2 units wide; all
                // three gradient stops are white, so the first stroke is plain white.
                EllipseGeometry el_geo = new EllipseGeometry(new System.Windows.Point(GC.left, GC.top), 4, 4);

                LinearGradientBrush lgb2 = new LinearGradientBrush();
                lgb2.StartPoint = new System.Windows.Point(0,1);
                lgb2.EndPoint = new System.Windows.Point(1,0);
                lgb2.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 255, 255), 1.0));
                lgb2.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 255, 255), 0.5));
                lgb2.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 255, 255), 0.0));

                GC.path.Stroke = lgb2;
                GC.path.StrokeThickness = 2;
                GC.path.Data = el_geo;
            }

            foreach (GeoCircle GC in this.GeoCircles)
            {
                if (GC.path != null)
                {
                    KinectManager.KinectZone kinectZone = null;
                    // A dot takes the tint of every zone whose horizontal span holds its x, and
                    // the last matching zone wins.
                    for (int iz = 0; iz < ps.Stage.kinectManager.kinectZones.Count; iz++)
                    {
                        LinearGradientBrush lgb2 = new LinearGradientBrush();
                        kinectZone = ps.Stage.kinectManager.kinectZones[iz];
                        // The zone test is inclusive at both edges, so a dot at x equal to left +
                        // width still counts as inside.
                        if (GC.left >= kinectZone.left && GC.left <= kinectZone.left + kinectZone.width)
                        {
                            // Occupied zones turn the dot purple and unoccupied ones set it back
                            // to white; a dot outside every zone keeps the colour it was drawn
                            // with.
                            if (kinectZone.containsPlayer)
                            {
                                lgb2.GradientStops.Add(new GradientStop(Color.FromArgb(255, 180, 0, 255), 1.0));
                                lgb2.GradientStops.Add(new GradientStop(Color.FromArgb(255, 180, 0, 255), 0.5));
                                lgb2.GradientStops.Add(new GradientStop(Color.FromArgb(255, 180, 0, 255), 0.0));
                            }
                            else
                            {
                                lgb2.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 255, 255), 1.0));
                                lgb2.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 255, 255), 0.5));
                                lgb2.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 255, 255), 0.0));
                            }

                            GC.path.Stroke = lgb2;
                        }
                    }
                }
            }
        }

        public override void Stop()
        {
            foreach (GeoCircle GC in this.GeoCircles)
            {
                if (GC.path != null)
                {
                    // Removes from the sprite's parent canvas, the same canvas UpdateSprite added
                    // to.
                    this.Sprite.Parent.CanvasElement.Children.Remove(GC.path);
                    GC.path = null;
                }
            }
            base.Stop();
        }

        public override void ClearCanvas(Canvas canvas)
        {
            foreach (GeoCircle GC in this.GeoCircles)
            {
                if (GC.path != null)
                {
                    canvas.Children.Remove(GC.path);
                    // The path is nulled even if it was not a child of the given canvas.
                    GC.path = null;
                }
            }
        }
    }
}
