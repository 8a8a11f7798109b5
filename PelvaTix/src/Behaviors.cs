/*
 * Two sprite behaviours draw animated WPF paths on the canvas of their sprite's parent, and both
 * use the PathSprite's TimeTick as their clock. Each builds its shapes on the first UpdateSprite
 * call, and ClearCanvas drops them so the next update rebuilds them. RadialBehavior grows
 * concentric circles whose opacity rises inside a moving band of radii and fades once the band has
 * passed. RibbonBehavior morphs a set of Bezier ribbons through three guide shapes and pulls
 * points toward a Kinect guide line where zones are active. It also lifts short wave bumps and
 * feeds per-zone pulse values into a shader effect on the canvas.
 */
namespace PelvaTix
{
    using JalreDex;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Imaging;
    using System.Windows.Shapes;

    class RadialBehavior: SpriteBehavior
    {
        #region vars

        /// <summary>
        /// One entry per ring, built in the constructor; ring i has radius (i + 1) * spacing.
        /// </summary>
        List<RadialLine> RadialLines = new List<RadialLine>();

        double startX;

        double startY;

        double spacing;

        /// <summary>
        /// Number of rings; half of it, times spacing, also sets the width of the visible band in
        /// UpdateSprite.
        /// </summary>
        double lineCount;

        /// <summary>
        /// Rings per tick that the band's outer edge advances: maxRadius = TimeTick * speed *
        /// spacing.
        /// </summary>
        double speed;

        /// <summary>
        /// Set only by the presence of a Repeat key, whatever its value; when set, the clock
        /// restarts after tick 50.
        /// </summary>
        bool repeat;
        #endregion

        #region main methods

        public RadialBehavior(string id, Sprite sprite, Dictionary<string, string> args)
        {
            this.BehaviorType = Type.RadialBehavior;

            this.ID = id;

            this.Sprite = sprite;

            Arguments = args;

            // A missing or malformed argument stops the load with an error that names this
            // behaviour.
            try
            {
                startX = double.Parse(args["Left"]);

                startY = double.Parse(args["Top"]);

                spacing = double.Parse(args["Spacing"]);

                lineCount = double.Parse(args["Count"]);

                speed = double.Parse(args["Speed"]);

                if (args.ContainsKey("Repeat"))
                {
                    repeat = true;
                }
            }
            catch (Exception e)
            {
                throw new ArgumentException("Behavior " + id + ": " + e.Message, e);
            }



            // All rings share one centre; Spacing 10 and Count 3 give radii 10, 20 and 30. A
            // fractional Count rounds up, because the loop runs while i < lineCount.
            for (int i = 0; i < lineCount; i++)
            {
                RadialLine rLine = new RadialLine();

                rLine.startX = this.startX;

                rLine.startY = this.startY;

                rLine.radius = (i + 1) * spacing;

                RadialLines.Add(rLine);
            }
        }
        #endregion

        #region overrides

