/*
 * Animates an arrow along a chain of straight legs on a WPF canvas, drawing it one leg at a time
 * and then erasing it leg by leg. The constructor reads comma-separated per-leg settings from the
 * argument dictionary and turns the guide points into ArrowSegment objects. Each ArrowSegment
 * works out its parallel lines and its draw and undraw step counts up front. UpdateSprite is
 * called once per tick and runs a small state machine held in curSegment, curStep and doneDrawing:
 * draw each leg, hold, hold again after the last leg, undraw each leg, then clear. The Create
 * methods rebuild Path geometry for the current tick, and ClearCanvas and Stop reset the shapes
 * and the counters for a later run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls;
using PennerDoubleAnimation;


namespace PelvaTix {
    class SegmentArrowBehavior : SpriteBehavior {

        /// <summary>
        /// curStep counts ticks within the current leg or hold and goes back to 0 at every phase
        /// change. segmentHoldTime and drawHoldTime are tick counts, not seconds, because they are
        /// compared directly against curStep.
        /// </summary>
        private double startX, startY, endX, endY, speed, curStep, 
                       segmentHoldTime, drawHoldTime;
        /// <summary>
        /// Index of the leg being drawn or undrawn. Once it passes the last leg, UpdateSprite
        /// either enters the hold branch (while drawing) or clears the canvas (after undrawing).
        /// </summary>
        private int curSegment;
        /// <summary>
        /// Only "MULTILINE" and "SOLID" are matched below, and the comparison is case-sensitive.
        /// Any other value builds five-line segments, but no line, head or corner geometry is ever
        /// assigned to them.
        /// </summary>
        private string pathResourceName, arrowType = "MULTILINE";
        /// <summary>
        /// False during the drawing phase and true during the undrawing phase. It is set at the end
        /// of the final hold and cleared only by Stop.
        /// </summary>
        private bool doneDrawing;
        private List<ArrowSegment> segments;
        /// <summary>
        /// Corner points of the arrow's route. Each consecutive pair becomes one leg, so n points
        /// give n-1 segments.
        /// </summary>
        private List<Point> guidePoints;
		/// <summary>
		/// Per-leg overrides, matched to legs by position. A list shorter than the leg count leaves
		/// the remaining legs on their defaults.
		/// </summary>
		private List<Color> segmentColors = new List<Color>();
		private List<int> segmentDrawSpeeds = new List<int>();
		private List<int> segmentUndrawSpeeds = new List<int>();
		private List<int> segmentZIndexes = new List<int>();
		private List<PennerDoubleAnimation.Equations> segmentDrawEasingFunctions =  new List<PennerDoubleAnimation.Equations>();
		private List<PennerDoubleAnimation.Equations> segmentUndrawEasingFunctions = new List<PennerDoubleAnimation.Equations>();

        public SegmentArrowBehavior(string id, Sprite sprite, Dictionary<string, string> args) {

            BehaviorType = Type.SegmentArrowBehavior;
            this.ID = id;
            this.Sprite = sprite;
            this.Arguments = args;

            // Any missing key or parse failure stops the load with an error that names this
            // behaviour.
            try { //try to fetch some arguments from the sprite

                // The four coordinates are read together, so supplying StartLeft without the other
                // three raises a missing-key error through the catch below.
                if (args.ContainsKey("StartLeft")) {
                    startX = Double.Parse(args["StartLeft"]);
                    startY = Double.Parse(args["StartTop"]);
                    endX = Double.Parse(args["EndLeft"]);
                    endY = Double.Parse(args["EndTop"]);
                }

                // A path resource takes priority over the start and end coordinates when the guide
                // points are built.
                if (args.ContainsKey("PathResource")) {
                    pathResourceName = args["PathResource"];
                }

                if (args.ContainsKey("ArrowType")) {
                    arrowType = args["ArrowType"];
                }

				if (args.ContainsKey("SegmentColors")) {
					string segmentColorString = args["SegmentColors"];
					foreach (string segmentColor in segmentColorString.Split(',')) {
						segmentColors.Add(XMLUtilities.GetColorfromString(segmentColor));
					}
				}

				if (args.ContainsKey("SegmentZIndexes")) {
					string segmentZIndexString = args["SegmentZIndexes"];
					// Entries are split on commas only. An empty entry, such as one left by a
					// trailing comma, makes Int32.Parse throw, and the catch turns that into an
					// ArgumentException.
					foreach (string segmentZIndex in segmentZIndexString.Split(',')) {
						segmentZIndexes.Add(Int32.Parse(segmentZIndex));
					}
				}

                // Speeds here are whole numbers, while the shared Speed below may be fractional.
                if (args.ContainsKey("SegmentDrawSpeeds")) {
                    string segmentDrawSpeedString = args["SegmentDrawSpeeds"];
                    foreach (string segmentDrawSpeed in segmentDrawSpeedString.Split(',')) {
                        segmentDrawSpeeds.Add(Int32.Parse(segmentDrawSpeed));
                    }
                }

                if (args.ContainsKey("SegmentUndrawSpeeds")) {
                    string segmentUndrawSpeedString = args["SegmentUndrawSpeeds"];
                    foreach (string segmentUndrawSpeed in segmentUndrawSpeedString.Split(',')) {
                        segmentUndrawSpeeds.Add(Int32.Parse(segmentUndrawSpeed));
                    }
                }

                // Ticks to wait after a leg finishes drawing before the next leg starts.
                // UpdateSprite adds this to the leg's drawSegsteps.
                if (args.ContainsKey("SegmentHoldTime")) {
                    segmentHoldTime = Double.Parse(args["SegmentHoldTime"]);
                }

                // Ticks to wait after the last leg is drawn before undrawing begins.
                if (args.ContainsKey("DrawHoldTime")) {
                    drawHoldTime = Double.Parse(args["DrawHoldTime"]);
                }

				// Easing names are applied by position, like the other lists. They only reach
				// Tween for SOLID arrows, because the multiline line method does not pass them.
				if (args.ContainsKey("SegmentDrawEasingFunctions")) {
					string segmentDrawEasingFunctionString = args["SegmentDrawEasingFunctions"];
					foreach (string segmentDrawEasingFunction in segmentDrawEasingFunctionString.Split(',')) {
						segmentDrawEasingFunctions.Add(XMLUtilities.GetEasingFunctionFromString(segmentDrawEasingFunction));
					}
				}

				if (args.ContainsKey("SegmentUndrawEasingFunctions")) {
					string segmentUndrawEasingFunctionString = args["SegmentUndrawEasingFunctions"];
					foreach (string segmentUndrawEasingFunction in segmentUndrawEasingFunctionString.Split(',')) {
						segmentUndrawEasingFunctions.Add(XMLUtilities.GetEasingFunctionFromString(segmentUndrawEasingFunction));
					}
				}

                // Speed is the only required key. It is the fallback draw and undraw speed for any
                // leg without its own entry.
                speed = Double.Parse(args["Speed"]);
                
            } catch (Exception e) {
                // The caught exception is kept as the inner exception, and the message is prefixed
                // with the behaviour id.
                throw new ArgumentException("Behavior " + id + ": " + e.Message, e);
            }

            if (pathResourceName == null) { //no path given, assume simple line
                // Without PathResource and without StartLeft the coordinates stay 0. That gives a
                // single zero-length leg from (0,0) to (0,0).
                guidePoints = new List<Point>();
                guidePoints.Add(new Point(startX, startY));
                guidePoints.Add(new Point(endX, endY));
            } else { //path given, use path
                // If this returns fewer than two points, no segments are built, and UpdateSprite
                // goes straight to the final hold and then to clearing.
                guidePoints = PathUtilities.GetPointsFromResource(pathResourceName);
            }

            segments = new List<ArrowSegment>();

            // Example: four guide points give three legs, i = 0..2. With SegmentDrawSpeeds "4,8",
            // the third leg falls back to Speed.
            for (int i = 0; i < guidePoints.Count-1; i++) {

                Point startPoint = guidePoints[i];
                Point endPoint = guidePoints[i + 1];

                // Each leg starts from these defaults: white, the shared Speed, the ArrowSegment
                // easing defaults and z-index 0.
                Color c = ColorPallette.WHITE;
				
				if (segmentColors.Count > i) {
					c = segmentColors[i];
				}

                double drawSpeed = speed;
                double undrawSpeed = speed;

                if (segmentDrawSpeeds.Count > i) {
                    drawSpeed = segmentDrawSpeeds[i];
                }

                if (segmentUndrawSpeeds.Count > i) {
                    undrawSpeed = segmentUndrawSpeeds[i];
                }

                ArrowSegment s = new ArrowSegment(startPoint, endPoint, drawSpeed, undrawSpeed, 0, 5, c);

                // Solid legs get a single line. On horizontal legs 25 is taken off the far end,
                // and on vertical legs 25 is taken off the near end.
                if (arrowType == "SOLID") {
                    s = new ArrowSegment(startPoint, endPoint, drawSpeed, undrawSpeed, 25, 1, c);
                }

				if (segmentDrawEasingFunctions.Count > i) {
					s.DrawEasingFunction = segmentDrawEasingFunctions[i];
				}

				if (segmentUndrawEasingFunctions.Count > i) {
					s.UndrawEasingFunction = segmentUndrawEasingFunctions[i];
				}

				if (segmentZIndexes.Count > i) {
					s.zIndex = segmentZIndexes[i];
				}

                segments.Add(s);
            }

            
        }

        /// <summary>
        /// Advances the animation by one tick. In the draw phase each leg is redrawn for curStep
        /// 0..drawSegsteps and then held for segmentHoldTime ticks. After the last leg, the else
        /// branch holds for drawHoldTime ticks, sets doneDrawing and restarts at leg 0. In the
        /// undraw phase each leg shrinks over undrawSegsteps ticks with no hold. Once the last leg
        /// is undrawn, the first check clears the canvas on every call until Stop resets the
        /// counters.
        /// </summary>
        public override void UpdateSprite() {
            
            // The cast requires this behavior to be attached to a PathSprite. All shapes go into
            // the canvas of the sprite's parent.
            PathSprite pSprite = (PathSprite)Sprite;
            

            // Undraw has finished, so the shapes are removed on every later call, not just once.
            // The arrow stays gone until Stop restarts it.
            if (doneDrawing && curSegment > segments.Count-1) {
                this.ClearCanvas(pSprite.Parent.CanvasElement);
                return;
            }

            if (curSegment < segments.Count) {
                ArrowSegment currentSegment = segments[curSegment];

                // The <= allows one extra tick at curStep == step count, where the Create methods
                // draw the finished line. During the hold ticks after it nothing is redrawn, and
                // the leg keeps its last geometry. Example: drawSegsteps 50 redraws on ticks
                // 0..50.
                if (curStep <= currentSegment.drawSegsteps && !doneDrawing
                    || curStep <= currentSegment.undrawSegsteps && doneDrawing) {


                    // A solid corner joins the previous leg to this one, so the first leg has
                    // none. The corner is rebuilt whole on every draw tick and removed on the
                    // first undraw tick of its leg.
                    if (arrowType == "SOLID" && curSegment > 0) { 

                        if (!doneDrawing) {

                            if (currentSegment.turnPath == null) {
                               
                                // Each turnPath is created once and kept on the segment, so later
                                // ticks replace its geometry instead of adding new shapes.
                                // ClearCanvas nulls it so that a new run adds a fresh one.
                                currentSegment.turnPath = new Path();
                                pSprite.Parent.CanvasElement.Children.Add(currentSegment.turnPath);
                            }

                            // Stroke, thickness and z-index are set only when the sprite has a
                            // style. Without one, the shape keeps whatever values it already had.
                            if (pSprite.CurrentStyle != null) {

                                currentSegment.turnPath.Stroke = new SolidColorBrush(currentSegment.color);
                                currentSegment.turnPath.StrokeThickness = pSprite.CurrentStyle.Stroke;
                                Canvas.SetZIndex(currentSegment.turnPath, currentSegment.zIndex);
                            }
                   
                            CreateSolidCorner(currentSegment.turnPath, segments[curSegment-1], currentSegment, currentSegment.color);

                        } else {

                            if (currentSegment.turnPath != null) {
                                pSprite.Parent.CanvasElement.Children.Remove(currentSegment.turnPath);
                                currentSegment.turnPath = null;
                            }
                        }
                    }//if solid arrow

                


                    // All lines of the leg are moved with the same curStep, so they grow side by
                    // side. Each path is added to the canvas on first use and reused afterwards.
                    foreach (ArrowSegment.SegmentLine l in currentSegment.lines) {

                        if (l.path == null) {
                            l.path = new Path();
                            pSprite.Parent.CanvasElement.Children.Add(l.path);
                        }

                        Path line = l.path;


                    if (pSprite.CurrentStyle != null) {

                        line.Stroke = new SolidColorBrush(currentSegment.color);

                        if (arrowType == "MULTILINE") {
                            line.StrokeThickness = pSprite.CurrentStyle.Stroke;
                        }

                        // Solid lines are a fixed 50 thick, whereas multiline lines take their
                        // thickness from the style's stroke.
                        if (arrowType == "SOLID") {
                            line.StrokeThickness = 50;
                        }
                        Canvas.SetZIndex(line, currentSegment.zIndex);
                    }

                        // Lines are updated before the arrowhead because the line methods write
                        // l.curPoint, which the head methods read in this same tick.
                        if (arrowType == "MULTILINE") {
                            CreateMultilineArrow(line, currentSegment, l, currentSegment.color);
                        }

                        if (arrowType == "SOLID") {
                            CreateSolidArrow(line, currentSegment, l, currentSegment.color);
                        }


                    }


                    // The head is redrawn only while drawing. During undraw it stays where the
                    // last drawn leg left it until ClearCanvas removes it.
                    if (!doneDrawing) {

                        Path arrowhead = null;

                        // One arrowhead Path is shared by all legs and stored as the sprite's
                        // CanvasElement. The head therefore jumps to each new leg rather than each
                        // leg keeping its own.
                        if (pSprite.CanvasElement == null) {
                            arrowhead = new Path();
                            pSprite.CanvasElement = arrowhead;

                            pSprite.Parent.CanvasElement.Children.Add(arrowhead);
                        } else { //already made an arrow, draw over old arrow
                            arrowhead = (Path)pSprite.CanvasElement;
                        }

                        if (pSprite.CurrentStyle != null) {

                            arrowhead.Stroke = new SolidColorBrush(currentSegment.color);
                            arrowhead.StrokeThickness = pSprite.CurrentStyle.Stroke;
                            Canvas.SetZIndex(arrowhead, currentSegment.zIndex);

                        }

                        if (arrowType == "MULTILINE") {
                            CreateMultilineArrowhead(arrowhead, currentSegment, currentSegment.color);
                        }

                        if (arrowType == "SOLID") {
                            CreateSolidArrowhead(arrowhead, currentSegment, currentSegment.color);
                        }


                    } //if not done drawing




                } //check for completing segment

                // Advance rule, for example with drawSegsteps 50 and segmentHoldTime 10: curStep
                // reaches 61 on the 61st call, so the leg occupies 61 ticks. While undrawing, a
                // leg with undrawSegsteps 50 moves on when curStep reaches 51.
                curStep += 1;

                if (curStep > currentSegment.drawSegsteps + segmentHoldTime && !doneDrawing
                    || curStep > currentSegment.undrawSegsteps && doneDrawing) {
                    curSegment += 1;
                    curStep = 0;

                }


            } else { //reached the end, now on hold

                // Final hold: curStep counts up to drawHoldTime, then the behaviour switches to
                // undrawing from leg 0.
                curStep += 1;
                if (curStep > drawHoldTime && !doneDrawing) {

                    doneDrawing = true;
                    curSegment = 0;
                    curStep = 0;
                }


            } //if hold
            
        } //update


        //---- gets a line path, represented by a segment: which starts and ends at the segment points, but tweens
        //the points based on curStep steps of the animations
        private void CreateSolidArrow(Path p, ArrowSegment segment, ArrowSegment.SegmentLine l, Color c) {

            List<Point> linePoints = new List<Point>();

            // Undraw moves the start toward the end using the undraw easing, so the line shrinks
            // into its far end. curPoint is left alone because the head is not redrawn while
            // undrawing.
            if (doneDrawing && curStep < segment.undrawSegsteps) {
                double x = AnimationUtilities.Tween(curStep, l.startPoint.X, l.endPoint.X, segment.undrawSegsteps, segment.UndrawEasingFunction);
                double y = AnimationUtilities.Tween(curStep, l.startPoint.Y, l.endPoint.Y, segment.undrawSegsteps, segment.UndrawEasingFunction);
                linePoints.Add(new Point(x, y));
                linePoints.Add(new Point(l.endPoint.X, l.endPoint.Y));
            }


            else if (!doneDrawing && curStep < segment.drawSegsteps) {
                // Draw grows the line out from its start using the draw easing, and the moving tip
                // is stored in curPoint for the head to follow.
                linePoints.Add(new Point(l.startPoint.X, l.startPoint.Y));
                double x = AnimationUtilities.Tween(curStep, l.startPoint.X, l.endPoint.X, segment.drawSegsteps, segment.DrawEasingFunction);
                double y = AnimationUtilities.Tween(curStep, l.startPoint.Y, l.endPoint.Y, segment.drawSegsteps, segment.DrawEasingFunction);
                l.curPoint = new Point(x, y);
                linePoints.Add(new Point(x, y));
            }
            else if (!doneDrawing) {
                // At curStep == drawSegsteps (the extra tick allowed by UpdateSprite) the line is
                // drawn at full length and curPoint snaps exactly to the end.
                l.curPoint = l.endPoint;
                linePoints.Add(new Point(l.startPoint.X, l.startPoint.Y));
                linePoints.Add(new Point(l.endPoint.X, l.endPoint.Y));
            }
            else if (doneDrawing) {
                // At curStep == undrawSegsteps both points sit on the end. This leaves a
                // zero-length line that stays until ClearCanvas.
                linePoints.Add(new Point(l.endPoint.X, l.endPoint.Y));
                linePoints.Add(new Point(l.endPoint.X, l.endPoint.Y));
            }

            // A new geometry is built each tick and assigned to Data, replacing the previous
            // frame's shape.
            PathGeometry pg = new PathGeometry();
            PathFigure pf = new PathFigure();
            pf.StartPoint = linePoints[0];
            LineSegment ls = new LineSegment(linePoints[1], true);
            pf.Segments.Add(ls);
            pg.Figures.Add(pf);
            p.Data = pg;

        }//route build
        /// <summary>
        /// Same four cases as CreateSolidArrow, but Tween is called without the segment's easing
        /// functions. The per-leg DrawEasingFunction and UndrawEasingFunction settings therefore
        /// have no effect on multiline lines.
        /// </summary>
        private void CreateMultilineArrow(Path p, ArrowSegment segment, ArrowSegment.SegmentLine l, Color c) {

            List<Point> linePoints = new List<Point>();
            if (doneDrawing && curStep < segment.undrawSegsteps) {
                double x = AnimationUtilities.Tween(curStep, l.startPoint.X, l.endPoint.X, segment.undrawSegsteps);
                double y = AnimationUtilities.Tween(curStep, l.startPoint.Y, l.endPoint.Y, segment.undrawSegsteps);
                linePoints.Add(new Point(x, y));
                linePoints.Add(new Point(l.endPoint.X, l.endPoint.Y));
            }
            else if (!doneDrawing && curStep < segment.drawSegsteps) {
                linePoints.Add(new Point(l.startPoint.X, l.startPoint.Y));
                double x = AnimationUtilities.Tween(curStep, l.startPoint.X, l.endPoint.X, segment.drawSegsteps);
                double y = AnimationUtilities.Tween(curStep, l.startPoint.Y, l.endPoint.Y, segment.drawSegsteps);
                l.curPoint = new Point(x, y);
                linePoints.Add(new Point(x, y));
            }
            else if (!doneDrawing) {
                l.curPoint = l.endPoint;
                linePoints.Add(new Point(l.startPoint.X, l.startPoint.Y));
                linePoints.Add(new Point(l.endPoint.X, l.endPoint.Y));
            }
            else {
                linePoints.Add(new Point(l.endPoint.X, l.endPoint.Y));
                linePoints.Add(new Point(l.endPoint.X, l.endPoint.Y));
            }

            PathGeometry pg = new PathGeometry();
            PathFigure pf = new PathFigure();
            pf.StartPoint = linePoints[0];
            LineSegment ls = new LineSegment(linePoints[1], true);
            pf.Segments.Add(ls);
            pg.Figures.Add(pf);
            p.Data = pg;

        }//route build

        //for solid arrowhead, need to draw a filled shape from the curPoint to a specific offset...

        private void CreateSolidArrowhead(Path p, ArrowSegment segment, Color c) {

            // Only the single solid line exists, and CreateSolidArrow wrote its curPoint earlier
            // in this tick.
            ArrowSegment.SegmentLine route = segment.lines[0];

            List<Point> headPoints = new List<Point>();

            // Right-pointing head: a closed triangle with its base on curPoint, spanning 50 above
            // and below, and its tip 50 ahead. Example: curPoint (200,100) gives (200,50),
            // (250,100), (200,150) and back to (200,50).
            if (route.startPoint.Y == route.endPoint.Y && route.startPoint.X < route.endPoint.X) {

                headPoints.Add(new Point(route.curPoint.X, route.curPoint.Y - 50));
                headPoints.Add(new Point(route.curPoint.X + 50, route.curPoint.Y));
                headPoints.Add(new Point(route.curPoint.X, route.curPoint.Y + 50));
                headPoints.Add(new Point(route.curPoint.X, route.curPoint.Y - 50));

            }
            else if (route.startPoint.Y == route.endPoint.Y && route.startPoint.X > route.endPoint.X) {

                headPoints.Add(new Point(route.curPoint.X, route.curPoint.Y - 50));
                headPoints.Add(new Point(route.curPoint.X - 50, route.curPoint.Y));
                headPoints.Add(new Point(route.curPoint.X, route.curPoint.Y + 50));
                headPoints.Add(new Point(route.curPoint.X, route.curPoint.Y - 50));
            }

            //---

            if (route.startPoint.X == route.endPoint.X && route.startPoint.Y < route.endPoint.Y) {

                // Vertical legs rotate the same triangle. The base spans 50 to the left and right
                // of curPoint, and the tip lies 50 along the direction of travel.
                headPoints.Add(new Point(route.curPoint.X - 50, route.curPoint.Y));
                headPoints.Add(new Point(route.curPoint.X, route.curPoint.Y + 50));
                headPoints.Add(new Point(route.curPoint.X + 50, route.curPoint.Y));
                headPoints.Add(new Point(route.curPoint.X - 50, route.curPoint.Y));


            }
            else if (route.startPoint.X == route.endPoint.X && route.startPoint.Y > route.endPoint.Y) {

                headPoints.Add(new Point(route.curPoint.X + 50, route.curPoint.Y));
                headPoints.Add(new Point(route.curPoint.X, route.curPoint.Y - 50));
                headPoints.Add(new Point(route.curPoint.X - 50, route.curPoint.Y));
                headPoints.Add(new Point(route.curPoint.X + 50, route.curPoint.Y));

            }

            // A diagonal or zero-length leg gets no head.
            if (headPoints.Count == 0) {
                p.Data = null;
                return;
            }

            // Fill turns the outline into a solid shape, and the stroke set in UpdateSprite, if
            // any, outlines it.
            p.Fill = new SolidColorBrush(c);

            PathGeometry pg = new PathGeometry();
            PathFigure pf = new PathFigure();
            pf.StartPoint = headPoints[0];

            for (int i = 1; i < headPoints.Count; i++) {
                LineSegment ls = new LineSegment(headPoints[i], true);
                pf.Segments.Add(ls);
            }

            pg.Figures.Add(pf);
            p.Data = pg;

        }//create solid arrowhead


        /// <summary>
        /// Builds the multiline head as separate two-point strokes around line index 2, the middle
        /// of the five lines, whose curPoint CreateMultilineArrow set this tick. Each pair of
        /// consecutive headPoints is one stroke, so every branch adds points in pairs. A diagonal
        /// or zero-length leg adds none and leaves an empty geometry.
        /// </summary>
        private void CreateMultilineArrowhead(Path p, ArrowSegment segment, Color c) {
            ArrowSegment.SegmentLine route = segment.lines[2];

            List<Point> headPoints = new List<Point>();

            if (route.startPoint.Y == route.endPoint.Y && route.startPoint.X < route.endPoint.X) {

                // Two diagonal strokes run from the tip, 50 ahead of curPoint, back to points 50
                // above and below it.
                headPoints.Add(new Point(route.curPoint.X + 50, route.curPoint.Y));
                headPoints.Add(new Point(route.curPoint.X, route.curPoint.Y - 50));

                headPoints.Add(new Point(route.curPoint.X + 50, route.curPoint.Y));
                headPoints.Add(new Point(route.curPoint.X, route.curPoint.Y + 50));

                // Five rounds of short strokes parallel to the leg fill the head, each mirrored
                // above and below. Round i runs from curPoint out (i+1)*10 at a height of 40 -
                // i*10. So i=0 gives a 10-long stroke 40 off the line, and i=4 gives a 50-long
                // stroke on the line itself, where the two mirrored strokes coincide.
                for (int i = 0; i < 5; i++) {
                    headPoints.Add(new Point(route.curPoint.X + ((i + 1) * 10), route.curPoint.Y - (40 - (i * 10))));
                    headPoints.Add(new Point(route.curPoint.X, route.curPoint.Y - (40 - (i * 10))));

                    headPoints.Add(new Point(route.curPoint.X + ((i + 1) * 10), route.curPoint.Y + (40 - (i * 10))));
                    headPoints.Add(new Point(route.curPoint.X, route.curPoint.Y + (40 - (i * 10))));


                }
            }
            else if (route.startPoint.Y == route.endPoint.Y && route.startPoint.X > route.endPoint.X) {
                headPoints.Add(new Point(route.curPoint.X - 50, route.curPoint.Y));
                headPoints.Add(new Point(route.curPoint.X, route.curPoint.Y - 50));

                headPoints.Add(new Point(route.curPoint.X - 50, route.curPoint.Y));
                headPoints.Add(new Point(route.curPoint.X, route.curPoint.Y + 50));

                for (int i = 0; i < 5; i++) {
                    headPoints.Add(new Point(route.curPoint.X - ((i + 1) * 10), route.curPoint.Y - (40 - (i * 10))));
                    headPoints.Add(new Point(route.curPoint.X, route.curPoint.Y - (40 - (i * 10))));

                    headPoints.Add(new Point(route.curPoint.X - ((i + 1) * 10), route.curPoint.Y + (40 - (i * 10))));
                    headPoints.Add(new Point(route.curPoint.X, route.curPoint.Y + (40 - (i * 10))));

                }

            }


            //---

            if (route.startPoint.X == route.endPoint.X && route.startPoint.Y < route.endPoint.Y) {

                // Vertical legs use the same pattern rotated: the strokes run parallel to the leg,
                // and the offsets are taken across it.
                headPoints.Add(new Point(route.curPoint.X, route.curPoint.Y + 50));
                headPoints.Add(new Point(route.curPoint.X - 50, route.curPoint.Y));

                headPoints.Add(new Point(route.curPoint.X, route.curPoint.Y + 50));
                headPoints.Add(new Point(route.curPoint.X + 50, route.curPoint.Y));

                for (int i = 0; i < 5; i++) {
                    headPoints.Add(new Point(route.curPoint.X - (40 - (i * 10)), route.curPoint.Y + ((i + 1) * 10)));
                    headPoints.Add(new Point(route.curPoint.X - (40 - (i * 10)), route.curPoint.Y));

                    headPoints.Add(new Point(route.curPoint.X + (40 - (i * 10)), route.curPoint.Y + ((i + 1) * 10)));
                    headPoints.Add(new Point(route.curPoint.X + (40 - (i * 10)), route.curPoint.Y));

                }

            }
            else if (route.startPoint.X == route.endPoint.X && route.startPoint.Y > route.endPoint.Y) {

                headPoints.Add(new Point(route.curPoint.X, route.curPoint.Y - 50));
                headPoints.Add(new Point(route.curPoint.X + 50, route.curPoint.Y));

                headPoints.Add(new Point(route.curPoint.X, route.curPoint.Y - 50));
                headPoints.Add(new Point(route.curPoint.X - 50, route.curPoint.Y));

                for (int i = 0; i < 5; i++) {
                    headPoints.Add(new Point(route.curPoint.X - (40 - (i * 10)), route.curPoint.Y - ((i + 1) * 10)));
                    headPoints.Add(new Point(route.curPoint.X - (40 - (i * 10)), route.curPoint.Y));

                    headPoints.Add(new Point(route.curPoint.X + (40 - (i * 10)), route.curPoint.Y - ((i + 1) * 10)));
                    headPoints.Add(new Point(route.curPoint.X + (40 - (i * 10)), route.curPoint.Y));

                }

            }


            PathGeometry pg = new PathGeometry();

            // Stepping by two reads headPoints[i + 1], which needs an even count. Each branch adds
            // 4 + 5*4 = 24 points, which makes 12 strokes.
            for (int i = 0; i < headPoints.Count; i += 2) {
                PathFigure pf = new PathFigure();
                pf.StartPoint = headPoints[i];
                LineSegment ls = new LineSegment(headPoints[i + 1], true);
                pf.Segments.Add(ls);
                pg.Figures.Add(pf);

            }
            p.Data = pg;
        }

        private void CreateMultilineCorner(Path p, ArrowSegment segment1, ArrowSegment segment2, Color c) {
            
        }

        /// <summary>
        /// Fills the turn where the previous leg (segment1) meets this one (segment2) with a closed
        /// triangle anchored at the start of this leg's line. The previous leg's vertical direction
        /// is tested first, then its horizontal direction, and the new leg's direction picks the
        /// side. A previous line with equal start and end matches no branch and gets no corner.
        /// </summary>
        private void CreateSolidCorner(Path p, ArrowSegment segment1, ArrowSegment segment2, Color c) {

            ArrowSegment.SegmentLine route = segment1.lines[0];
            ArrowSegment.SegmentLine nextRoute = segment2.lines[0];

          

            List<Point> headPoints = new List<Point>();

            // Example: the previous leg goes down and the next goes right, starting at (100,200).
            // The triangle is (75,200), (123,200), (75,152), closed back at (75,200), so it sits
            // above the new line's start, on the side the old leg came from.
            if (route.startPoint.Y < route.endPoint.Y) { //down arrow

                if (nextRoute.startPoint.X < nextRoute.endPoint.X) { //going right...

                    headPoints.Add(new Point(nextRoute.startPoint.X - 25, nextRoute.startPoint.Y));
                    headPoints.Add(new Point(nextRoute.startPoint.X + 23, nextRoute.startPoint.Y));
                    headPoints.Add(new Point(nextRoute.startPoint.X - 25, nextRoute.startPoint.Y - 48));
                    headPoints.Add(new Point(nextRoute.startPoint.X - 25, nextRoute.startPoint.Y));
                    
                }
                else { //going left

                    headPoints.Add(new Point(nextRoute.startPoint.X + 25, nextRoute.startPoint.Y));
                    headPoints.Add(new Point(nextRoute.startPoint.X - 23, nextRoute.startPoint.Y));
                    headPoints.Add(new Point(nextRoute.startPoint.X + 25, nextRoute.startPoint.Y - 48));
                    headPoints.Add(new Point(nextRoute.startPoint.X + 25, nextRoute.startPoint.Y));

                }

            }//down arrow
            else if (route.startPoint.Y > route.endPoint.Y) { //going up
                // The up cases mirror the down cases, placing the triangle below the turn (+48 in
                // Y).
                if (nextRoute.startPoint.X < nextRoute.endPoint.X) { //going right...

                    headPoints.Add(new Point(nextRoute.startPoint.X - 25, nextRoute.startPoint.Y));
                    headPoints.Add(new Point(nextRoute.startPoint.X + 23, nextRoute.startPoint.Y));
                    headPoints.Add(new Point(nextRoute.startPoint.X - 25, nextRoute.startPoint.Y + 48));
                    headPoints.Add(new Point(nextRoute.startPoint.X - 25, nextRoute.startPoint.Y));

                }
                else { //going left

                    headPoints.Add(new Point(nextRoute.startPoint.X + 25, nextRoute.startPoint.Y));
                    headPoints.Add(new Point(nextRoute.startPoint.X - 23, nextRoute.startPoint.Y));
                    headPoints.Add(new Point(nextRoute.startPoint.X + 25, nextRoute.startPoint.Y + 48));
                    headPoints.Add(new Point(nextRoute.startPoint.X + 25, nextRoute.startPoint.Y));

                }
            }//up arrow
            else if (route.startPoint.X < route.endPoint.X) { //going right

                // When the previous leg is horizontal, only the new leg's vertical direction picks
                // the side. The triangle always reaches 25 back and 23 forward in X, measured
                // along the previous leg's direction from the new line's start.
                if (nextRoute.startPoint.Y < nextRoute.endPoint.Y) { //going down...

                    headPoints.Add(new Point(nextRoute.startPoint.X - 25, nextRoute.startPoint.Y));
                    headPoints.Add(new Point(nextRoute.startPoint.X + 23, nextRoute.startPoint.Y));
                    headPoints.Add(new Point(nextRoute.startPoint.X - 25, nextRoute.startPoint.Y - 48));
                    headPoints.Add(new Point(nextRoute.startPoint.X - 25, nextRoute.startPoint.Y));

                }
                else {//going up

                    headPoints.Add(new Point(nextRoute.startPoint.X - 25, nextRoute.startPoint.Y));
                    headPoints.Add(new Point(nextRoute.startPoint.X + 23, nextRoute.startPoint.Y));
                    headPoints.Add(new Point(nextRoute.startPoint.X - 25, nextRoute.startPoint.Y + 48));
                    headPoints.Add(new Point(nextRoute.startPoint.X - 25, nextRoute.startPoint.Y));
                }

            }//right arrow
            else if (route.startPoint.X > route.endPoint.X) { //going left
                if (nextRoute.startPoint.Y < nextRoute.endPoint.Y) {//going down...

                    headPoints.Add(new Point(nextRoute.startPoint.X + 25, nextRoute.startPoint.Y));
                    headPoints.Add(new Point(nextRoute.startPoint.X - 23, nextRoute.startPoint.Y));
                    headPoints.Add(new Point(nextRoute.startPoint.X + 25, nextRoute.startPoint.Y - 48));
                    headPoints.Add(new Point(nextRoute.startPoint.X + 25, nextRoute.startPoint.Y));

                }
                else { //going up

                    headPoints.Add(new Point(nextRoute.startPoint.X + 25, nextRoute.startPoint.Y));
                    headPoints.Add(new Point(nextRoute.startPoint.X - 23, nextRoute.startPoint.Y));
                    headPoints.Add(new Point(nextRoute.startPoint.X + 25, nextRoute.startPoint.Y + 48));
                    headPoints.Add(new Point(nextRoute.startPoint.X + 25, nextRoute.startPoint.Y));


                }
            }//left arrow

            // A diagonal or zero-length previous leg gets no corner.
            if (headPoints.Count == 0) {
                p.Data = null;
                return;
            }

            // Filled the same way as the solid head. The 25, 23 and 48 offsets are fixed and do
            // not scale with the style or line thickness.
            p.Fill = new SolidColorBrush(c);

            PathGeometry pg = new PathGeometry();
            PathFigure pf = new PathFigure();
            pf.StartPoint = headPoints[0];

            for (int i = 1; i < headPoints.Count; i++) {
                LineSegment ls = new LineSegment(headPoints[i], true);
                pf.Segments.Add(ls);
            }

            pg.Figures.Add(pf);
            p.Data = pg;

           
        }

        /// <summary>
        /// Removes every shape this behavior added: the shared head, each corner and each line
        /// path. It nulls their references so that UpdateSprite creates and re-adds fresh shapes on
        /// the next run. UpdateSprite also calls it on every tick after undrawing ends.
        /// </summary>
        public override void ClearCanvas(Canvas canvas) {
            canvas.Children.Remove(Sprite.CanvasElement);
            Sprite.CanvasElement = null;
            
            foreach (ArrowSegment s in segments) {

                canvas.Children.Remove(s.turnPath);
                s.turnPath = null;

                foreach (ArrowSegment.SegmentLine l in s.lines) {
                    canvas.Children.Remove(l.path);
                    l.path = null;
                }

              
            }
            
            
        }


        /// <summary>
        /// Resets only the counters, restarting at leg 0 in the drawing phase. Shapes already on
        /// the canvas keep their references here, so UpdateSprite reuses them rather than adding
        /// new ones.
        /// </summary>
        public override void Stop() {
            curStep = 0;
            curSegment = 0;
            doneDrawing = false;
          
        }

        /// <summary>
        /// One leg of the route. It holds the leg's parallel lines, colour, z-index and optional
        /// corner shape, plus the step counts that UpdateSprite compares curStep against.
        /// </summary>
        public class ArrowSegment {

       

            public List<SegmentLine> lines = new List<SegmentLine>();
            public Color color;
            /// <summary>
            /// drawSegsteps and undrawSegsteps are tick counts from StepCalculation. lineGap is the
            /// spacing between parallel lines, and it is already 10 when the constructor body uses
            /// it.
            /// </summary>
            public double drawSpeed, undrawSpeed, drawSegsteps, undrawSegsteps, lineGap = 10;
			public int zIndex;
            /// <summary>
            /// Corner triangle for solid arrows. It belongs to this leg and is added to the canvas
            /// by UpdateSprite.
            /// </summary>
            public Path turnPath;


            //--- Properties for Easing Functions

            public PennerDoubleAnimation.Equations DrawEasingFunction = PennerDoubleAnimation.Equations.QuadEaseOut;
            public PennerDoubleAnimation.Equations UndrawEasingFunction = PennerDoubleAnimation.Equations.QuadEaseOut;


            public ArrowSegment(Point sp, Point ep, double drawSpeed, double undrawSpeed, double startOffset,
                double numLines, Color c) {
                this.drawSpeed = drawSpeed;
                this.undrawSpeed = undrawSpeed;
                this.color = c;

                lines = new List<SegmentLine>();

                for (int i = 0; i < numLines; i++) {
                    SegmentLine line = new SegmentLine();
                    line.startPoint = new Point();
                    line.endPoint = new Point();

                    //arrow pointing to right
                    if (sp.X < ep.X && sp.Y == ep.Y) {
                        line.startPoint.X = sp.X;
                        line.startPoint.Y = sp.Y + (i * lineGap);
                        line.endPoint.X = ep.X - startOffset;
                        line.endPoint.Y = ep.Y + (i * lineGap);
                    }

                    //arrow pointing to the left
                    if (sp.X > ep.X && sp.Y == ep.Y) {
                        // This if starts a separate chain from the right-arrow test, but the two
                        // conditions exclude each other, so at most one branch runs per line.
                        line.startPoint.X = sp.X;
                        line.startPoint.Y = sp.Y + (i * lineGap);
                        line.endPoint.X = ep.X + startOffset;
                        line.endPoint.Y = ep.Y + (i * lineGap);
                    } else if (sp.X == ep.X && sp.Y < ep.Y) { //arrow pointing down
                        line.startPoint.X = sp.X - (i * lineGap);
                        line.startPoint.Y = sp.Y + startOffset;
                        line.endPoint.X = ep.X - (i * lineGap);
                        line.endPoint.Y = ep.Y;


                    }
                    else if (sp.X == ep.X && sp.Y > ep.Y) { //arrow pointing up
                        line.startPoint.X = sp.X + (i * lineGap);
                        line.startPoint.Y = sp.Y - startOffset;
                        line.endPoint.X = ep.X + (i * lineGap);
                        line.endPoint.Y = ep.Y;

                    }

                    lines.Add(line);

                    if (i == 0) { //set step for drawing
                        drawSegsteps = StepCalculation(
                            line.startPoint.X, line.startPoint.Y,
                            line.endPoint.X, line.endPoint.Y,
                            this.drawSpeed);

                        undrawSegsteps = StepCalculation(
                            line.startPoint.X, line.startPoint.Y,
                            line.endPoint.X, line.endPoint.Y,
                            this.undrawSpeed);
                    } //if drawing arrow i
                } // for each line
            }//constructor




            /// <summary>
            /// Number of ticks needed to cover a line at the given units per tick: the Euclidean
            /// length divided by speed, rounded to a whole number. Example: (0,0) to (300,400) at
            /// speed 10 gives 500/10 = 50 steps. Math.Round uses banker's rounding by default, so
            /// 2.5 becomes 2. A speed of 0 gives an infinite count, or NaN for a zero-length line.
            /// </summary>
            public double StepCalculation(double StartX, double StartY, double EndX, double EndY, double speed) {
                //a²=(x-X)²+(y-Y)²
                double x = StartX - EndX;
                double y = StartY - EndY;

                double distance = Math.Sqrt((x * x) + (y * y));

                double step = distance / speed;

                return (Math.Round(step, 0));
            }//step


            /// <summary>
            /// One drawable line of a leg. Its endpoints are fixed by the ArrowSegment constructor,
            /// and curPoint is written by the line methods while drawing and read by the head
            /// methods. path is the shape shown on the canvas.
            /// </summary>
            public class SegmentLine {
                public Point startPoint, endPoint, curPoint;
                public Path path;

                public SegmentLine() {

                }
            }


        }

   

    }
}
