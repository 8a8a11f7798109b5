/*
 * Animates three horizontal strings, each drawn as a WPF Path of cubic Bezier segments at a fixed
 * baseline across the stage. The constructor reads settings from the behavior arguments and copies
 * them into each ForegroundStringLine, and each line holds a list of ForegroundStringWave peaks.
 * Each UpdateSprite call first clears lines whose first wave has finished and spawns new waves on
 * a 600-tick cycle. Then each line's UpdateLine builds a point list in which every wave advances
 * and appends its own peak and troughs, and those points become the Bezier segments of the line's
 * Path. Paths are created on the sprite's parent canvas when first needed, and ClearCanvas
 * detaches them so the next update recreates them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Controls;


namespace PelvaTix
{
    class ForegroundStringBehavior : SpriteBehavior
    {
		/// <summary>
		/// Left end of every string; never read from the arguments.
		/// </summary>
		private double startX = 0;		
		/// <summary>
		/// Baseline y of the strings, set from "Top"; peaks are drawn at smaller y than this and
		/// troughs at larger y.
		/// </summary>
		private double startY = 800;			
		private double waveFrequency = 200;								// Frequency of the peaks/valleys for a single segment of the sway
		private double cpDistance = 50;									// Control point distance from the current x position (the midpoint of each peak/valley)
		private double maxHeight = 50;
		/// <summary>
		/// Trough depth at full height; with the default 0, troughs stay on the baseline unless
		/// "MaxDepth" is given.
		/// </summary>
		private double maxDepth = 0;
		private double minHeight = 10;
		private double speed = 4;										// Speed at which the "wave" moves
		private double riseSpeed = 1;									// Rate at which the wave grows
		/// <summary>
		/// Copied to each line, but AddWave computes every wave's own decline rate instead.
		/// </summary>
		private double declineSpeed = 0.05;								// Rate at which the wave diminishes
        public List<ForegroundStringLine> stringLines = new List<ForegroundStringLine>();
                
		public ForegroundStringBehavior(string id, Sprite sprite, Dictionary<string, string> args)
        {           
			BehaviorType = Type.ForegroundStringBehavior;	
		    ID = id;
            Sprite = sprite;
			Arguments = args;
							
			                        
            // Parsing stops at the first missing key or unparsable value and the exception is
            // swallowed, so the settings after it keep their defaults; e.g. without "MaxHeight",
            // MaxDepth, TravelSpeed and RiseSpeed are ignored too.
            try
			{
				startY = double.Parse(args["Top"]);
				waveFrequency = double.Parse(args["WaveFrequency"]);
				maxHeight = double.Parse(args["MaxHeight"]);	
				maxDepth = double.Parse(args["MaxDepth"]);	
				speed = double.Parse(args["TravelSpeed"]);		
				riseSpeed = double.Parse(args["RiseSpeed"]);				
				
			}catch(Exception){}
			
			// Control points sit a quarter wavelength from each anchor; the default 200 gives 50.
			cpDistance = waveFrequency / 4;			
			// All three lines start identical; UpdateSprite varies their waves by line index.
			for (int i = 0; i < 3; i++)
			{
				ForegroundStringLine fs = new ForegroundStringLine();
				
				fs.startX = this.startX;
				fs.startY = this.startY;
				fs.maxHeight = this.maxHeight;			
				fs.maxDepth = this.maxDepth;			
				fs.waveFrequency = this.waveFrequency;
				fs.cpDistance = this.cpDistance;
				fs.speed = this.speed;
				fs.riseSpeed = this.riseSpeed;
				fs.declineSpeed = this.declineSpeed;
				               
				stringLines.Add(fs);
			}
		                                              
        }
				
        public override void UpdateSprite()
        {                    			
			PathSprite s = (PathSprite)Sprite;
						
			// Clear all waves of each line whose first wave has finished
			foreach (ForegroundStringLine fl in stringLines)
			{
				// A finished first wave (direction 0) wipes the whole line, including later waves
				// still moving, so the string goes flat until the next spawn.
				if ((fl.stringWaves.Count > 0) && (fl.stringWaves[0].currentDirection == 0))
				{
					while (fl.stringWaves.Count > 0)
					{
						fl.stringWaves.Remove(fl.stringWaves[0]);
					}
				}
			}
            				
			Random r = s.Stage.random;
			// Fires whenever TimeTick is a multiple of 600, adding one large wave per line at x =
			// 1296.
			if (s.TimeTick % 600 == 0)						// occurs at low frequency
			{
				for (int i = 0; i < stringLines.Count; i++)
				{
					stringLines[i].AddWave(1296);
					
					// AddWave appends, so the last element is the new wave; the values below
					// override what AddWave copied from the line.
					ForegroundStringWave fw = stringLines[i].stringWaves[stringLines[i].stringWaves.Count - 1];
					// Each higher index lowers the height and depth and raises the rates: for i =
					// 2 the height falls between 422 and 809, maxDepth is 80, riseSpeed 16 and
					// declineSpeed 8.
					fw.maxHeight = r.Next(500, 850) - (i * r.Next(20,40));
					fw.maxDepth = 100 - (10 * i);
					fw.riseSpeed = 10 + (3 * i);					
					// Speed 0 keeps the large wave in place while it rises and falls.
					fw.speed = 0;
					fw.declineSpeed = fw.riseSpeed / 2;
					fw.timeTick = 0;
					fw.currentDirection = -1;
				}
			}      							
			
			// small wave
			if ((stringLines[0].stringWaves.Count == 1) && (stringLines[0].stringWaves[0].currentDirection > 0))
			{
				stringLines[0].AddWave(1296 + waveFrequency);
				ForegroundStringWave fw = stringLines[0].stringWaves[1];					
				fw.maxHeight = r.Next(100, 200);
				fw.maxDepth = 30;	
				fw.riseSpeed = 3;
				fw.speed = 3;
				fw.declineSpeed = fw.riseSpeed / 2;
				fw.timeTick = 0;
				fw.currentDirection = -1;
			}
			      
										
            foreach (ForegroundStringLine fs in stringLines)
			{
				// Made once per line on the sprite's parent canvas; ClearCanvas sets it to null so
				// the next call adds a new one.
				if (fs.path == null)                        // Create if not already created
			    {
				    fs.path = new Path();
                    s.Parent.CanvasElement.Children.Add(fs.path);
			    }				
									
			    Path path = fs.path;
			    // Set style
			    if (s.CurrentStyle != null)
			    {
            	    path.Stroke = new SolidColorBrush(s.CurrentStyle.Color);
            	    path.StrokeThickness = s.CurrentStyle.Stroke;  							
			    }			    
			    fs.UpdateLine();
				List<Point> pathPoints = fs.pathPoints;
				
				//
			    // Build path figure
				// 			 
			    PathGeometry pg = new PathGeometry();
                PathFigure pf = new PathFigure();				        
			    pf.StartPoint = pathPoints[0];					           
			    // Each segment is made up of 3 points (2 control points - 1 anchor)
                for (int k = 1; k < pathPoints.Count - 1; k += 3)
                {
				    try
				    {				
                        BezierSegment bs = new BezierSegment(pathPoints[k], pathPoints[k + 1], pathPoints[k + 2], true);
                        pf.Segments.Add(bs);			  
				    }
				    catch(Exception e)
				    {
					    throw new Exception(e.Message);
				    }			                      
                }
               	pg.Figures.Add(pf);
		        path.Data = pg;   				
			}			
	    }	

		
		public override void ClearCanvas(Canvas canvas)
        {
			foreach (ForegroundStringLine fs in stringLines)
			{
				if (fs.path != null)							// if existing, remove for now
				{
					canvas.Children.Remove(fs.path);
					fs.path = null;
				}  
			}
            
		}
		
		
		/// <summary>
		/// One string: its settings, the waves on it, its latest points and the Path it is drawn
		/// to.
		/// </summary>
		public class ForegroundStringLine
        {        					
			public List<ForegroundStringWave> stringWaves = new List<ForegroundStringWave>();
			
			public double startX;
			public double startY;
			public double maxHeight;			
			public double maxDepth;	
			public double waveFrequency;
			public double cpDistance;
			public double speed;
			public double riseSpeed;
			public double declineSpeed;
			
			/// <summary>
			/// Rebuilt on every UpdateLine call; element 0 is always the left end point.
			/// </summary>
			public List<Point> pathPoints;
			public Path path;    
			private double timeTick = 0;
			private double quiverFactor = 0;
            public void AddWave(double waveStart)
			{				
				Random r = new Random();
				// (int)maxHeight must be at least 10, or Random.Next throws because its lower
				// bound would exceed its upper bound.
				double height = r.Next(10, (int)this.maxHeight);
				
				ForegroundStringWave fw = new ForegroundStringWave();
				
				fw.startX = this.startX;
				fw.startY = this.startY;
				fw.maxHeight = height;
				fw.maxDepth = this.maxDepth;				
				fw.waveFrequency = this.waveFrequency;
				fw.cpDistance = this.cpDistance;				
				fw.waveStart = waveStart;
				fw.speed = this.speed;
				fw.riseSpeed = this.riseSpeed;
				// The height reaches zero after the wave travels STAGE_WIDTH - 300 pixels; e.g.
				// 1200 pixels at speed 4 take 300 frames, so a height of 150 drops 0.5 per frame.
				fw.declineSpeed = fw.maxHeight / ((Stage.STAGE_WIDTH - 300) / fw.speed);				// move source off-screen
				// With riseSpeed 1 and a height under 550, the first update already exceeds
				// maxHeight, so the second update starts the decline from the peak.
				fw.timeTick = 550;								// wave already flowing; start in middle of travel
				fw.currentDirection = -1;
				fw.currentX = waveStart;
											 				
				stringWaves.Add(fw);
			}
			
			public void UpdateLine()
			{
				pathPoints = new List<Point>();	
				this.quiverFactor = 0;
				
				pathPoints.Add(new Point(this.startX, this.startY));
				pathPoints.Add(new Point(this.startX + this.cpDistance, this.startY + this.quiverFactor));
				
					
				// Wave with source
				if (stringWaves.Count > 0)
				{
					// Lead-in from the flat start down to the first wave's left trough; it uses
					// that wave's currentX and currentDepth before UpdatePath advances them, so it
					// lags one frame.
					ForegroundStringWave fw = stringWaves[0];
					pathPoints.Add(new Point(fw.currentX - this.waveFrequency - this.cpDistance, this.startY + this.quiverFactor));
					pathPoints.Add(new Point(fw.currentX - this.waveFrequency, this.startY + this.quiverFactor));
					pathPoints.Add(new Point(fw.currentX - this.waveFrequency + this.cpDistance, this.startY + this.quiverFactor));
					pathPoints.Add(new Point(fw.currentX - this.waveFrequency * 0.5 - this.cpDistance, this.startY + fw.currentDepth + this.quiverFactor));
					pathPoints.Add(new Point(fw.currentX - this.waveFrequency * 0.5, this.startY + fw.currentDepth + this.quiverFactor));	
				}
				
				for (int i = 0; i < stringWaves.Count; i++)
				{										
					ForegroundStringWave fw = stringWaves[i];
					fw.UpdatePath(pathPoints, this.quiverFactor);
				}
				// Without waves the string is one straight segment to the right edge.
				if (stringWaves.Count == 0)
				{
					pathPoints.Add(new Point(Stage.STAGE_WIDTH, this.startY + this.quiverFactor));					
					pathPoints.Add(new Point(Stage.STAGE_WIDTH, this.startY + this.quiverFactor));					
				}
				else
				{
					// pLast is the last wave's right trough; the tail climbs back to the baseline
					// half a wavelength further on, then runs straight to STAGE_WIDTH.
					Point pLast = pathPoints[pathPoints.Count - 1];
					
					
					pathPoints.Add(new Point(pLast.X + this.cpDistance, pLast.Y + this.quiverFactor));
					pathPoints.Add(new Point(pLast.X + this.waveFrequency * 0.5 - this.cpDistance, this.startY + this.quiverFactor));
					pathPoints.Add(new Point(pLast.X + this.waveFrequency * 0.5, this.startY + this.quiverFactor));
					pathPoints.Add(new Point(pLast.X + this.waveFrequency * 0.5, this.startY + this.quiverFactor));					
					
					pathPoints.Add(new Point(Stage.STAGE_WIDTH, this.startY + this.quiverFactor));					
					pathPoints.Add(new Point(Stage.STAGE_WIDTH, this.startY));
				}
								
				timeTick++;								
			}
        }

		/// <summary>
		/// One peak with a trough on each side; UpdatePath advances it one frame and appends its
		/// points.
		/// </summary>
		public class ForegroundStringWave
        {        					       				
			public double startX;
			public double startY;
			public double maxHeight;
			public double maxDepth;	
			public double waveFrequency;
			public double cpDistance;
			public double waveStart;
			public double speed;
			public double riseSpeed;
			public double declineSpeed;
			
			public double currentX;
			public double currentHeight;
			public double currentDepth;
			/// <summary>
			/// -1 while rising, 1 while declining, 0 once finished.
			/// </summary>
			public int currentDirection;
			public double timeTick;
			/// <summary>
			/// timeTick at which the decline began, the zero point for the declining height.
			/// </summary>
			public double saveTick;
			
			public void UpdatePath(List<Point> pathPoints, double quiverFactor)
			{
				// can delete upon the removal of a wave
				if (this.currentDirection == 0)	{return;}
				
				// Once the wave is no longer visible (its height is zero), begin to delete it
				if ((this.currentHeight <= 0) && (this.currentDirection > 0))
				{
					// A finishing wave adds no points, which keeps the line's point count valid.
					this.currentDirection = 0;
					return;
				}				
								
				// Once the wave has peaked, reverse the direction
				if ((this.currentHeight > this.maxHeight) && (this.currentDirection < 0))
				{
					// The check sees the previous frame's height, so it overshoots by up to one
					// step: riseSpeed 10 and maxHeight 600 give 610 at tick 61, the switch at tick
					// 62, and the decline restarts at exactly 600, reaching 0 after 120 ticks at
					// rate 5.
					this.currentDirection = 1;
					this.saveTick = this.timeTick;
				}
				currentX += this.speed;
							
				if (this.currentDirection < 0)
				{
					this.currentHeight = (this.timeTick * this.riseSpeed);
				}
				else
				{
					this.currentHeight = this.maxHeight - ((this.timeTick - this.saveTick) * this.declineSpeed);
				}
				
				// Depth follows height: a height of 300 out of 600 with maxDepth 100 puts the
				// trough 50 below the baseline.
				this.currentDepth = this.maxDepth * (this.currentHeight / this.maxHeight);
															
				// Two segments: from the previous point up to the peak at startY - currentHeight,
				// then down to the right trough at currentX + waveFrequency / 2, where the next
				// wave or the tail continues.
				pathPoints.Add(new Point(this.currentX - this.waveFrequency * 0.5 + this.cpDistance, pathPoints[pathPoints.Count - 1].Y + quiverFactor));					
				pathPoints.Add(new Point(this.currentX - this.cpDistance, this.startY - this.currentHeight + quiverFactor));					
				pathPoints.Add(new Point(this.currentX, this.startY - this.currentHeight + quiverFactor));					
				pathPoints.Add(new Point(this.currentX + this.cpDistance, this.startY - this.currentHeight + quiverFactor));					
				pathPoints.Add(new Point(this.currentX + this.waveFrequency * 0.5 - this.cpDistance, this.startY + this.currentDepth + quiverFactor));					
				pathPoints.Add(new Point(this.currentX + this.waveFrequency * 0.5, this.startY + this.currentDepth + quiverFactor));
				
				this.timeTick++;
			}
        }

    }
}