        /// <summary>
        /// Called once per frame; the sprite must be a PathSprite, or the cast throws
        /// InvalidCastException.
        /// </summary>
        public override void UpdateSprite()
        {
            var pathSprite = (PathSprite)Sprite;

            if(repeat)
            {
                // The reset happens once the tick passes 50, so the band sweeps out again from the
                // centre.
                if(pathSprite.TimeTick > 50)
                {
                    pathSprite.TimeTick = 0;
                }
            }

            // Example: TimeTick 5, Speed 1, Spacing 10 and Count 10 give maxRadius 50 and
            // minRadius 0. Rings of radius 10 to 40 brighten, the 50 ring waits for the next tick,
            // and none fade yet.
            double maxRadius = pathSprite.TimeTick * speed * spacing;
            double minRadius = maxRadius - (lineCount/2)*spacing;
            for (int i = 0; i < RadialLines.Count; i++)
            {
                RadialLine pathLine = RadialLines[i];
                // Paths are created on first use, or again after ClearCanvas has nulled them, and
                // they start at opacity 0 so they fade in.
                if (pathLine.path == null)
                {
                    pathLine.path = new System.Windows.Shapes.Path();

                    pathSprite.Parent.CanvasElement.Children.Add(pathLine.path);

                    var ellipse = new EllipseGeometry(new Point(pathLine.startX, pathLine.startY), pathLine.radius, pathLine.radius);
                    // The style is read only when the path is created. Without a current style the
                    // ring has no stroke and draws nothing, even at full opacity.
                    if (pathSprite.CurrentStyle != null)
                    {
                        pathLine.path.Stroke = new SolidColorBrush(pathSprite.CurrentStyle.Color);
                        pathLine.path.StrokeThickness = pathSprite.CurrentStyle.Stroke;
                    }

                    pathLine.path.Opacity = 0;

                    pathLine.path.Data = ellipse;
                }

                // Inside the band each tick adds 0.1 until the ring reaches its cap of 1 - i /
                // Count, so later rings end dimmer. With 10 rings the first can reach 1 and the
                // last only about 0.1.
                if(pathLine.radius < maxRadius && pathLine.radius > minRadius && pathLine.path.Opacity < (1d - ((double)i/(double)RadialLines.Count)))
                {
                    pathLine.path.Opacity += .1;
                }

                // Rings the band has passed fade by 0.02 per tick and are clamped at 0; from full
                // opacity this takes about 50 ticks.
                if(pathLine.radius < minRadius)
                {
                    if(pathLine.path.Opacity >= .02)
                    {
                        pathLine.path.Opacity -= .02;
                    }else
                    {
                        pathLine.path.Opacity = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Nulling each path makes the next UpdateSprite build a fresh ring at opacity 0, so the
        /// fade-in progress is lost.
        /// </summary>
        public override void ClearCanvas(Canvas canvas)
        {
            foreach(RadialLine line in RadialLines)
            {
                if(line.path != null)
                {
                    canvas.Children.Remove(line.path);

                    line.path = null;
                }
            }
        }
        #endregion

        #region helpers
        /// <summary>
        /// Per-ring state; path stays null until the ring is first drawn.
        /// </summary>
        public class RadialLine
        {
            public double startX;

            public double startY;

            public double radius;

            public System.Windows.Shapes.Path path;

            public double timeTick;
        }
        #endregion
    }

    /// <summary>
    /// The layout is fixed in the constructor; every ribbon's geometry is then rebuilt from its
    /// points on each frame.
    /// </summary>
    class RibbonBehavior : SpriteBehavior
    {
        #region vars

        /// <summary>
        /// One entry per ribbon, lineCount of them.
        /// </summary>
        public List<RibbonLine> ribbonLines = new List<RibbonLine>();

        /// <summary>
        /// One point list per guide shape. Each list is reversed and shifted so that its first
        /// point lies at y = topY (bottomY for the bottom lists).
        /// </summary>
        List<List<Point>> topGuidePathPoints = new List<List<Point>>();

        List<List<Point>> bottomGuidePathPoints = new List<List<Point>>();

        double topY = 250;

        double bottomY = 1000;

        double lineCount = 45;

        /// <summary>
        /// Ticks spent morphing from one guide shape to the next before the clock resets to 1.
        /// </summary>
        double guideDuration = 260;

        double kinectTotal = 0;

        /// <summary>
        /// Last TimeTick seen for each of 18 horizontal stage slots. The values persist between
        /// frames and are grouped into the shader's eight channels in UpdateSprite.
        /// </summary>
        double zoneTick1 = 0;
        double zoneTick2 = 0;
        double zoneTick3 = 0;
        double zoneTick4 = 0;
        double zoneTick5 = 0;
        double zoneTick6 = 0;
        double zoneTick7 = 0;
        double zoneTick8 = 0;
        double zoneTick9 = 0;
        double zoneTick10 = 0;
        double zoneTick11 = 0;
        double zoneTick12 = 0;
        double zoneTick13 = 0;
        double zoneTick14 = 0;
        double zoneTick15 = 0;
        double zoneTick16 = 0;
        double zoneTick17 = 0;
        double zoneTick18 = 0;

        /// <summary>
        /// Indices of the guide shapes being morphed from and to. They advance together when a
        /// cycle ends, wrapping 0, 1, 2, 0.
        /// </summary>
        int currentGuide = 0;

        int nextGuide = 1;

        int shaderCounter = 0;

        /// <summary>
        /// shaderCounter cycles from 1 to shaderMax; with shaderMax 1 it stays at 1.
        /// </summary>
        int shaderMax = 1;

        System.Random random;

        /// <summary>
        /// Shader placed on the parent canvas on the first update; its kz1 to kz8 inputs are driven
        /// from the zone ticks.
        /// </summary>
        Effect1 myEffect = new Effect1();

        Image ribbonVignetteImage;
        #endregion


        #region main methods
        public RibbonBehavior(string id, Sprite sprite, Dictionary<string, string> args)
        {
            this.BehaviorType = Type.RibbonBehavior;

            this.ID = id;

            this.Sprite = sprite;

            Arguments = args;

            random = sprite.Stage.random;

            // Loads guide pairs 1 to 3. The first point of each list is read, so an empty list
            // throws.
            for (int i = 1; i < 4; i++)
            {

                List<Point> topPoints = PathUtilities.GetPointsFromResource("RibbonTopGuide" + i);

                List<Point> bottomPoints = PathUtilities.GetPointsFromResource("RibbonBottomGuide" + i);

                topPoints.Reverse();
                bottomPoints.Reverse();

                // Example: if the reversed top guide starts at y = 180, every point moves down by
                // 70, so the guide starts at topY = 250.
                double topDiff = topY - topPoints[0].Y;
                topPoints = topPoints.ConvertAll(point => new Point(point.X, point.Y + topDiff));

                double bottomDiff = bottomY - bottomPoints[0].Y;
                bottomPoints = bottomPoints.ConvertAll(point => new Point(point.X, point.Y + bottomDiff));




                topGuidePathPoints.Add(topPoints);
                bottomGuidePathPoints.Add(bottomPoints);
            }




            for (int i = 0; i < lineCount; i++)
            {
                RibbonLine ribbonLine = new RibbonLine();





                for (int g = 0; g < topGuidePathPoints.Count; g++)
                {
                    // Gives ribbon i one shape per guide, tweened between the top and bottom guide
                    // at step i of lineCount.
                    var guidePoints = AnimationUtilities.TweenPoints(topGuidePathPoints[g], bottomGuidePathPoints[g], i, lineCount);
                    ribbonLine.guidePathPoints.Add(guidePoints);
                }
                //kinect guide

                ribbonLine.kinectGuide = PathUtilities.GetPointsFromResource("KinectGuide");

                // The Kinect guide is shifted to start at the height of this ribbon's first guide.
                // It is later indexed alongside the animated points, so it needs at least as many
                // points as they have.
                var zeroPoint = ribbonLine.guidePathPoints[0][0];

                double kDiff = zeroPoint.Y - ribbonLine.kinectGuide[0].Y;
                ribbonLine.kinectGuide = ribbonLine.kinectGuide.ConvertAll(point => new Point(point.X, point.Y + kDiff));

                //end kinect guide



                ribbonLines.Add(ribbonLine);
            }
        }
        #endregion

        #region update
        /// <summary>
        /// Each frame attaches the shader and vignette once. For every ribbon it then morphs the
        /// guides, pulls toward the Kinect guide, updates the effect channels and waves, and
        /// rebuilds the Bezier geometry. Finally it advances the guide cycle.
        /// </summary>
        public override void UpdateSprite()
        {

            var pathSprite = (PathSprite)Sprite;

            // The effect is set only when the canvas has none, so an effect that is already there
            // is kept.
            if (pathSprite.Parent.CanvasElement.Effect == null)
            {
                pathSprite.Parent.CanvasElement.Effect = myEffect;
            }

            // At z-index 20 the vignette sits above the ribbon paths, which keep the default
            // z-index.
            if (ribbonVignetteImage == null)
            {
                ribbonVignetteImage = new Image();
                ribbonVignetteImage.Source = new BitmapImage(new Uri("Resources\\Images\\ribbon_vignette.png", UriKind.Relative));
                pathSprite.Parent.CanvasElement.Children.Add(ribbonVignetteImage);
                Panel.SetZIndex(ribbonVignetteImage, 20);
            }

            shaderCounter++;
            if (shaderCounter > shaderMax)
            {
                shaderCounter = 1;
            }



            for (int i = 0; i < ribbonLines.Count; i++)
            {
                RibbonLine ribbonLine = ribbonLines[i];

                if (ribbonLine.path == null)
                {
                    ribbonLine.path = new System.Windows.Shapes.Path();

                    pathSprite.Parent.CanvasElement.Children.Add(ribbonLine.path);

                }

                var ribbonPath = ribbonLine.path;

                // The style is reapplied every frame, so style changes show on the next update.
                if (pathSprite.CurrentStyle != null)
                {
                    ribbonPath.Stroke = new SolidColorBrush(pathSprite.CurrentStyle.Color);
                    ribbonPath.StrokeThickness = pathSprite.CurrentStyle.Stroke;
                }

                var currentGuidePoints = ribbonLine.guidePathPoints[currentGuide];
                var nextGuidePoints = ribbonLine.guidePathPoints[nextGuide];

                // TimeTick is the position within a guideDuration-tick morph from the current
                // guide to the next.
                var animatedPoints = AnimationUtilities.TweenPoints(currentGuidePoints, nextGuidePoints, pathSprite.TimeTick, guideDuration);

                //cycle intro clips
                for(int ap = 1;  ap < 18; ap++)
                {
                    // Checks audio sprites RibbonKinectAudio1 to 17. One plays when hasPlayed is
                    // false, its zone holds a player and that zone's TimeTick is exactly 5. The
                    // check runs once per ribbon per frame.
                    var audioSprite = (AudioSprite)pathSprite.Stage.FindSprite("RibbonKinectAudio" + ap);

                    if(audioSprite != null)
                    {
                        if(audioSprite.kinectZone >= 0 && !audioSprite.hasPlayed)
                        {
                            var thisZone = pathSprite.Stage.kinectManager.kinectZones[audioSprite.kinectZone];

                            if(thisZone.containsPlayer)
                            {
                                if(thisZone.TimeTick == 5)
                                {
                                    audioSprite.Play();
                                }
                            }
                        }
                    }
                }


                for (int p = 0; p < animatedPoints.Count; p++)
                {
                    // Each animated point is pulled toward its Kinect guide point by the strongest
                    // TimeTick2 among the zone covering the point's x and up to two zones on each
                    // side.
                    double max = 0;
                    double maxDuration = 0;
                    KinectManager.KinectZone thisKZ = null;

                    for (int z = 0; z < pathSprite.Stage.kinectManager.kinectZones.Count; z++)
                    {
                        thisKZ = pathSprite.Stage.kinectManager.kinectZones[z];

                        // Clamping TimeTick2 to 90 caps how far the points are pulled.
                        if (thisKZ.TimeTick2 > 90)
                        {
                            thisKZ.TimeTick2 = 90;
                        }

                        // maxDuration is overwritten for every zone, so the tween uses the
                        // duration of the last zone in the list.
                        maxDuration = thisKZ.duration;

                        if (thisKZ.left < ribbonLine.kinectGuide[p].X)
                        {
                            if (thisKZ.left + thisKZ.width > ribbonLine.kinectGuide[p].X)
                            {
                                max = thisKZ.TimeTick2;
                                // Example: a point inside zone 5 takes the largest TimeTick2 of
                                // zones 3 to 7, limited to the bounds of the list.
                                for (int z2 = z - 1; z2 > z - 3 && z2 >= 0; z2--)
                                {
                                    var thisKZ2 = pathSprite.Stage.kinectManager.kinectZones[z2];

                                    max = thisKZ2.TimeTick2 > max ? thisKZ2.TimeTick2 : max;
                                }

                                for (int z2 = z + 1; z2 < (z + 3) && z2 < pathSprite.Stage.kinectManager.kinectZones.Count; z2++)
                                {
                                    var thisKZ2 = pathSprite.Stage.kinectManager.kinectZones[z2];

                                    max = thisKZ2.TimeTick2 > max ? thisKZ2.TimeTick2 : max;
                                }
                            }
                        }
                    }



                    animatedPoints[p] = AnimationUtilities.TweenPoint(animatedPoints[p], ribbonLine.kinectGuide[p], max, maxDuration);
                }


                // kz8 is zeroed when this ribbon has no waves and no player is tracked; a zone in
                // slots 16 to 18 can set it again in the loop below.
                if (ribbonLine.kinectWaves.Count <= 0 && pathSprite.Stage.kinectManager.kinectPlayers.Count <= 0)
                {
                    myEffect.kz8 = 0;
                }

                kinectTotal = 0;


                #region kinect shaders
                for (int k = 0; k < pathSprite.Stage.kinectManager.kinectZones.Count; k++)
                {
                    var thisKZ = pathSprite.Stage.kinectManager.kinectZones[k];
                    // Maps the zone's left edge to one of 18 slots. Left 0 gives slot 1 and half
                    // of STAGE_WIDTH gives slot 10; a left edge near STAGE_WIDTH rounds to 19,
                    // which no case handles.
                    double kzDbl = ((thisKZ.left) / Stage.STAGE_WIDTH * 18) + 1;
                    int kz = Convert.ToInt32(Math.Round(kzDbl, 0, MidpointRounding.ToEven));

                    // Zone ticks wrap to 1 after passing 100, so each zone pulses on a cycle of
                    // about 100 ticks.
                    if (thisKZ.TimeTick > 100)
                    {
                        thisKZ.TimeTick = 1;
                    }

                    kinectTotal += thisKZ.TimeTick;

                    // Each slot stores its tick, and its group's channel becomes 1 - |max - 50| /
                    // 50 over the group's stored ticks. Tick 50 gives 1, 25 or 75 gives 0.5, and 0
                    // or 100 gives 0. Slots 1-3 feed kz1, the pairs 4-5 to 14-15 feed kz2 to kz7,
                    // and slots 16-18 feed kz8.
                    switch (kz)
                    {
                        case 1: zoneTick1 = thisKZ.TimeTick;
                            myEffect.kz1 = 1 - Math.Abs((Math.Max(Math.Max(zoneTick1, zoneTick2), zoneTick3) - 50) / 50);
                            break; //blue
                        case 2: zoneTick2 = thisKZ.TimeTick;
                            myEffect.kz1 = 1 - Math.Abs((Math.Max(Math.Max(zoneTick1, zoneTick2), zoneTick3) - 50) / 50);
                            break; //blue
                        case 3: zoneTick3 = thisKZ.TimeTick;
                            myEffect.kz1 = 1 - Math.Abs((Math.Max(Math.Max(zoneTick1, zoneTick2), zoneTick3) - 50) / 50);
                            break; //blue
                        case 4: zoneTick4 = thisKZ.TimeTick;
                            myEffect.kz2 = 1 - Math.Abs((Math.Max(zoneTick4, zoneTick5) - 50) / 50);
                            break;//cyan
                        case 5: zoneTick5 = thisKZ.TimeTick;
                            myEffect.kz2 = 1 - Math.Abs((Math.Max(zoneTick4, zoneTick5) - 50) / 50);
                            break;//cyan
                        case 6: zoneTick6 = thisKZ.TimeTick;
                            myEffect.kz3 = 1 - Math.Abs((Math.Max(zoneTick6, zoneTick7) - 50) / 50);
                            break;//green
                        case 7: zoneTick7 = thisKZ.TimeTick;
                            myEffect.kz3 = 1 - Math.Abs((Math.Max(zoneTick6, zoneTick7) - 50) / 50);
                            break;//green
                        case 8: zoneTick8 = thisKZ.TimeTick;
                            myEffect.kz4 = 1 - Math.Abs((Math.Max(zoneTick8, zoneTick9) - 50) / 50);
                            break;//orange
                        case 9: zoneTick9 = thisKZ.TimeTick;
                            myEffect.kz4 = 1 - Math.Abs((Math.Max(zoneTick8, zoneTick9) - 50) / 50);
                            break;//orange
                        case 10: zoneTick10 = thisKZ.TimeTick;
                            myEffect.kz5 = 1 - Math.Abs((Math.Max(zoneTick10, zoneTick11) - 50) / 50);
                            break;//red
                        case 11: zoneTick11 = thisKZ.TimeTick;
                            myEffect.kz5 = 1 - Math.Abs((Math.Max(zoneTick10, zoneTick11) - 50) / 50);
                            break;//red
                        case 12: zoneTick12 = thisKZ.TimeTick;
                            myEffect.kz6 = 1 - Math.Abs((Math.Max(zoneTick12, zoneTick13) - 50) / 50);
                            break; //purple
                        case 13: zoneTick13 = thisKZ.TimeTick;
                            myEffect.kz6 = 1 - Math.Abs((Math.Max(zoneTick12, zoneTick13) - 50) / 50);
                            break; //purple
                        case 14: zoneTick14 = thisKZ.TimeTick;
                            myEffect.kz7 = 1 - Math.Abs((Math.Max(zoneTick14, zoneTick15) - 50) / 50);
                            break;//yellow
                        case 15: zoneTick15 = thisKZ.TimeTick;
                            myEffect.kz7 = 1 - Math.Abs((Math.Max(zoneTick14, zoneTick15) - 50) / 50);
                            break;//yellow
                        case 16: zoneTick16 = thisKZ.TimeTick;
                            myEffect.kz8 = 1 - Math.Abs((Math.Max(Math.Max(zoneTick16, zoneTick17), zoneTick18) - 50) / 50);
                            break; //white
                        case 17: zoneTick17 = thisKZ.TimeTick;
                            myEffect.kz8 = 1 - Math.Abs((Math.Max(Math.Max(zoneTick16, zoneTick17), zoneTick18) - 50) / 50);
                            break; //white
                        case 18: zoneTick18 = thisKZ.TimeTick;
                            myEffect.kz8 = 1 - Math.Abs((Math.Max(Math.Max(zoneTick16, zoneTick17), zoneTick18) - 50) / 50);
                            break; //white
                    }

                    // Ribbon 44 starts its waves once the zone tick reaches 2 and ribbon 0 only at
                    // 46, so waves ripple from the last ribbon to the first.
                    int waveDelay = ribbonLines.Count - i + 1;

                    int waveBuildup = 40;

                    int waveFalloff = 10;

                    if (thisKZ.TimeTick >= waveDelay)
                    {
                        // Walks the Kinect guide in Bezier triples from index 1 and picks segments
                        // that overlap the zone's horizontal span.
                        for (int kg = 1; kg < ribbonLine.kinectGuide.Count - 3; kg += 3)
                        {
                            if (ribbonLine.kinectGuide[kg].X < (thisKZ.left + thisKZ.width))
                            {
                                if (ribbonLine.kinectGuide[kg + 1].X > thisKZ.left || ribbonLine.kinectGuide[kg + 3].X >= (thisKZ.left + thisKZ.width))
                                {
                                    // Each wave already inserted this frame adds three points, so
                                    // the difference in point counts shifts kg onto the same
                                    // segment in animatedPoints.
                                    var lastpointindex = kg + (animatedPoints.Count - ribbonLine.kinectGuide.Count);
                                    // The midpoint x of the segment's first two points is the
                                    // wave's key. The lookup uses exact equality, so the same
                                    // segment finds its wave again in later frames.
                                    var x = ribbonLine.kinectGuide[kg].X + ((ribbonLine.kinectGuide[kg + 1].X - ribbonLine.kinectGuide[kg].X) / 2);

                                    KinectWave wave = null;

                                    foreach (KinectWave thisWave in ribbonLine.kinectWaves)
                                    {
                                        if (thisWave.waveX == x)
                                        {
                                            wave = thisWave;
                                        }
                                    }

                                    if (wave == null)
                                    {
                                        wave = new KinectWave();

                                        wave.kz = thisKZ;

                                        wave.waveX = x;

                                        wave.curTick = 0;

                                        // Peak height grows with the ribbon index: ribbon 0 gets
                                        // 250 and ribbon 44 gets 734.
                                        wave.waveMaxHeight = 250 + i * 11;

                                        ribbonLine.kinectWaves.Add(wave);
                                    }

                                    // Build-up: for ticks 0 to 40 the height eases from the
                                    // guide's y to the peak. The three points at x - 30, x and x +
                                    // 30 form a flat cap, and adding exactly three keeps whole
                                    // Bezier triples after the start point.
                                    if (wave.curTick <= waveBuildup && !wave.waveComplete)
                                    {
                                        var y = (AnimationUtilities.Tween(wave.curTick, ribbonLine.kinectGuide[kg].Y, wave.waveMaxHeight, waveBuildup, PennerDoubleAnimation.Equations.QuintEaseOut));

                                        animatedPoints.Insert(lastpointindex + 1, new Point(x + 30, y));
                                        animatedPoints.Insert(lastpointindex + 1, new Point(x, y));
                                        animatedPoints.Insert(lastpointindex + 1, new Point(x - 30, y));

                                        wave.waveY = y;
                                    }
                                    else if (wave.curTick <= (waveBuildup + waveFalloff) && !wave.waveComplete)
                                    {

                                        var y = AnimationUtilities.Tween(wave.curTick - waveBuildup, wave.waveMaxHeight, ribbonLine.kinectGuide[kg].Y, waveFalloff, PennerDoubleAnimation.Equations.QuintEaseOut);

                                        animatedPoints.Insert(lastpointindex + 1, new Point(x + 30, y));
                                        animatedPoints.Insert(lastpointindex + 1, new Point(x, y));
                                        animatedPoints.Insert(lastpointindex + 1, new Point(x - 30, y));

                                        wave.waveY = y;
                                    }
                                    else if (wave.curTick > (waveBuildup + waveFalloff))
                                    {
                                        wave.waveComplete = true;
                                    }

                                    wave.curTick++;
                                }
                            }
                        }
                    }

                    // Sums the progress of every wave on this ribbon; zero means no wave has
                    // started.
                    double waveCount = 0;

                    for (int ww = 0; ww < ribbonLine.kinectWaves.Count; ww++)
                    {
                        var wave = ribbonLine.kinectWaves[ww];

                        waveCount += wave.curTick;

                        // A wave is dropped once its zone has wrapped back to tick 1, so that
                        // segment can start a new wave.
                        if (wave.kz.TimeTick == 1 && wave.curTick > 0)
                        {
                            ribbonLine.kinectWaves.Remove(wave);
                            // The next wave has moved into this index, so it is looked at next.
                            ww--;
                        }
                    }

                    // With no wave activity and the stage override at 1, channels kz2, kz4 and kz7
                    // are forced to full.
                    if (!(waveCount > 0) && (this.Sprite.Parent.Stage.overRideShader == 1))
                    {
                        myEffect.kz2 = 1;
                        myEffect.kz4 = 1;
                        myEffect.kz7 = 1;
                    }
                }
                #endregion kinect shaders

                ribbonLine.pathPoints = animatedPoints;


                PathGeometry ribbonPathGeo = new PathGeometry();

                PathFigure ribbonFigure = new PathFigure();
                ribbonFigure.StartPoint = animatedPoints[0];


                // Point 0 is the start, and each following triple is two control points and an end
                // point. The list must hold 1 + 3n points, or ap + 2 runs past its end.
                for (int ap = 1; ap < animatedPoints.Count - 1; ap += 3)
                {
                    try
                    { var seg = new BezierSegment(animatedPoints[ap], animatedPoints[ap + 1], animatedPoints[ap + 2], true);

                        ribbonFigure.Segments.Add(seg);
                    } catch(Exception e)
                    {
                        // Rethrows with the message only, so the original exception type and stack
                        // are not kept.
                        throw new Exception(e.Message);
                    }
                }
                ribbonPathGeo.Figures.Add(ribbonFigure);

                ribbonPath.Data = ribbonPathGeo;
            }

            // The clock must hit guideDuration exactly. The target guide then becomes the source,
            // the next index wraps to 0 after the last guide, and the clock restarts at 1.
            if (pathSprite.TimeTick == guideDuration)
            {
                currentGuide = nextGuide;
                nextGuide++;

                if (nextGuide > topGuidePathPoints.Count - 1)
                {
                    nextGuide = 0;
                }

                pathSprite.TimeTick = 1;
            }
        }
        #endregion

        #region overrides

        /// <summary>
        /// Removes the ribbon paths and the vignette so the next UpdateSprite creates them again;
        /// the shader effect stays on the canvas.
        /// </summary>
        public override void ClearCanvas(Canvas canvas)
        {
            foreach (RibbonLine line in ribbonLines)
            {
                if (line.path != null)
                {
                    canvas.Children.Remove(line.path);

                    line.path = null;
                    canvas.Children.Remove(ribbonVignetteImage);
                    ribbonVignetteImage = null;

                }
            }
        }
        #endregion

        #region helpers
        /// <summary>
        /// Per-ribbon state: pathPoints holds the last frame's points, wave inserts included, and
        /// path stays null until the ribbon is first drawn.
        /// </summary>
        public class RibbonLine
        {
            public List<Point> pathPoints;

            public Path path;

            #region guide vars
            public List<List<Point>> guidePathPoints = new List<List<Point>>();

            public List<Point> kinectGuide = new List<Point>();

            public List<KinectWave> kinectWaves = new List<KinectWave>();
            #endregion
        }

        /// <summary>
        /// Progress of one bump on one ribbon. waveX identifies its segment, curTick counts frames
        /// through build-up (40) and fall-off (10), and a wrap of zone kz removes the wave.
        /// </summary>
        public class KinectWave
        {
            public double waveX;
            public double waveY;
            public double waveMaxHeight;
            public double curTick;
            public bool waveComplete = false;
            public KinectManager.KinectZone kz;
        }
        #endregion
    }

}
