using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PelvaTix
{
    /// <summary>
    /// Holds the show: the sprites on the canvas, the loaded data, the Kinect manager and the
    /// activity log, and plays the timeline one tick per rendered frame.
    /// </summary>
    public class Stage
    {
        #region Public Fields

        public const int STAGE_WIDTH = 2592;
        public const int STAGE_HEIGHT = 1080;

        public Canvas canvas;
        public Timeline timeline;
        public KinectManager kinectManager;
        public AppLogHandler apl;
        /// <summary>
        /// Shared by the behaviours; used on the UI thread only.
        /// </summary>
        public Random random = new Random();
        /// <summary>
        /// Top-level sprites only; group children are in their group. May hold null for a sprite
        /// of unknown type in stage.xml.
        /// </summary>
        public List<Sprite> Sprites = new List<Sprite>();
        public List<Key> Keys = new List<Key>();
        public List<Message> Messages = new List<Message>();
        public List<Company> Companies = new List<Company>();
        public bool showDiagnostics = false;
        public bool showGrid = false;
        public UIElement gridOverlay;
        /// <summary>
        /// Set by the web listener: on reaching loopAt the timeline jumps back to loopTo; a
        /// loopAt of 0 means no loop.
        /// </summary>
        public int loopTo = 0;
        public int loopAt = 0;
        /// <summary>
        /// Set by the web listener: while on, the company text sprites welcome
        /// takeoverCompanyName at fontSize, topPosition pixels from the top.
        /// </summary>
        public bool inWelcomeTakeover = false;
        public string takeoverCompanyName;
        public int fontSize;
        public int topPosition;
        /// <summary>
        /// 1 after an EnablePixelShader action, 0 after DisablePixelShader.
        /// </summary>
        public int overRideShader = 0;

        #endregion

        #region Private State

        private const int GRID_SPACING = 100;
        private bool isPlaying = false;
        /// <summary>
        /// The tick held by a Pause action, whose actions have already run; -1 when not paused.
        /// Moving the tick releases it.
        /// </summary>
        private double pausedAtTick = -1;
        /// <summary>
        /// Font size, top and text of each company text block before the welcome takeover, put
        /// back when it ends.
        /// </summary>
        private Dictionary<TextBlock, Tuple<double, double, string>> beforeTakeover = new Dictionary<TextBlock, Tuple<double, double, string>>();

        #endregion

        /// <summary>
        /// The timeline is set by the caller afterwards. The activity log's blocking loop runs on
        /// a background thread, so it cannot keep the process alive on exit.
        /// </summary>
        public Stage(Canvas c)
        {
            canvas = c;
            canvas.Width = STAGE_WIDTH;
            canvas.Height = STAGE_HEIGHT;

            // The log loop reads the Kinect players, so the manager must exist first.
            kinectManager = new KinectManager();
            apl = new AppLogHandler(this);
            Thread logThread = new Thread(new ThreadStart(apl.Start));
            logThread.IsBackground = true;
            logThread.Start();
        }

        /// <summary>
        /// Refreshes Resources/Companies.xml from the briefing service; LoadCompanies reads it.
        /// </summary>
        public void RefreshCompanies()
        {
            XMLUtilities.GetCompanies();
        }

        /// <summary>
        /// Adds a group and puts its canvas on the stage canvas.
        /// </summary>
        public void AddSprite(GroupSprite group)
        {
            Sprites.Add(group);
            canvas.Children.Add(group.CanvasElement);
        }

        /// <summary>
        /// Looks among the top-level sprites and the group children; null for an unknown, empty
        /// or null ID.
        /// </summary>
        public Sprite FindSprite(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            foreach (Sprite sprite in Sprites)
            {
                if (sprite == null)
                {
                    continue;
                }
                if (sprite.ID == id)
                {
                    return sprite;
                }
                GroupSprite group = sprite as GroupSprite;
                if (group != null)
                {
                    foreach (Sprite child in group.Sprites)
                    {
                        if (child.ID == id)
                        {
                            return child;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Also called from the web listener's thread, so the work runs on the canvas's
        /// dispatcher. Sprites are started by the Play actions of the ticks that follow.
        /// </summary>
        public void Play()
        {
            canvas.Dispatcher.Invoke(new Action(() =>
            {
                isPlaying = true;
                pausedAtTick = -1;
            }));
        }

        /// <summary>
        /// Also called from the web listener's thread, so the work runs on the canvas's
        /// dispatcher. Leaves a blank stage.
        /// </summary>
        public void Stop()
        {
            canvas.Dispatcher.Invoke(new Action(() =>
            {
                isPlaying = false;
                StopAndClearSprites();
                apl.currentSegment = "";
            }));
        }

        /// <summary>
        /// Called once a frame on the UI thread. Actions run before the tick advances, so the
        /// first tick after a jump runs too, and before the sprites update, so a sprite played at
        /// a tick draws in that frame. Nothing may throw out of here: the application has no
        /// handler for unhandled exceptions.
        /// </summary>
        public void Render()
        {
            try
            {
                if (showGrid && gridOverlay == null)
                {
                    gridOverlay = CreateGridOverlay();
                    canvas.Children.Add(gridOverlay);
                }
                ShowWelcomeTakeover();
            }
            catch (Exception)
            {
            }

            if (!isPlaying)
            {
                return;
            }

            if (loopAt > 0 && timeline.TimeTick >= loopAt)
            {
                timeline.MoveTo(loopTo);
            }

            double tick = timeline.TimeTick;
            if (tick != pausedAtTick)
            {
                pausedAtTick = -1;
                foreach (TimelineAction action in timeline.actions)
                {
                    if (action.TimeTick == tick)
                    {
                        try
                        {
                            RunAction(action, tick);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            if (timeline.MoveToTimeoutDuration > 0)
            {
                timeline.MoveToTimeoutCounter++;
                if (timeline.MoveToTimeoutCounter >= timeline.MoveToTimeoutDuration)
                {
                    timeline.MoveTo(timeline.MoveToTimeoutTimeTick);
                }
            }
            if (timeline.MoveToTrigger && kinectManager.kinectPlayers.Count > 0)
            {
                timeline.MoveTo(timeline.MoveToTriggerTimeTick);
            }

            // A jump this frame already set the next tick to run.
            if (timeline.TimeTick == tick && pausedAtTick != tick)
            {
                timeline.TimeTick += 1;
            }

            try
            {
                kinectManager.Update();
            }
            catch (Exception)
            {
            }
            foreach (Sprite sprite in Sprites)
            {
                if (sprite != null)
                {
                    try
                    {
                        sprite.Update();
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // The show's segments start every 100000 ticks; the log records which one is on.
            apl.currentSegment = ((int)(timeline.TimeTick / 100000)).ToString();
        }

        /// <summary>
        /// Sprite actions go to TimelineAction.InvokeAction; the stage carries out the timeline
        /// ones. A missing or malformed argument throws.
        /// </summary>
        private void RunAction(TimelineAction action, double tick)
        {
            switch (action.action)
            {
                case TimelineAction.Actions.StopAll:
                    StopAndClearSprites();
                    break;
                case TimelineAction.Actions.MoveTo:
                    timeline.MoveTo(int.Parse(action.Arguments["TimeTick"]));
                    break;
                case TimelineAction.Actions.Pause:
                    // Holds the tick while the sprites go on, until something moves it.
                    pausedAtTick = tick;
                    break;
                case TimelineAction.Actions.SetMoveToTimeout:
                    // Duration is in frames.
                    timeline.MoveToTimeoutDuration = int.Parse(action.Arguments["Duration"]);
                    timeline.MoveToTimeoutTimeTick = int.Parse(action.Arguments["TimeTick"]);
                    timeline.MoveToTimeoutCounter = 0;
                    break;
                case TimelineAction.Actions.SetMoveToTrigger:
                    // Fires when a Kinect player is present.
                    timeline.MoveToTrigger = true;
                    timeline.MoveToTriggerTimeTick = int.Parse(action.Arguments["TimeTick"]);
                    break;
                default:
                    action.InvokeAction(FindSprite(action.TargetSprite));
                    break;
            }
        }

        /// <summary>
        /// Every sprite stops before any is cleared, as for a key jump in MainWindow, so no sprite
        /// is cleared while another is still drawing onto it. A sprite that throws, or a null
        /// entry, is skipped, as this also runs for the web listener.
        /// </summary>
        private void StopAndClearSprites()
        {
            foreach (Sprite sprite in Sprites)
            {
                try
                {
                    sprite.Stop();
                }
                catch (Exception)
                {
                }
            }
            foreach (Sprite sprite in Sprites)
            {
                try
                {
                    sprite.ClearCanvas(canvas);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// While the takeover is on, every text sprite whose current behaviour is a
        /// CompanyTextBehavior shows "Welcome " and the given company at the given size and top;
        /// when it ends they get their own size, top and text back.
        /// </summary>
        private void ShowWelcomeTakeover()
        {
            if (inWelcomeTakeover)
            {
                foreach (Sprite sprite in Sprites)
                {
                    TextSprite ts = sprite as TextSprite;
                    if (ts != null && ts.CurrentBehavior != null && ts.CurrentBehavior.BehaviorType == SpriteBehavior.Type.CompanyTextBehavior)
                    {
                        if (!beforeTakeover.ContainsKey(ts.textblock))
                        {
                            beforeTakeover.Add(ts.textblock, Tuple.Create(ts.textblock.FontSize, Canvas.GetTop(ts.textblock), ts.textblock.Text));
                        }
                        ts.textblock.Text = "Welcome " + takeoverCompanyName;
                        ts.textblock.FontSize = fontSize;
                        Canvas.SetTop(ts.textblock, topPosition);
                    }
                }
            }
            else if (beforeTakeover.Count > 0)
            {
                foreach (KeyValuePair<TextBlock, Tuple<double, double, string>> saved in beforeTakeover)
                {
                    saved.Key.FontSize = saved.Value.Item1;
                    Canvas.SetTop(saved.Key, saved.Value.Item2);
                    saved.Key.Text = saved.Value.Item3;
                }
                beforeTakeover.Clear();
            }
        }

        /// <summary>
        /// Plain lines every GRID_SPACING pixels over the whole stage, above the sprites.
        /// </summary>
        private UIElement CreateGridOverlay()
        {
            GeometryGroup lines = new GeometryGroup();
            for (int x = 0; x <= STAGE_WIDTH; x += GRID_SPACING)
            {
                lines.Children.Add(new LineGeometry(new Point(x, 0), new Point(x, STAGE_HEIGHT)));
            }
            for (int y = 0; y <= STAGE_HEIGHT; y += GRID_SPACING)
            {
                lines.Children.Add(new LineGeometry(new Point(0, y), new Point(STAGE_WIDTH, y)));
            }
            Path grid = new Path();
            grid.Data = lines;
            grid.Stroke = Brushes.Gray;
            grid.StrokeThickness = 1;
            Panel.SetZIndex(grid, 99999);
            return grid;
        }
    }
}
