/*
 * Animates horizontal tick lines on the parent canvas of a path sprite, in three groups that each
 * update advances. Slice lines are tweened between one of a set of heights and just below the
 * stage at the start. Background lines then appear at random, and per-zone lines stack up in each
 * Kinect zone. UpdateSprite first drops finished lines, then adds new ones, plays zone audio
 * sprites, and moves every line through a two-phase tween cycle, redrawing each as a one-segment
 * path. makeTickLine and makeSliceLine build the line records with random length, position and
 * heights, and getWeightedColor picks zone line colors from tables built in the constructor. The
 * doneFalling flag switches from adding slices to adding background lines, and ClearCanvas
 * detaches every path and resets that flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Ink;
using System.Data.SqlServerCe;
using Microsoft.Kinect;

namespace PelvaTix
{
    class TickBehavior : SpriteBehavior
    {
        //the i-th line positions start position
        private double startY;
        private double spacing;
        //how many line positions we want
        private double lineCount;
        //the frequency between uneven lines
        private double frequency;
        //max height of the wave
        private double height;

        private double speed;

        /// <summary>
        /// Taken from the stage rather than created here, so every random draw in this behaviour
        /// uses the stage's generator.
        /// </summary>
        private Random random;
        /// <summary>
        /// False while slices are being added; set true once more than 50 slices are live, which
        /// lets background lines start. ClearCanvas sets it back to false.
        /// </summary>
        private bool doneFalling;
        private double fallingDelay;

        /// <summary>
        /// Per-line animation record read and written by UpdateSprite on each pass; makeTickLine
        /// and makeSliceLine fill in its length, position, heights and color.
        /// </summary>
        public class TickLine
        {
            public double startX;
            /// <summary>
            /// Phase of the line: it starts at -1, UpdateSprite moves it to 1 after totalSteps, and
            /// then to 0, where curY stops changing.
            /// </summary>
            public double curDirection = -1;
            /// <summary>
            /// Default start just below the stage bottom; makeTickLine never overrides it, so
            /// background and zone lines always begin there, while makeSliceLine sets its own.
            /// </summary>
            public double startY = Stage.STAGE_HEIGHT + 10;
            public double curY = Stage.STAGE_HEIGHT + 10;
            public double length;
            public double upSpeed = 2;
            public double downSpeed = 5;
            public double speed = 2;
            /// <summary>
            /// Counts passes in the current phase; a phase ends on the pass where curStep has gone
            /// past totalSteps.
            /// </summary>
            public double curStep;
            public double totalSteps;
            public double minY = 700;
            /// <summary>
            /// Left null until the line is first drawn; ClearCanvas sets it back to null so the
            /// next draw re-creates it and adds it to the canvas.
            /// </summary>
            public Path path;
            public System.Windows.Media.Color color;
        }

        /// <summary>
        /// Pairs a color with a relative share in a zone's color table; getWeightedColor picks each
        /// color with chance weight divided by the table's sum and skips negative weights.
        /// </summary>
        public class ColorWeight
        {
            public System.Windows.Media.Color color;
            public int weight;
            public ColorWeight(System.Windows.Media.Color c, int w)
            {
                this.color = c;
                this.weight = w;
            }
        }




        /// <summary>
        /// Background lines, added at random once doneFalling is set and only while fewer than 15
        /// exist.
        /// </summary>
        List<TickLine> TickLines = new List<TickLine>();
        List<TickLine> KinectLines = new List<TickLine>();
        /// <summary>
        /// Slice lines, added one per update until more than 50 exist.
        /// </summary>
        List<TickLine> SliceLines = new List<TickLine>();
        /// <summary>
        /// One list per Kinect zone, in the same order as kinectManager.kinectZones; the newest
        /// line is always last.
        /// </summary>
        List<List<TickLine>> kinectZoneTicks = new List<List<TickLine>>();
        /// <summary>
        /// Color tables, parallel to kinectZoneTicks by zone index.
        /// </summary>
        List<List<ColorWeight>> kinectColorWeights = new List<List<ColorWeight>>();

        /// <summary>
        /// Reads the numeric settings from args, then builds an empty line list and a color table
        /// for each Kinect zone present on the stage at this point.
        /// </summary>
        public TickBehavior(string id, Sprite sprite, Dictionary<string, string> args)
        {
            this.BehaviorType = Type.TickBehavior;
            this.ID = id;
            this.Sprite = sprite;
            this.Arguments = args;
            random = sprite.Stage.random;
            doneFalling = false;
            fallingDelay = 0;
            // A missing key or an unparsable number stops the load with an error that names this
            // behaviour.
            try
            {
                this.startY = double.Parse(args["Top"]);
                this.spacing = double.Parse(args["Spacing"]);
                this.lineCount = double.Parse(args["Count"]);
                this.frequency = double.Parse(args["WaveFrequency"]);
                this.height = double.Parse(args["WaveHeight"]);
                this.speed = double.Parse(args["Speed"]);
            }
            catch (Exception e)
            {
                throw new ArgumentException("Behavior " + id + ": " + e.Message, e);
            }

            for (int i = 0; i < sprite.Stage.kinectManager.kinectZones.Count; i++)
            {
                kinectZoneTicks.Add(new List<TickLine>());

                List<ColorWeight> cw = new List<TickBehavior.ColorWeight>();
                // Tables move through the palette as the zone index rises: zones 0 and 1 are black
                // only, then cyan, teal, green, yellow, orange, red and purple lead in turn,
                // ending with blue at 17. The weights of a table need not add up to any fixed
                // total.
                switch (i)
                {
                    case 0: cw.Add(new ColorWeight(ColorPallette.BLACK, 1)); break;
                    case 1: cw.Add(new ColorWeight(ColorPallette.BLACK, 1)); break;
                    case 2:
                        cw.Add(new ColorWeight(ColorPallette.CYAN, 68));
                        cw.Add(new ColorWeight(ColorPallette.TEAL, 2));
                        cw.Add(new ColorWeight(ColorPallette.GREEN, 1));
                        break;
                    case 3:
                        cw.Add(new ColorWeight(ColorPallette.CYAN, 48));
                        cw.Add(new ColorWeight(ColorPallette.TEAL, 22));
                        cw.Add(new ColorWeight(ColorPallette.GREEN, 3));
                        cw.Add(new ColorWeight(ColorPallette.YELLOW, 1));
                        break;
                    case 4:
                        cw.Add(new ColorWeight(ColorPallette.TEAL, 48));
                        cw.Add(new ColorWeight(ColorPallette.GREEN, 12));
                        cw.Add(new ColorWeight(ColorPallette.YELLOW, 3));
                        cw.Add(new ColorWeight(ColorPallette.CYAN, 12));
                        break;
                    case 5:
                        cw.Add(new ColorWeight(ColorPallette.TEAL, 48));
                        cw.Add(new ColorWeight(ColorPallette.GREEN, 12));
                        cw.Add(new ColorWeight(ColorPallette.YELLOW, 3));
                        cw.Add(new ColorWeight(ColorPallette.CYAN, 1));
                        break;
                    case 6: cw.Add(new ColorWeight(ColorPallette.GREEN, 48));
                        cw.Add(new ColorWeight(ColorPallette.YELLOW, 5));
                        cw.Add(new ColorWeight(ColorPallette.TEAL, 12));
                        cw.Add(new ColorWeight(ColorPallette.ORANGE, 1));
                        break;
                    case 7: cw.Add(new ColorWeight(ColorPallette.GREEN, 48));
                        cw.Add(new ColorWeight(ColorPallette.YELLOW, 5));
                        cw.Add(new ColorWeight(ColorPallette.TEAL, 12));
                        cw.Add(new ColorWeight(ColorPallette.ORANGE, 1));
                        break;
                    case 8:
                        cw.Add(new ColorWeight(ColorPallette.GREEN, 68));
                        cw.Add(new ColorWeight(ColorPallette.YELLOW, 12));
                        cw.Add(new ColorWeight(ColorPallette.ORANGE, 5));
                        break;
                    case 9:
                        cw.Add(new ColorWeight(ColorPallette.YELLOW, 22));
                        cw.Add(new ColorWeight(ColorPallette.GREEN, 10));
                        cw.Add(new ColorWeight(ColorPallette.ORANGE, 8));
                        break;
                    case 10:
                        cw.Add(new ColorWeight(ColorPallette.YELLOW, 68));
                        cw.Add(new ColorWeight(ColorPallette.ORANGE, 12));
                        cw.Add(new ColorWeight(ColorPallette.RED, 3));
                        cw.Add(new ColorWeight(ColorPallette.GREEN, 3));
                        break;
                    case 11:
                        cw.Add(new ColorWeight(ColorPallette.YELLOW, 48));
                        cw.Add(new ColorWeight(ColorPallette.ORANGE, 22));
                        cw.Add(new ColorWeight(ColorPallette.RED, 5));
                        cw.Add(new ColorWeight(ColorPallette.GREEN, 1));
                        break;
                    case 12:
                        cw.Add(new ColorWeight(ColorPallette.ORANGE, 68));
                        cw.Add(new ColorWeight(ColorPallette.RED, 8));
                        cw.Add(new ColorWeight(ColorPallette.PURPLE, 1));
                        break;
                    case 13:
                        cw.Add(new ColorWeight(ColorPallette.ORANGE, 48));
                        cw.Add(new ColorWeight(ColorPallette.RED, 22));
                        cw.Add(new ColorWeight(ColorPallette.PURPLE, 5));
                        break;
                    case 14:
                        cw.Add(new ColorWeight(ColorPallette.RED, 68));
                        cw.Add(new ColorWeight(ColorPallette.PURPLE, 2));
                        cw.Add(new ColorWeight(ColorPallette.BLUE, 1));
                        break;
                    case 15:
                        cw.Add(new ColorWeight(ColorPallette.RED, 68));
                        cw.Add(new ColorWeight(ColorPallette.PURPLE, 2));
                        cw.Add(new ColorWeight(ColorPallette.BLUE, 1));
                        break;
                    case 16: cw.Add(new ColorWeight(ColorPallette.PURPLE, 20));
                        cw.Add(new ColorWeight(ColorPallette.BLUE, 40));
                        break;
                    case 17:
                        cw.Add(new ColorWeight(ColorPallette.BLUE, 68));
                        cw.Add(new ColorWeight(ColorPallette.PURPLE, 5));
                        break;
                }

                kinectColorWeights.Add(cw);
            }
        }
        private void createKinectAnimations()
        {

        }

        /// <summary>
        /// Works in a fixed order on each call: prune finished lines, add new ones, trigger zone
        /// audio, advance zone lines on even ticks only, then advance and redraw background and
        /// slice lines.
        /// </summary>
        public override void UpdateSprite()
        {
            //get the timeTick of the current sprite and parent canvas of the Sprite
            PathSprite pathSprite = (PathSprite)this.Sprite;

            for (int i = 0; i < TickLines.Count; i++)
            {
                TickLine line = TickLines[i];

                // A background line is pruned only once it is in phase 0 and its last height is at
                // or below the stage bottom; its path leaves the canvas with it, otherwise it
                // would stay drawn.
                if (line.curDirection == 0 && line.curY >= Stage.STAGE_HEIGHT)
                {
                    pathSprite.Parent.CanvasElement.Children.Remove(line.path);
                    TickLines.Remove(line);
                }
            }

            for (int i = 0; i < SliceLines.Count; i++)
            {
                TickLine line = SliceLines[i];

                // A slice is pruned on the update after it reaches phase 0, which happens once its
                // single tween finishes.
                if (line.curDirection == 0)
                {
                    pathSprite.Parent.CanvasElement.Children.Remove(line.path);
                    SliceLines.Remove(line);
                }
            }



            //background ticks
            if (doneFalling == true && TickLines.Count < 15)
            {
                // random.Next(0, 10) gives 0..9 and only 1 adds a line, so roughly one update in
                // ten adds one while fewer than 15 exist.
                int randomTick = random.Next(0, 10);

                if (randomTick == 1)
                {
                    // A roll of 1 out of 1..5 gives a long line of 200..399, the rest 50..149;
                    // startY 0 with minY 800 makes makeTickLine choose a random top.
                    int randLength = random.Next(1, 6);

                    if (randLength == 1)
                        TickLines.Add(makeTickLine(200, 400, 0, 0, 0, 800, ColorPallette.WHITE));
                    else
                        TickLines.Add(makeTickLine(50, 150, 0, 0, 0, 800, ColorPallette.WHITE));
                }
            }

            //add slices
            if (doneFalling == false)
            {
                // Adds exactly one slice per update; once the count passes 50 the next update
                // flips doneFalling instead. A slice lives for over a hundred updates, so 51 build
                // up before the first is pruned.
                if (SliceLines.Count <= 50)
                {

                    // Same long or short roll as the background lines; the 1090 passed as minY is
                    // replaced inside makeSliceLine.
                    int randLength = random.Next(1, 6);

                    if (randLength == 1)
                        SliceLines.Add(makeSliceLine(200, 400, 0, 0, 0, 1090, ColorPallette.WHITE));
                    else
                        SliceLines.Add(makeSliceLine(50, 150, 0, 0, 0, 1090, ColorPallette.WHITE));

                }
                else
                {
                    doneFalling = true;

                }
            }

            // Checks the audio sprites named TicksKinectAudio1 through TicksKinectAudio17; a
            // missing sprite, a negative zone index or one that has already played is skipped.
            for (int i = 1; i < 18; i++)
            {
                AudioSprite ticksKinectAudio = (AudioSprite)pathSprite.Stage.FindSprite("TicksKinectAudio" + i);
                if (ticksKinectAudio != null && ticksKinectAudio.kinectZone >= 0 && !ticksKinectAudio.hasPlayed)
                {
                    KinectManager.KinectZone kz = pathSprite.Stage.kinectManager.kinectZones[ticksKinectAudio.kinectZone];

                    // Plays only on the update where the zone holds a player and its TimeTick is
                    // exactly 5.
                    if (kz.containsPlayer && kz.TimeTick == 5)
                    {
                        ticksKinectAudio.Play();
                    }
                }
            }

            //speed of animationn
            if (pathSprite.TimeTick % 2 == 0)
            {

                //Kinect lines
                for (int z = 0; z < pathSprite.Stage.kinectManager.kinectZones.Count; z++)
                {
                    // This loop runs only on even sprite ticks, so zone lines are added, dropped
                    // and moved at half the rate of the other groups.
                    KinectManager.KinectZone kinectZone = pathSprite.Stage.kinectManager.kinectZones[z];

                    // Wraps the zone's counter back to 0 at 300, the same 300 passed to the tweens
                    // below.
                    if (kinectZone.TimeTick >= 300)
                    {
                        kinectZone.TimeTick = 0;
                    }

                    // random.Next(1, 10) is 1..9, so the step is a multiple of 3 from 3 to 27,
                    // drawn fresh on each pass for each zone.
                    int randomStep = random.Next(1, 10) * 3;//cm;

                    // Both targets come from the same tween of the zone counter with 300 and 50;
                    // the add target passes saveTick as the second argument and the remove target
                    // passes the zone's line count.
                    double nextTickToAdd = AnimationUtilities.Tween(kinectZone.TimeTick, kinectZone.saveTick, 300, 50);
                    double nextTickToRemove = AnimationUtilities.Tween(kinectZone.TimeTick, kinectZoneTicks[z].Count, 300, 50);

                    // A zone whose counter is ahead of its line count may gain one line on this
                    // pass; otherwise it may lose its newest line, so each pass changes a zone by
                    // at most one line.
                    if (kinectZone.TimeTick > kinectZoneTicks[z].Count)
                    {
                        if (kinectZone.saveTick < nextTickToAdd)
                        {
                            // Added a new TickLine
                            int kzWidth = Stage.STAGE_WIDTH / pathSprite.Stage.kinectManager.kinectZones.Count;
                            // kzWidth comes from integer division; for example, 18 zones on a
                            // stage 1800 wide give 100, so zone 3 starts at 300 and its lines get
                            // a start x in 250..349 and a length in 50..149.
                            int kzX = z * kzWidth;
                            // Each line already in the zone lifts the new one by randomStep, plus
                            // ten steps of margin: with 4 lines and a step of 9 the height is
                            // STAGE_HEIGHT - 36 - 90 = STAGE_HEIGHT - 126.
                            double startingHeight = Stage.STAGE_HEIGHT - (kinectZoneTicks[z].Count * randomStep) - (randomStep * 10);
                            System.Windows.Media.Color color = getWeightedColor(z);

                            // A height of 0 or less adds nothing, which caps how many lines a zone
                            // can stack.
                            if (startingHeight > 0)
                            {
                                // Passing the same value as startY and minY stops makeTickLine
                                // from replacing it, so startingHeight becomes the line's minY
                                // while its start stays the default below the stage.
                                kinectZoneTicks[z].Add(makeTickLine(kzWidth - 50, kzWidth + 50, kzX - 50, kzX + 50, startingHeight, startingHeight, color));
                            }
                        }
                    }
                    else if (nextTickToRemove > kinectZone.TimeTick)
                    {
                        // Takes the newest line, the last in the list, and detaches its path from
                        // the canvas before dropping it.
                        TickLine oldTick = kinectZoneTicks[z][kinectZoneTicks[z].Count - 1];
                        //Removed old TickLine
                        pathSprite.Parent.CanvasElement.Children.Remove(oldTick.path);
                        kinectZoneTicks[z].Remove(oldTick);
                    }

                    foreach (TickLine line in kinectZoneTicks[z])
                    {
                        // Zone paths are made on first draw and take the stroke and z-index of the
                        // sprite's style, unlike background and slice paths, which use z-index 0.
                        if (line.path == null)
                        {
                            line.path = new System.Windows.Shapes.Path();     //path is parent class
                            pathSprite.Parent.CanvasElement.Children.Add(line.path);
                            line.path.Stroke = new SolidColorBrush(line.color);
                            line.path.StrokeThickness = pathSprite.CurrentStyle.Stroke;

                            if (this.Sprite.CurrentStyle != null)
                            {
                                Panel.SetZIndex(line.path, this.Sprite.CurrentStyle.ZIndex);
                            }
                        }

                        Path myPath = line.path;

                        // Phase -1 tweens curY with startY as the first height and minY as the
                        // second (ease-out) over totalSteps. Phase 1 swaps them (ease-in), and
                        // phase 0 leaves curY where it stopped. Zone lines stay in phase 0 until
                        // the remove branch above takes them.
                        if (line.curDirection > 0 && line.curStep >= 0)
                        {
                            if (line.curStep <= line.totalSteps)
                            {
                                line.curY = AnimationUtilities.Tween(line.curStep, line.minY, line.startY, line.totalSteps, PennerDoubleAnimation.Equations.QuadEaseIn);
                            }
                            else
                            {
                                line.curDirection = 0;
                                line.curStep = 0;
                            }
                        }
                        else if (line.curDirection < 0)
                        {
                            if (line.curStep <= line.totalSteps)
                            {
                                line.curY = AnimationUtilities.Tween(line.curStep, line.startY, line.minY, line.totalSteps, PennerDoubleAnimation.Equations.QuadEaseOut);
                            }
                            else
                            {
                                // The second phase always lasts 100 steps, whatever totalSteps the
                                // line was built with.
                                line.totalSteps = 100;
                                line.curDirection = 1;
                                line.curStep = 0;
                            }
                        }


                        // The step advances in every phase, including 0, so after a phase change
                        // resets it to 0 the new phase's first tween uses step 1.
                        line.curStep++;


                        // The geometry is rebuilt on every pass as one horizontal segment from
                        // startX to startX + length at curY.
                        List<System.Windows.Point> points = new List<System.Windows.Point>();

                        points.Add(new System.Windows.Point(line.startX, line.curY));
                        points.Add(new System.Windows.Point(line.startX + line.length, line.curY));

                        System.Windows.Media.PathGeometry geometry = new System.Windows.Media.PathGeometry();
                        System.Windows.Media.PathFigure figure = new System.Windows.Media.PathFigure();
                        figure.StartPoint = points[0];
                        System.Windows.Media.LineSegment segment = new System.Windows.Media.LineSegment(points[1], true);
                        figure.Segments.Add(segment);
                        geometry.Figures.Add(figure);

                        myPath.Data = geometry;
                    }
                }


            }

            // Background lines advance on every update, not only on even ticks, through the same
            // phase cycle as zone lines.
            foreach (TickLine line in TickLines)
            {
                if (line.path == null)
                {
                    line.path = new System.Windows.Shapes.Path();     //path is parent class
                    pathSprite.Parent.CanvasElement.Children.Add(line.path);
                    line.path.Stroke = new SolidColorBrush(line.color);
                    line.path.StrokeThickness = pathSprite.CurrentStyle.Stroke;
                    Panel.SetZIndex(line.path, 0);
                }

                Path myPath = line.path;



                if (line.curDirection > 0 && line.curStep >= 0)
                {
                    if (line.curStep <= line.totalSteps)
                    {
                        line.curY = AnimationUtilities.Tween(line.curStep, line.minY, line.startY, line.totalSteps, PennerDoubleAnimation.Equations.QuadEaseIn);
                    }
                    else
                    {
                        // A finished background line keeps its last curY; the prune at the top of
                        // the next update removes it only if that height is at or below the stage
                        // bottom.
                        line.curDirection = 0;
                        line.curStep = 0;
                    }
                }
                else if (line.curDirection < 0)
                {
                    if (line.curStep <= line.totalSteps)
                    {
                        line.curY = AnimationUtilities.Tween(line.curStep, line.startY, line.minY, line.totalSteps, PennerDoubleAnimation.Equations.QuadEaseOut);
                    }
                    else
                    {
                        line.totalSteps = 100;
                        line.curDirection = 1;
                        line.curStep = 0;
                    }
                }

                line.curStep++;


                List<System.Windows.Point> points = new List<System.Windows.Point>();

                points.Add(new System.Windows.Point(line.startX, line.curY));
                points.Add(new System.Windows.Point(line.startX + line.length, line.curY));

                System.Windows.Media.PathGeometry geometry = new System.Windows.Media.PathGeometry();
                System.Windows.Media.PathFigure figure = new System.Windows.Media.PathFigure();
                figure.StartPoint = points[0];
                System.Windows.Media.LineSegment segment = new System.Windows.Media.LineSegment(points[1], true);
                figure.Segments.Add(segment);
                geometry.Figures.Add(figure);

                myPath.Data = geometry;

            }



            // Each slice runs a single tween, with startY (one of the set heights) as the first
            // height and minY (just below the stage) as the second, using ease-in, and is then
            // pruned.
            foreach (TickLine line in SliceLines)
            {
                if (line.path == null)
                {
                    line.path = new System.Windows.Shapes.Path();     //path is parent class
                    pathSprite.Parent.CanvasElement.Children.Add(line.path);
                    line.path.Stroke = new SolidColorBrush(line.color);
                    line.path.StrokeThickness = pathSprite.CurrentStyle.Stroke;
                    Panel.SetZIndex(line.path, 0);
                }

                Path myPath = line.path;

                // Forcing phase 1 on every pass means the phase -1 branch never runs for slices.
                // The 0 set below still reaches the prune, because the prune runs at the start of
                // the next update, before this line.
                line.curDirection = 1;

                if (line.curDirection > 0 && line.curStep >= 0)
                {
                    if (line.curStep <= line.totalSteps)
                    {
                        line.curY = AnimationUtilities.Tween(line.curStep, line.startY, line.minY, line.totalSteps, PennerDoubleAnimation.Equations.QuadEaseIn);
                    }
                    else
                    {
                        // A slice tweens over steps 0..100, turns to phase 0 on the next update
                        // and is pruned on the one after, about 103 updates after it was added.
                        line.curDirection = 0;
                        line.curStep = 0;
                    }
                }


                line.curStep++;


                List<System.Windows.Point> points = new List<System.Windows.Point>();

                points.Add(new System.Windows.Point(line.startX, line.curY));
                points.Add(new System.Windows.Point(line.startX + line.length, line.curY));

                System.Windows.Media.PathGeometry geometry = new System.Windows.Media.PathGeometry();
                System.Windows.Media.PathFigure figure = new System.Windows.Media.PathFigure();
                figure.StartPoint = points[0];
                System.Windows.Media.LineSegment segment = new System.Windows.Media.LineSegment(points[1], true);
                figure.Segments.Add(segment);
                geometry.Figures.Add(figure);

                myPath.Data = geometry;

            }








        }

        /// <summary>
        /// Draws a color from zone i's table in proportion to its weights. The budget sums the
        /// non-negative weights, for example 20 + 40 = 60 for zone 16. There r in 0..59 then gives
        /// PURPLE for 0..19 and BLUE for 20..59.
        /// </summary>
        private System.Windows.Media.Color getWeightedColor(int i)
        {
            List<ColorWeight> colorWeights = kinectColorWeights[i];
            int weightBudget = 0;
            foreach (ColorWeight c in colorWeights)
            {
                if (c.weight >= 0)
                {
                    weightBudget += c.weight;
                }
            }

            int r = random.Next(0, weightBudget);

            for (int j = 0; j < colorWeights.Count; j++)
            {
                // Walks the running total of the weights and returns the color whose share holds
                // r. For zone 2, r = 0..67 gives CYAN, 68..69 TEAL and 70 GREEN. When nothing
                // matches, the first entry is used.
                if (colorWeights[j].weight >= 0)
                {
                    if (r < colorWeights[j].weight)
                        return colorWeights[j].color;
                    r -= colorWeights[j].weight;
                }
            }
            return colorWeights[0].color;
        }

        /// <summary>
        /// Builds a line with a length in minLength..maxLength-1 and a random start x, in phase -1
        /// at step 0 with 100 steps. The local startY is never stored on the line, so it keeps the
        /// default start just below the stage.
        /// </summary>
        private TickLine makeTickLine(int minLength, int maxLength, int minX, int maxX, double startY, double minY, System.Windows.Media.Color color)
        {
            double length = random.Next(minLength, maxLength);
            double posX;


            // Both bounds 0 mean anywhere on the stage with 100 of margin on each side, counting
            // the line's own length: x falls in 100..STAGE_WIDTH - length - 101.
            if (minX == 0 && maxX == 0)
            {
                posX = random.Next(100, (int)(Stage.STAGE_WIDTH - (length + 100)));
            }
            else
            {
                posX = random.Next(minX, maxX);
            }

            // Different startY and minY ask for a random top: minY becomes a value from the given
            // minY up to STAGE_HEIGHT - 191, for example 800..STAGE_HEIGHT - 191. Equal values
            // keep minY as given.
            if (startY != minY)
            {
                startY = Stage.STAGE_HEIGHT + 10;
                minY = random.Next((int)minY, (int)startY - 200);
            }

            double upSpeed = 0;

            // upSpeed is 5..7 only when minY is less than the local startY; zone lines pass equal
            // values and get 0.
            if (minY < startY)
            {
                upSpeed = random.Next(5, 8);
            }

            // White lines are recolored on some rolls: random.Next(1, 20) gives 1..19, and 1, 2
            // and 3 give green, red and cyan, so about 3 in 19 change and the rest stay white.
            if (color == ColorPallette.WHITE)
            {
                int randomRoll = random.Next(1, 20);
                switch (randomRoll)
                {
                    case 1: color = ColorPallette.GREEN; break;
                    case 2: color = ColorPallette.RED; break;
                    case 3: color = ColorPallette.CYAN; break;
                }
            }

            TickLine returnLine = new TickLine()
            {
                startX = posX,
                minY = minY,
                length = length,
                upSpeed = upSpeed,
                totalSteps = 100,
                color = color
            };

            return returnLine;
        }


        /// <summary>
        /// Builds a slice the way makeTickLine builds a line, but stores its own start height and
        /// never recolors it.
        /// </summary>
        private TickLine makeSliceLine(int minLength, int maxLength, int minX, int maxX, double startY, double minY, System.Windows.Media.Color color)
        {
            double length = random.Next(minLength, maxLength);
            //these are the safe spots for the white slices to intersect with one another.  At 50 slices, all should be even since there is a limit of 15, not 25
            //36 is much lower than 100 so the speeds are much higher, that combined with height difference equalizes the speed
            double[] intersectPlaces = new double[] { 30, 40, 50, 60, 70, 135, 145, 155, 165, 175, 245, 255, 265, 275, 285, 355, 365, 375, 385, 395, 465, 475, 485, 495, 505 };

            double posX;

            if (minX == 0 && maxX == 0)
            {
                posX = random.Next(100, (int)(Stage.STAGE_WIDTH - (length + 100)));
            }
            else
            {
                posX = random.Next(minX, maxX);
            }

            // Different startY and minY pick one of the 25 set heights as startY and put minY just
            // below the stage at STAGE_HEIGHT + 10, replacing the minY passed in.
            if (startY != minY)
            {
                startY = intersectPlaces[random.Next(0, intersectPlaces.Length)];
                minY = Stage.STAGE_HEIGHT + 10;
            }

            double upSpeed = 0;

            // With those values startY is less than minY on any stage taller than 495, so upSpeed
            // is then 5..7.
            if (startY < minY)
            {
                upSpeed = random.Next(5, 8);
            }

            TickLine returnLine = new TickLine()
            {
                startX = posX,
                startY = startY,
                minY = minY,
                length = length,
                upSpeed = upSpeed,
                totalSteps = 100,
                color = color
            };

            return returnLine;
        }

        /// <summary>
        /// Detaches every line's path from the given canvas and nulls it, but keeps all three line
        /// lists. The next UpdateSprite therefore re-creates and re-adds each path, and the lines
        /// carry on from their saved state.
        /// </summary>
        public override void ClearCanvas(Canvas canvas)
        {

            foreach (TickLine tl in TickLines)
            {
                if (tl.path != null)
                {
                    canvas.Children.Remove(tl.path);
                    tl.path = null;
                }
            }
            foreach (TickLine tl in SliceLines)
            {
                if (tl.path != null)
                {
                    canvas.Children.Remove(tl.path);
                    tl.path = null;
                }
            }

            for(int i = 0; i < kinectZoneTicks.Count; i++)
            {
                foreach (TickLine tl in kinectZoneTicks[i])
                {
                    if (tl.path != null)
                    {
                        canvas.Children.Remove(tl.path);
                        tl.path = null;
                    }
                }
            }
            // Reopens the slice phase: slices are added again only while 50 or fewer exist, and
            // background lines stop being added until the flag flips back.
            doneFalling = false;

        }
    }
}
