using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Controls;


namespace PelvaTix
{
    /// <summary>
    /// Morphs one path back and forth between two guide shapes, one full ease-in-out tween per
    /// guideDuration ticks, swapping direction at each end.
    /// </summary>
    class StandingStringBehavior : SpriteBehavior
    {
        private int currentGuide = 0;
        private double startY = 108;
        private double guideDuration = 260;
        private int nextGuide = 1;
        private List<Point> ppGuide1;            // standing string guide #1
        private List<Point> ppGuide2;           // standing string guide #2
 
        public Path path;  

        public StandingStringBehavior(string id, Sprite sprite, Dictionary<string, string> args)
        {
            BehaviorType = Type.StandingStringBehavior;
            ID = id;
            Sprite = sprite;
			Arguments = args;
		
			startY = double.Parse(args["Top"]);
			
			ppGuide1 = PathUtilities.GetPointsFromResource(args["Guide1"]);
			ppGuide2 = PathUtilities.GetPointsFromResource(args["Guide2"]);
			// Both guides are reversed before shifting, so index 0 is what was the last point of
			// each resource; that point is pinned to startY.
			ppGuide1.Reverse();
	        ppGuide2.Reverse();
			
			// Shift control points so the first point matches the standing string start point
			// Guide point 1
			double offset = startY - ppGuide1[0].Y;
			// Every point moves by the same offset, so only the vertical position changes and the
			// shape stays intact; e.g. startY 108 with a first point at Y 40 adds 68 to every Y.
			List<Point> pp = new List<Point>();
			foreach (Point p in ppGuide1)
			{
				pp.Add(new Point(p.X, p.Y + offset));
			}
			ppGuide1 = pp;
			// Guide point 2
			offset = startY - ppGuide2[0].Y;
			pp = new List<Point>();
			foreach (Point p in ppGuide2)
			{
				pp.Add(new Point(p.X, p.Y + offset));
			}
			ppGuide2 = pp;
        }

       
		
        public override void UpdateSprite()
        {
            PathSprite s = (PathSprite)Sprite;			       		
			
			if (path == null)               // Create if not already created
			{
				path = new Path();
                s.Parent.CanvasElement.Children.Add(path);
			}
						    					 			
			Path r = path;
			// Set style
            r.Opacity = 0.5;
			if (s.CurrentStyle != null)
			{
            	r.Stroke = new SolidColorBrush(s.CurrentStyle.Color);
            	r.StrokeThickness = s.CurrentStyle.Stroke;      	
			}
								
			// Swap guide positions when they reach the last frame
            List<Point> ppStart, ppEnd;
			if (currentGuide == 0)
			{
				ppStart = ppGuide1;
		        ppEnd = ppGuide2;
			}
			else
			{
				ppStart = ppGuide2;
		        ppEnd = ppGuide1;
			}			
			// Tween
			List<Point> points = AnimationUtilities.TweenPoints(ppStart, ppEnd, s.TimeTick, guideDuration, PennerDoubleAnimation.Equations.QuadEaseInOut);
			
			//
			// Build path figure
			// 			 
			PathGeometry pg = new PathGeometry();
            PathFigure pf = new PathFigure();				        
			pf.StartPoint = points[0];					           
			// Each segment is made up of 3 points (2 control points - 1 anchor)
            for (int k = 1; k < points.Count - 1; k += 3)
            {
				try
				{				
                    // The point list is read as a start point followed by groups of three (two
                    // control points, one anchor); k + 2 must be in range, so the count should be
                    // 3n + 1.
                    BezierSegment bs = new BezierSegment(points[k], points[k + 1], points[k + 2], true);
                    pf.Segments.Add(bs);			  
				}
				catch(Exception e)
				{
					throw new Exception(e.Message);
				}			                      
            }
           	pg.Figures.Add(pf);
		    r.Data = pg;   				
		    
		    // Loop animation if necessary
		    if (s.TimeTick == guideDuration)
		    {
		    	// Swap guides
		    	int x = currentGuide;
				// Swapping currentGuide and nextGuide reverses the tween, so the line eases back
				// to the shape it came from.
				currentGuide = nextGuide;
				nextGuide = x;
		    	// Reset time
				s.TimeTick = 0;
		    }
	    }	
		
		
		/// <summary>
		/// Setting path to null makes the next UpdateSprite build and attach a fresh Path.
		/// </summary>
		public override void ClearCanvas(Canvas canvas)
        {
			if (path != null)							// if existing, remove for now
			{
				canvas.Children.Remove(path);
				path = null;
			}  
		}
		
		
    }
}
