/*
 * Animates five lines that grow from left to right along a curve, with an arrowhead led by the
 * middle line. Once the middle line nears the stage's right edge, the lines are erased from the
 * left. The constructor moves a top and a bottom guide curve to the TopY and BottomY arguments and
 * builds one point list per line from them. SetupFlattenedGeometry then flattens each line into a
 * dense list of points. UpdateSprite draws a prefix (growing) or a suffix (erasing) of each list,
 * indexed by curStep and switched by curDirection. Stop resets both values so the sequence can
 * replay.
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

namespace PelvaTix
{
    class PathArrowBehavior : SpriteBehavior
    {
        double topY;
        double bottomY;
        string topGuideResource = "";
        string bottomGuideResource = "";

        /// <summary>
        /// This and nextGuide are also used as loop variables by SetupFlattenedGeometry.
        /// </summary>
        int currentGuide = 0;

        List<List<Point>> topGuidePathPoints = new List<List<Point>>();
        List<List<Point>> bottomGuidePathPoints = new List<List<Point>>();

        /// <summary>
        /// Filled once in the constructor; each line's points list is filled by
        /// SetupFlattenedGeometry, and its path is created on first use in UpdateSprite.
        /// </summary>
        public List<RibbonLine> ribbonLines = new List<RibbonLine>();

        double lineCount = 5;

        int nextGuide = 1;        
        /// <summary>
        /// Starts at 2 so the first draw reaches entry 1, the first odd entry, and the arrow has a
        /// point to sit on.
        /// </summary>
        int curStep = 2;       
        
        /// <summary>
        /// Each flattened edge is split into segsteps + 1 entries. With 1, every edge yields
        /// exactly two entries, which is why drawing steps through odd indexes.
        /// </summary>
        double segsteps = 1;             
        /// <summary>
        /// 1 grows the lines, -1 erases them from the left, and 0 keeps the canvas cleared.
        /// </summary>
        int curDirection = 1;
        /// <summary>
        /// Multiplies curStep while erasing: curStep 10 with the default 1.5 erases up to entry 15.
        /// </summary>
        double undrawSpeed = 1.5;

        /// <summary>
        /// guidePathPoints holds a line's control points, points its flattened entries, and path
        /// the canvas element that draws it.
        /// </summary>
        public class RibbonLine
        {
            public List<List<Point>> guidePathPoints = new List<List<Point>>();
            public List<Point> pathPoints;
            public List<Point> points = new List<Point>();
            public System.Windows.Shapes.Path path;
        }

        public PathArrowBehavior(string id, Sprite sprite, Dictionary<string, string> args)
        {
            this.BehaviorType = Type.PathArrowBehavior;
            this.ID = id;
            this.Sprite = sprite;
            this.Arguments = args;

            List<Point> newPoints;

            // A missing or malformed argument stops the load with an error that names this
            // behaviour.
            try
            {
                this.topY = double.Parse(args["TopY"]);
                this.bottomY = double.Parse(args["BottomY"]);
                this.topGuideResource = args["TopGuide"];
                this.bottomGuideResource = args["BottomGuide"];

                // UndrawSpeed is optional and keeps its default of 1.5 when absent.
                if (args.ContainsKey("UndrawSpeed"))
                    this.undrawSpeed = double.Parse(args["UndrawSpeed"]);
            }
            catch (Exception e)
            {
                throw new ArgumentException("Behavior " + id + ": " + e.Message, e);
            }

            // Each guide is read as a start point followed by groups of three cubic Bezier points,
            // as SetupFlattenedGeometry expects.
            List<Point> topPoints = PathUtilities.GetPointsFromResource(this.topGuideResource);
            List<Point> bottomPoints = PathUtilities.GetPointsFromResource(this.bottomGuideResource);

            // A guide that runs right to left is reversed, so every line grows from its left end
            // toward the right-edge check in UpdateSprite.
            if (topPoints[0].X > topPoints[topPoints.Count - 1].X)
                topPoints.Reverse();

            if (bottomPoints[0].X > bottomPoints[bottomPoints.Count - 1].X)
                bottomPoints.Reverse();

            // Offset to top & bottom Y

            // moveguide down by this amount
            double yOffset = topY - topPoints[0].Y;

            // Example: TopY 200 and a first guide point at Y 150 give an offset of 50. That offset
            // is added to every point, so the guide starts on TopY and keeps its shape.
            newPoints =  new List<Point>();
            foreach (Point p in topPoints)
            {
                newPoints.Add(new Point(p.X, p.Y + yOffset));
            }
            topPoints = newPoints;

            double yOffset2 = bottomY - bottomPoints[0].Y;

            newPoints = new List<Point>();
            foreach (Point p in bottomPoints)
            {
                newPoints.Add(new Point(p.X, p.Y + yOffset2));
            }
            bottomPoints = newPoints;


            // Each list holds one guide, so the loops over guides below run once per line.
            this.topGuidePathPoints.Add(topPoints);
            this.bottomGuidePathPoints.Add(bottomPoints);
                        
            for (int i = 0; i < this.lineCount; i++)
            {
                RibbonLine rl = new RibbonLine();

                for (int c = 0; c < this.topGuidePathPoints.Count; c++)
                {
                    // AnimationUtilities.TweenPoints builds line i from the top and bottom guides
                    // with i out of lineCount, so each of the five lines gets its own point list.
                    List<Point> tPoints = AnimationUtilities.TweenPoints(this.topGuidePathPoints[c], this.bottomGuidePathPoints[c], i, this.lineCount);

                    rl.guidePathPoints.Add(tPoints);
                }
                this.ribbonLines.Add(rl);
            }

            // Must run after ribbonLines is filled, because it reads each line's guide points.
            SetupFlattenedGeometry();
           
        }

        /// <summary>
        /// Turns each line's guide points into Bezier figures, flattens them into polylines within
        /// 2 units, and appends the result to the line's points list.
        /// </summary>
        private void SetupFlattenedGeometry()
        {
            PathSprite ps = (PathSprite)this.Sprite;

            for (int i=0;i<this.ribbonLines.Count;i++)
            {
                RibbonLine rl = this.ribbonLines[i];
                

                PathGeometry guidePath = new PathGeometry();
                currentGuide = 0;

                while (currentGuide < rl.guidePathPoints.Count)
                {
                    nextGuide = currentGuide + 1;

                    // The next guide wraps to 0 after the last one; with a single guide, current
                    // and next are the same list.
                    if (nextGuide > rl.guidePathPoints.Count - 1)
                        nextGuide = 0;

                    List<Point> cPoints = rl.guidePathPoints[currentGuide];
                    List<Point> nPoints = rl.guidePathPoints[nextGuide];
                    List<Point> tweenPoints = AnimationUtilities.TweenPoints(cPoints, nPoints, 0, 1);

                    System.Windows.Media.PathFigure pf = new System.Windows.Media.PathFigure();

                    pf.StartPoint = tweenPoints[0];
                    // Points are read as a start point and then groups of three per BezierSegment,
                    // with a at 1, 4, 7 and so on. Seven points make two segments. With six
                    // points, a reaches 4 and reads index 6, past the end, and the error is
                    // rethrown as a plain Exception with the same message.
                    for (int a = 1; a < tweenPoints.Count - 1; a += 3)
                    {
                        try
                        {
                            BezierSegment bs = new BezierSegment(tweenPoints[a], tweenPoints[a + 1], tweenPoints[a + 2], true);
                            pf.Segments.Add(bs);
                        }
                        catch (Exception e)
                        {
                            throw new Exception(e.Message);
                        }
                    }
                    guidePath.Figures.Add(pf);
                    currentGuide++;
                }

                // Flattening replaces the curves with straight polyline pieces within 2 units,
                // giving the dense list of points the animation steps through.
                PathGeometry flattenedGeometry = guidePath.GetFlattenedPathGeometry(2.0, ToleranceType.Absolute);

                foreach (PathFigure pathfigure in flattenedGeometry.Figures)
                {
                    foreach (PathSegment segment in pathfigure.Segments)
                    {
                        PolyLineSegment polySeg = segment as PolyLineSegment;
                        if (polySeg != null)
                        {
                            for (int i1 = 1; i1 < polySeg.Points.Count; i1++)
                            {
                                Point p11 = polySeg.Points[i1 - 1];
                                Point p12 = polySeg.Points[i1];

                                // i2 runs from 0 to segsteps inclusive. With segsteps 1, entries
                                // 2k and 2k+1 both come from edge k, and the odd entry is the one
                                // for i2 = 1.
                                for (int i2 = 0; i2 <= this.segsteps; i2++)
                                {
                                    double nx = AnimationUtilities.Tween(i2, p11.X, p12.X, this.segsteps);
                                    double ny = AnimationUtilities.Tween(i2, p11.Y, p12.Y, this.segsteps);

                                    Point np = new Point(nx, ny);

                                    rl.points.Add(np);
                                    
                                }
                            }
                        }
                    }
                }
            } 
        }

        public override void UpdateSprite()
        {
            PathSprite ps = (PathSprite)this.Sprite;
            int index = 0;

            // Direction 0 is the end state: ribbon paths are removed on every call, and nothing is
            // drawn until Stop resets the direction.
            if (this.curDirection == 0)
            {
                ClearCanvas(ps.Parent.CanvasElement);
                return;
            }
                        


            int segmentCount = 0;
            foreach (RibbonLine rl in this.ribbonLines)
            {
                // Each line's path is created once and reused, so later updates only replace its
                // geometry.
                if (rl.path == null)
                {
                    rl.path = new System.Windows.Shapes.Path();
                    ps.Parent.CanvasElement.Children.Add(rl.path);
                }


                System.Windows.Shapes.Path path = rl.path;
                // With no current style, a new path is left without a stroke.
                if (ps.CurrentStyle != null) {
                    path.Stroke = new SolidColorBrush(ps.CurrentStyle.Color);
                    path.StrokeThickness = ps.CurrentStyle.Stroke;
                }
                PathGeometry pg = new PathGeometry();
                PathFigure pf = new PathFigure();

                index = curStep;               

                // The clamp holds the line at full length once curStep passes its last entry.
                if (index >= rl.points.Count)
                    index = rl.points.Count - 1;

                if (this.curDirection == 1)
                {
                    pf.StartPoint = new Point(rl.points[0].X, rl.points[0].Y);

                    // Only odd entries are joined: curStep 2 draws to entry 1, and curStep 9 draws
                    // entries 1, 3, 5, 7 and 9.
                    for (int i = 1; i <= index; i += 2)
                    {
                        LineSegment myLineSegment = new LineSegment(rl.points[i], true);
                        pf.Segments.Add(myLineSegment);
                    }                   
                }
                else
                {
                    // Erasing outruns the reversal check below, which uses curStep alone: by
                    // curStep 20 the default undrawSpeed has erased up to entry 30. Once start
                    // reaches the end, the figure is left empty.
                    int start = (int)(curStep * undrawSpeed);
                    if (start < rl.points.Count)
                    {
                        pf.StartPoint = rl.points[start];

                        for (int i = start; i < rl.points.Count; i++)
                        {
                            LineSegment myLineSegment = new LineSegment(rl.points[i], true);
                            pf.Segments.Add(myLineSegment);
                        }
                    }
                }

                pg.Figures.Add(pf);
                path.Data = pg;
                segmentCount++;                
            }

            // The arrowhead is drawn only while growing. It lives in the sprite's own
            // CanvasElement, which is created on first use.
            if (this.curDirection > 0)
            {
                System.Windows.Shapes.Path path;
                if (ps.CanvasElement == null)
                {
                    path = new System.Windows.Shapes.Path();
                    ps.CanvasElement = path;
                    ps.Parent.CanvasElement.Children.Add(path);
                }
                else
                {
                    path = (System.Windows.Shapes.Path)ps.CanvasElement;
                }

                if (ps.CurrentStyle != null) 
                {
                    path.Stroke = new SolidColorBrush(ps.CurrentStyle.Color);
                    path.StrokeThickness = ps.CurrentStyle.Stroke;
                }

                // The arrow index is forced odd to match the drawn entries: curStep 2 gives 1, and
                // curStep 3 gives 3.
                if ((curStep % 2) == 0)
                    index = curStep-1;
                else
                    index = curStep;

                if (index >= this.ribbonLines[2].points.Count)
                    index = this.ribbonLines[2].points.Count - 1;

                Point midPoint = this.ribbonLines[2].points[index];
                double xWidth = 100;
                List<Point> arrowPoints = new List<Point>();


                PathGeometry pg;

                // The heading is taken from the entry two back to the current one, both odd; for
                // index 1 or less it stays 0, pointing right.
                double angle=0;
                if (index > 1)
                {
                    double ax = this.ribbonLines[2].points[index - 2].X;
                    double ay = this.ribbonLines[2].points[index - 2].Y;

                    double bx = this.ribbonLines[2].points[index].X;
                    double by = this.ribbonLines[2].points[index].Y;

                    angle = System.Math.Atan2(by - ay, bx - ax);
                }

                // Offsets are written for a rightward heading and passed through
                // PathUtilities.rotatePoint with midPoint and the heading. The tip is 100 ahead of
                // midPoint, and the two barbs end 50 back from it and 50 to either side.
                arrowPoints.Add(PathUtilities.rotatePoint(new Point(midPoint.X + xWidth, midPoint.Y), midPoint, angle));
                arrowPoints.Add(PathUtilities.rotatePoint(new Point(midPoint.X + (xWidth - 50), midPoint.Y - 50), midPoint, angle));

                arrowPoints.Add(PathUtilities.rotatePoint(new Point(midPoint.X + xWidth, midPoint.Y), midPoint, angle));
                arrowPoints.Add(PathUtilities.rotatePoint(new Point(midPoint.X + (xWidth - 50), midPoint.Y + 50), midPoint, angle));


                pg = new PathGeometry();

                for (int a = 0; a < arrowPoints.Count; a+=2)
                {
                    PathFigure pf = new PathFigure();
                    pf.StartPoint = arrowPoints[a];
                    LineSegment myLineSegment = new LineSegment(arrowPoints[a+1], true);
                    pf.Segments.Add(myLineSegment);
                    pg.Figures.Add(pf);
                }

                Point sp,ep;


                sp = PathUtilities.rotatePoint(new Point(midPoint.X + (xWidth - 50), midPoint.Y - 30), midPoint, angle);
                ep = PathUtilities.rotatePoint(new Point(midPoint.X + (xWidth - 30), midPoint.Y - 30), midPoint, angle);

                PathFigure pf2 = new PathFigure();
                pf2.StartPoint = sp;
                LineSegment myLineSegment2 = new LineSegment(ep, true);
                pf2.Segments.Add(myLineSegment2);
                pg.Figures.Add(pf2);

                int lineIndex = index;
                // Each line is clamped to its own length, because flattening can give the lines
                // different entry counts.
                if (lineIndex >= this.ribbonLines[0].points.Count)
                    lineIndex = this.ribbonLines[0].points.Count - 1;              
                sp = new Point(this.ribbonLines[0].points[lineIndex].X, this.ribbonLines[0].points[lineIndex].Y);
                ep = PathUtilities.rotatePoint(new Point(midPoint.X + (xWidth - 20), midPoint.Y - 20), midPoint, angle);

                PathFigure pf3 = new PathFigure();
                pf3.StartPoint = sp;
                LineSegment myLineSegment3 = new LineSegment(ep, true);
                pf3.Segments.Add(myLineSegment3);
                pg.Figures.Add(pf3);

                lineIndex = index;
                if (lineIndex >= this.ribbonLines[1].points.Count)
                    lineIndex = this.ribbonLines[1].points.Count - 1;
                sp = new Point(this.ribbonLines[1].points[lineIndex].X, this.ribbonLines[1].points[lineIndex].Y);
                ep = PathUtilities.rotatePoint(new Point(midPoint.X + (xWidth - 10), midPoint.Y - 10), midPoint, angle);

                PathFigure pf4 = new PathFigure();
                pf4.StartPoint = sp;
                LineSegment myLineSegment4 = new LineSegment(ep, true);
                pf4.Segments.Add(myLineSegment4);
                pg.Figures.Add(pf4);

                lineIndex = index;
                if (lineIndex >= this.ribbonLines[2].points.Count)
                    lineIndex = this.ribbonLines[2].points.Count - 1;
                sp = new Point(this.ribbonLines[2].points[lineIndex].X, this.ribbonLines[2].points[lineIndex].Y);
                ep = new Point(arrowPoints[0].X, arrowPoints[0].Y);

                PathFigure pf5 = new PathFigure();
                pf5.StartPoint = sp;
                LineSegment myLineSegment5 = new LineSegment(ep, true);
                pf5.Segments.Add(myLineSegment5);
                pg.Figures.Add(pf5);

                lineIndex = index;
                if (lineIndex >= this.ribbonLines[3].points.Count)
                    lineIndex = this.ribbonLines[3].points.Count - 1;
                sp = new Point(this.ribbonLines[3].points[lineIndex].X, this.ribbonLines[3].points[lineIndex].Y);
                ep = PathUtilities.rotatePoint(new Point(midPoint.X + (xWidth - 10), midPoint.Y + 10), midPoint, angle);

                PathFigure pf6 = new PathFigure();
                pf6.StartPoint = sp;
                LineSegment myLineSegment6 = new LineSegment(ep, true);
                pf6.Segments.Add(myLineSegment6);
                pg.Figures.Add(pf6);

                lineIndex = index;
                if (lineIndex >= this.ribbonLines[4].points.Count)
                    lineIndex = this.ribbonLines[4].points.Count - 1;
                sp = new Point(this.ribbonLines[4].points[lineIndex].X, this.ribbonLines[4].points[lineIndex].Y);
                ep = PathUtilities.rotatePoint(new Point(midPoint.X + (xWidth - 20), midPoint.Y + 20), midPoint, angle);

                PathFigure pf7 = new PathFigure();
                pf7.StartPoint = sp;
                LineSegment myLineSegment7 = new LineSegment(ep, true);
                pf7.Segments.Add(myLineSegment7);
                pg.Figures.Add(pf7);

                sp = PathUtilities.rotatePoint(new Point(midPoint.X + (xWidth - 50), midPoint.Y + 30), midPoint, angle);
                ep = PathUtilities.rotatePoint(new Point(midPoint.X + (xWidth - 30), midPoint.Y + 30), midPoint, angle);

                PathFigure pf8 = new PathFigure();
                pf8.StartPoint = sp;
                LineSegment myLineSegment8 = new LineSegment(ep, true);
                pf8.Segments.Add(myLineSegment8);
                pg.Figures.Add(pf8);

                path.Data = pg;
            }
            else
            {
                // While erasing, the arrowhead element is taken off the canvas and forgotten, so a
                // later run creates a new one.
                ps.Parent.CanvasElement.Children.Remove(ps.CanvasElement);
                ps.CanvasElement = null;                    
            }

            index = curStep;

            if (index >= this.ribbonLines[2].points.Count)
                index = this.ribbonLines[2].points.Count - 1;

            // Reversal happens when the middle line's entry at curStep reaches 50 units from the
            // stage's right edge: growing switches to erasing, and erasing switches to cleared. If
            // the last entry never gets that far, the clamp keeps this test false and the lines
            // stay fully drawn.
            if (this.ribbonLines[2].points[index].X >= Stage.STAGE_WIDTH - 50)
            {
                if (this.curDirection > 0)
                {
                    // curStep is set to 1 and then incremented below, so the next phase starts at
                    // 2.
                    this.curStep = 1;
                    this.curDirection = -1;
                }
                else
                {
                    this.curStep = 1;
                    this.curDirection = 0;
                }
            }
            

            curStep++;
        }

        public override void Stop()
        {
            // Only the counters and direction are reset; existing paths stay on the canvas and are
            // reused by the next update.
            this.currentGuide = 0;
            this.nextGuide = 1;
            this.curStep = 2;
            this.curDirection = 1;
            base.Stop();
        }

        /// <summary>
        /// Removes only the line paths; the arrowhead element in the sprite's CanvasElement is not
        /// touched here.
        /// </summary>
        public override void ClearCanvas(Canvas canvas)
        {
            foreach (RibbonLine rl in this.ribbonLines)
            {
                if (rl.path != null)
                {
                    canvas.Children.Remove(rl.path);
                    rl.path = null;
                }
            }
        }

    }
}
