/*
 * Runs the full-screen show window. It builds a Stage from XML data, attaches a Timeline, starts a
 * local HTTP listener on its own thread, and drives the stage from WPF's per-frame Rendering
 * event. Camera frames from the stage's KinectManager are copied into three mirrored Image
 * controls on the UI thread. Key presses switch the window mode, grid, diagnostics and view scale,
 * send fixed test points to the KinectManager, and jump the timeline through the stage's key
 * bindings. A settings panel mirrors Resources/Kinect.xml: it is filled at startup, and the Save
 * button writes it back and applies it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Diagnostics;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.CodeDom.Compiler;
using System.Runtime;
using Microsoft.Kinect;
using System.Data.SqlServerCe;

namespace PelvaTix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Private State
        Stage stage;
        WebListener webListener;
        /// <summary>
        /// Last computed frames per second, shown in the diagnostic text; it stays 0 until the
        /// first full second has passed.
        /// </summary>
        private long frameRate;
        /// <summary>
        /// Frames counted since fpsTimer was last restarted; OnRenderHandler sets it back to 0 on
        /// each one-second rollover.
        /// </summary>
        private double frameCounter;
        private Stopwatch fpsTimer = Stopwatch.StartNew();
        /// <summary>
        /// Started when the window is constructed and never reset here, so the diagnostic line
        /// shows total run time.
        /// </summary>
        private Stopwatch timelineTimer = Stopwatch.StartNew();
        /// <summary>
        /// Either 1 or 0.74, switched by the V key; the exact comparison with 1 works because no
        /// other value is ever assigned.
        /// </summary>
        double viewScale = 1.0;
        #endregion Private State

        #region Constructor
        /// <summary>
        /// Order matters here: InitializeStage must run first, because InitializeTimeline,
        /// ReadKinectSettings and the frame handler all use stage and its kinectManager.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            KeyDown += new KeyEventHandler(MainWindow_KeyDown);
            MouseMove += MainWindow_MouseMove;
            InitializeStage();
            InitializeTimeline();
            ReadKinectSettings();
            // Rendering fires on the UI thread once for each WPF frame, so stage.Render and the
            // FPS counter run at the display's frame rate.
            CompositionTarget.Rendering += OnRenderHandler;
            viewScale = 1;
            appCanvas.LayoutTransform = new ScaleTransform(viewScale, viewScale, 0, 0);
            WindowState = WindowState.Maximized;
            WindowStyle = WindowStyle.None;
            // A ScaleX of -1 around the centre origin (0.5, 0.5) mirrors each camera image left to
            // right while keeping it in the same place; all three images get the same flip.
            KinectImage1.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
            ScaleTransform flipTrans1 = new ScaleTransform();
            flipTrans1.ScaleX = -1;
            KinectImage1.RenderTransform = flipTrans1;
            KinectImage2.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
            ScaleTransform flipTrans2 = new ScaleTransform();
            flipTrans2.ScaleX = -1;
            KinectImage2.RenderTransform = flipTrans2;
            KinectImage3.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
            ScaleTransform flipTrans3 = new ScaleTransform();
            flipTrans3.ScaleX = -1;
            KinectImage3.RenderTransform = flipTrans3;

            // The diagnostic text is shown at startup only when the stage's flag is already true;
            // afterwards the D key controls it.
            if (stage.showDiagnostics == true)
            {
                txtDiagnosticMessage.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 255, 0));
                txtDiagnosticMessage.Visibility = System.Windows.Visibility.Visible;
            }

            // Five local HTTP prefixes on one port, one for each remote command the listener
            // accepts.
            string[] prefixes = new string[] { "http://localhost:8080/start/", "http://localhost:8080/stop/", 
                "http://localhost:8080/loop/", "http://localhost:8080/welcome/", "http://localhost:8080/exit/" };
            webListener = new WebListener(prefixes);
            // The listener gets the shared stage before its thread starts, so incoming requests
            // act on the same Stage the window renders.
            webListener.stage = stage;
            // Threads are foreground by default, and a live foreground thread keeps the process
            // running; OnClosed stops the listener for that reason.
            Thread webListenThread = new Thread(new ThreadStart(webListener.Listen));
            webListenThread.Start();
            // Playback starts only after the data, timeline, settings and listener are all in
            // place.
            stage.Play();
        }
        #endregion Constructor

        #region Main Windows Events
        /// <summary>
        /// Creates the Stage on appCanvas, then loads messages, companies, sprites and key bindings
        /// into it, and subscribes to camera frames. The sprites are loaded with the canvas so they
        /// can be placed on it.
        /// </summary>
        private void InitializeStage()
        {
            // Initialize Stage with Data
            stage = new Stage(appCanvas);
            stage.RefreshCompanies();
            XMLUtilities.LoadMessages(stage);
            XMLUtilities.LoadCompanies(stage);
            XMLUtilities.LoadSprites(stage, appCanvas);
            XMLUtilities.LoadKeys(stage);
            stage.kinectManager.FrameReadyToRender += HandleFrameReadyToRender;
        }

        /// <summary>
        /// Attaches a Timeline built on the existing stage, filled with actions from XML; it must
        /// run after InitializeStage.
        /// </summary>
        private void InitializeTimeline()
        {
            Timeline timeline = new Timeline(stage);
            timeline.actions = XMLUtilities.LoadTimelineActions();
            stage.timeline = timeline;
        }
        #endregion Main Windows Events

        #region Event Handlers
        /// <summary>
        /// Called once per rendered frame. It updates the FPS figure roughly once a second: for
        /// example, 58 counted frames over 1.02 s gives (long)(58 / 1.02) = 56. The frame that
        /// triggers the rollover restarts the count at 0.
        /// </summary>
        protected void OnRenderHandler(object sender, EventArgs e)
        {
            if (fpsTimer.ElapsedMilliseconds >= 1000)
            {
                frameRate = (long)(frameCounter / fpsTimer.Elapsed.TotalSeconds);
                fpsTimer.Reset();
                fpsTimer.Start();
                frameCounter = 0;
            }
            else
            {
                frameCounter += 1;
            }
            // The text is rebuilt on every frame even while it is hidden.
            txtDiagnosticMessage.Text = "FPS: " + frameRate + " Frame: " + stage.timeline.TimeTick + " Time: " + timelineTimer.Elapsed;
            // The z-index is set again on every frame so the console stays above anything the
            // stage adds to the panel.
            Panel.SetZIndex(DiagnosticsConsole, 999999);
            stage.Render();
        }

        /// <summary>
        /// Passes the pointer position in appCanvas's own coordinates, so the V key's layout scale
        /// does not change the values sent.
        /// </summary>
        private void MainWindow_MouseMove(object sender, MouseEventArgs e)
        {
            // Dummy mouse movement for troubleshooting
            stage.kinectManager.MouseTest(e.GetPosition(appCanvas).X, e.GetPosition(appCanvas).Y);
        }

        /// <summary>
        /// Handles keys in a fixed order. Escape, D, V and Q through P return early; M, K and G
        /// fall through, so a stage key binding on one of those letters also fires. In this file
        /// `Key` resolves to the PelvaTix type, which takes precedence over the imported input
        /// enum. That is why every comparison spells out System.Windows.Input.Key.
        /// </summary>
        private void MainWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // The cursor override is cleared before closing, and return stops any further handling
            // on a window that is shutting down.
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                Mouse.OverrideCursor = null;
                this.Close();
                return;
            }

            // Switches between maximized borderless and normal bordered, the two states the
            // constructor and this key use.
            if (e.Key == System.Windows.Input.Key.M)
            {
                if (WindowState == WindowState.Maximized)
                {
                    WindowState = WindowState.Normal;
                    WindowStyle = WindowStyle.SingleBorderWindow;
                }
                else
                {
                    WindowState = WindowState.Maximized;
                    WindowStyle = WindowStyle.None;
                }
            }
            // Shows or hides both Kinect panels together and sets the manager's diagnostics flag
            // to match. While that flag is true, the timeline key bindings below are skipped, so
            // keys typed into the settings fields do not move the show.
            if (e.Key == System.Windows.Input.Key.K)
            {
                if (KinectSettings.Visibility == System.Windows.Visibility.Collapsed)
                {
                    KinectSettings.Visibility = System.Windows.Visibility.Visible;
                    KinectDiagnostics.Visibility = System.Windows.Visibility.Visible;
                    stage.kinectManager.showDiagnostics = true;
                }
                else
                {
                    KinectSettings.Visibility = System.Windows.Visibility.Collapsed;
                    KinectDiagnostics.Visibility = System.Windows.Visibility.Collapsed;
                    stage.kinectManager.showDiagnostics = false;
                }
            }
            // Turning the grid off removes the existing overlay from the canvas and clears the
            // reference; turning it on only sets the flag here.
            if (e.Key == System.Windows.Input.Key.G)
            {
                stage.showGrid = !stage.showGrid;
                if (stage.showGrid == false && stage.gridOverlay != null)
                {
                    appCanvas.Children.Remove(stage.gridOverlay);
                    stage.gridOverlay = null;
                }
            }
            // Sets the z-index at once so the console is on top when it appears, rather than
            // waiting for the next render.
            if (e.Key == System.Windows.Input.Key.D)
            {
                stage.showDiagnostics = !stage.showDiagnostics;
                Panel.SetZIndex(DiagnosticsConsole, 999999);
                if (stage.showDiagnostics == true)
                {
                    txtDiagnosticMessage.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 255, 0));
                    txtDiagnosticMessage.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    txtDiagnosticMessage.Visibility = System.Windows.Visibility.Hidden;
                }
                return;
            }
            if (e.Key == System.Windows.Input.Key.V)
            {
                // Switches between full size and 0.74 scale, applied as a LayoutTransform so
                // layout is recalculated around the smaller canvas.
                viewScale = (viewScale == 1) ? 0.74 : 1;
                appCanvas.LayoutTransform = new ScaleTransform(viewScale, viewScale, 0, 0);
                return;
            }

            // Q through P each send one fixed point to KeyTest. All ten share y = 805, and x runs
            // from 300 to 2500.
            if (e.Key == System.Windows.Input.Key.Q)
            {
                stage.kinectManager.KeyTest(300, 805);
                return;
            }
            if (e.Key == System.Windows.Input.Key.W)
            {
                stage.kinectManager.KeyTest(500, 805);
                return;
            }
            if (e.Key == System.Windows.Input.Key.E)
            {
                stage.kinectManager.KeyTest(700, 805);
                return;
            }
            if (e.Key == System.Windows.Input.Key.R)
            {
                stage.kinectManager.KeyTest(900, 805);
                return;
            }
            if (e.Key == System.Windows.Input.Key.T)
            {
                stage.kinectManager.KeyTest(1200, 805);
                return;
            }
            if (e.Key == System.Windows.Input.Key.Y)
            {
                stage.kinectManager.KeyTest(1500, 805);
                return;
            }
            if (e.Key == System.Windows.Input.Key.U)
            {
                stage.kinectManager.KeyTest(1800, 805);
                return;
            }
            if (e.Key == System.Windows.Input.Key.I)
            {
                stage.kinectManager.KeyTest(2100, 805);
                return;
            }
            if (e.Key == System.Windows.Input.Key.O)
            {
                stage.kinectManager.KeyTest(2300, 805);
                return;
            }
            if (e.Key == System.Windows.Input.Key.P)
            {
                stage.kinectManager.KeyTest(2500, 805);
                return;
            }

            // Key bindings apply only while the Kinect diagnostics panel is off.
            if (!stage.kinectManager.showDiagnostics)
            {
                // Every binding whose KeyPress matches is acted on. With duplicate bindings, each
                // one stops and clears the sprites again, and the last MoveTo wins.
                foreach (Key key in stage.Keys)
                {
                    if (key.KeyPress == e.Key)
                    {
                        // All sprites are stopped first, then cleared from the canvas in a second
                        // pass, and only then does the timeline jump to the bound tick.
                        foreach (Sprite sprite in stage.Sprites)
                        {
                            sprite.Stop();
                        }
                        foreach (Sprite sprite in stage.Sprites)
                        {
                            sprite.ClearCanvas(stage.canvas);
                        }

                        MoveTo(key.MoveTo);
                    }
                }
            }
        }

        /// <summary>
        /// Forwards the tick to the stage's timeline.
        /// </summary>
        private void MoveTo(int Tick)
        {
            stage.timeline.MoveTo(Tick);
        }
        #endregion Event Handlers

        /// <summary>
        /// Runs on the thread that raises FrameReadyToRender. Each Dispatcher.Invoke is
        /// synchronous, so that thread waits while the UI thread copies each of the three frames in
        /// turn. Any exception from the three copies is caught and dropped, so that frame update is
        /// skipped.
        /// </summary>
        private void HandleFrameReadyToRender(object sender, KinectManager.FrameReadyToRenderEventArgs e)
        {
            // With no sensor handlers there are no frames to show, so the images keep their
            // previous source.
            if (stage.kinectManager.sensorHandlers.Count == 0)
            {
                return;
            }
            try
            {
                KinectImage1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    // Locking a private clone means the event's bitmap is never locked by this
                    // code, and the using block disposes the clone after the copy.
                    using (var frame = (Bitmap)e.FrameImage1.Clone())
                    {
                            // A new WriteableBitmap is created on every frame, sized to the source
                            // frame. Bgra32 matches Format32bppArgb, whose bytes are stored in
                            // blue, green, red, alpha order in memory.
                            var bitmapSource = new WriteableBitmap(frame.Width, frame.Height, 72, 72, PixelFormats.Bgra32, null);
                            var bitmapData = frame.LockBits(
                                new System.Drawing.Rectangle(0, 0, frame.Width, frame.Height),
                                ImageLockMode.ReadOnly,
                                System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                            // The buffer size is width × height × 4 bytes for 32-bit pixels; for
                            // example, 640 × 480 gives 1,228,800. The stride comes from the locked
                            // GDI+ data.
                            bitmapSource.WritePixels(new Int32Rect(0, 0, bitmapSource.PixelWidth, bitmapSource.PixelHeight), bitmapData.Scan0, bitmapSource.PixelHeight * bitmapSource.PixelWidth * 4, bitmapData.Stride);
                            // The bits are unlocked only after WritePixels has copied them into
                            // the WPF bitmap.
                            frame.UnlockBits(bitmapData);
                            KinectImage1.Source = bitmapSource;
                    }
                }));

                // Same conversion as the first image, applied to the second frame.
                KinectImage2.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    using (var frame = (Bitmap)e.FrameImage2.Clone())
                    {
                        var bitmapSource = new WriteableBitmap(frame.Width, frame.Height, 72, 72, PixelFormats.Bgra32, null);
                        var bitmapData = frame.LockBits(
                            new System.Drawing.Rectangle(0, 0, frame.Width, frame.Height),
                            ImageLockMode.ReadOnly,
                            System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        bitmapSource.WritePixels(new Int32Rect(0, 0, bitmapSource.PixelWidth, bitmapSource.PixelHeight), bitmapData.Scan0, bitmapSource.PixelHeight * bitmapSource.PixelWidth * 4, bitmapData.Stride);
                        frame.UnlockBits(bitmapData);
                        KinectImage2.Source = bitmapSource;
                    }
                }));

                // Same conversion again, for the third frame.
                KinectImage3.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    using (var frame = (Bitmap)e.FrameImage3.Clone())
                    {
                        var bitmapSource = new WriteableBitmap(frame.Width, frame.Height, 72, 72, PixelFormats.Bgra32, null);
                        var bitmapData = frame.LockBits(
                            new System.Drawing.Rectangle(0, 0, frame.Width, frame.Height),
                            ImageLockMode.ReadOnly,
                            System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        bitmapSource.WritePixels(new Int32Rect(0, 0, bitmapSource.PixelWidth, bitmapSource.PixelHeight), bitmapData.Scan0, bitmapSource.PixelHeight * bitmapSource.PixelWidth * 4, bitmapData.Stride);
                        frame.UnlockBits(bitmapData);
                        KinectImage3.Source = bitmapSource;
                    }
                }));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Fills the settings panel. Camera ID labels come from the connected sensors, in the order
        /// the manager lists them. Everything else comes from Resources/Kinect.xml, which is
        /// resolved against the current working directory. Each element read must exist under
        /// config, or .Value is taken on null and throws.
        /// </summary>
        public void ReadKinectSettings()
        {
            XDocument xdoc = XDocument.Load("Resources/Kinect.xml");
            int i = 1;
            // Only the first three handlers get a label; any further ones still increase i but
            // match no case.
            foreach (KinectSensorHandler handler in stage.kinectManager.sensorHandlers)
            {
                string uniqueId = handler.Sensor.UniqueKinectId;
                switch (i)
                {
                    case 1:
                        txtCameraID1.Content = uniqueId;
                        break;
                    case 2:
                        txtCameraID2.Content = uniqueId;
                        break;
                    case 3:
                        txtCameraID3.Content = uniqueId;
                        break;
                }
                i = i + 1;
            }

            txtPosition1.Text = xdoc.Element("config").Element("CameraID1Position").Value;
            txtPosition2.Text = xdoc.Element("config").Element("CameraID2Position").Value;
            txtPosition3.Text = xdoc.Element("config").Element("CameraID3Position").Value;

            txtZones1.Text = xdoc.Element("config").Element("Zones1").Value;
            txtMaxDepth1.Text = xdoc.Element("config").Element("MaxDepth1").Value;
            txtMinDepth1.Text = xdoc.Element("config").Element("MinDepth1").Value;
            txtBlobSize1.Text = xdoc.Element("config").Element("BlobSize1").Value;
            txtMaxX1.Text = xdoc.Element("config").Element("MaxX1").Value;
            txtMinX1.Text = xdoc.Element("config").Element("MinX1").Value;
            txtMaxY1.Text = xdoc.Element("config").Element("MaxY1").Value;
            txtMinY1.Text = xdoc.Element("config").Element("MinY1").Value;
            txtSensorAngle1.Text = xdoc.Element("config").Element("SensorAngle1").Value;
            // bool.Parse accepts only true or false in any letter case. SaveKinectSettings writes
            // True or False, so the values round-trip.
            chkReverseImage1.IsChecked = bool.Parse(xdoc.Element("config").Element("ReverseImage1").Value);

            txtZones2.Text = xdoc.Element("config").Element("Zones2").Value;
            txtMaxDepth2.Text = xdoc.Element("config").Element("MaxDepth2").Value;
            txtMinDepth2.Text = xdoc.Element("config").Element("MinDepth2").Value;
            txtBlobSize2.Text = xdoc.Element("config").Element("BlobSize2").Value;
            txtMaxX2.Text = xdoc.Element("config").Element("MaxX2").Value;
            txtMinX2.Text = xdoc.Element("config").Element("MinX2").Value;
            txtMaxY2.Text = xdoc.Element("config").Element("MaxY2").Value;
            txtMinY2.Text = xdoc.Element("config").Element("MinY2").Value;
            txtSensorAngle2.Text = xdoc.Element("config").Element("SensorAngle2").Value;
            chkReverseImage2.IsChecked = bool.Parse(xdoc.Element("config").Element("ReverseImage2").Value);

            txtZones3.Text = xdoc.Element("config").Element("Zones3").Value;
            txtMaxDepth3.Text = xdoc.Element("config").Element("MaxDepth3").Value;
            txtMinDepth3.Text = xdoc.Element("config").Element("MinDepth3").Value;
            txtBlobSize3.Text = xdoc.Element("config").Element("BlobSize3").Value;
            txtMaxX3.Text = xdoc.Element("config").Element("MaxX3").Value;
            txtMinX3.Text = xdoc.Element("config").Element("MinX3").Value;
            txtMaxY3.Text = xdoc.Element("config").Element("MaxY3").Value;
            txtMinY3.Text = xdoc.Element("config").Element("MinY3").Value;
            txtSensorAngle3.Text = xdoc.Element("config").Element("SensorAngle3").Value;
            chkReverseImage3.IsChecked = bool.Parse(xdoc.Element("config").Element("ReverseImage3").Value);
        }

        /// <summary>
        /// Reloads the file and overwrites only the listed elements, so any other content in it is
        /// kept. As with reading, every element written must already exist.
        /// </summary>
        public void SaveKinectSettings()
        {
            XDocument xdoc = XDocument.Load("Resources/Kinect.xml");
            // A camera slot with no label, for example when fewer than three sensors are
            // connected, is saved as an empty string.
            if (txtCameraID1.Content != null)
            {
                xdoc.Element("config").Element("CameraID1").Value = txtCameraID1.Content.ToString();
            }
            else
            {
                xdoc.Element("config").Element("CameraID1").Value = "";
            }
            if (txtCameraID2.Content != null)
            {
                xdoc.Element("config").Element("CameraID2").Value = txtCameraID2.Content.ToString();
            }
            else
            {
                xdoc.Element("config").Element("CameraID2").Value = "";
            }
            if (txtCameraID3.Content != null)
            {
                xdoc.Element("config").Element("CameraID3").Value = txtCameraID3.Content.ToString();
            }
            else
            {
                xdoc.Element("config").Element("CameraID3").Value = "";
            }
            xdoc.Element("config").Element("CameraID1Position").Value = txtPosition1.Text;
            xdoc.Element("config").Element("CameraID2Position").Value = txtPosition2.Text;
            xdoc.Element("config").Element("CameraID3Position").Value = txtPosition3.Text;

            xdoc.Element("config").Element("Zones1").Value = txtZones1.Text;
            xdoc.Element("config").Element("MaxDepth1").Value = txtMaxDepth1.Text;
            xdoc.Element("config").Element("MinDepth1").Value = txtMinDepth1.Text;
            xdoc.Element("config").Element("BlobSize1").Value = txtBlobSize1.Text;
            xdoc.Element("config").Element("MaxX1").Value = txtMaxX1.Text;
            xdoc.Element("config").Element("MinX1").Value = txtMinX1.Text;
            xdoc.Element("config").Element("MaxY1").Value = txtMaxY1.Text;
            xdoc.Element("config").Element("MinY1").Value = txtMinY1.Text;
            xdoc.Element("config").Element("SensorAngle1").Value = txtSensorAngle1.Text;
            // IsChecked is a nullable bool. A checked or unchecked box gives True or False; an
            // indeterminate one gives an empty string, which bool.Parse would reject on the next
            // load.
            xdoc.Element("config").Element("ReverseImage1").Value = chkReverseImage1.IsChecked.ToString();

            xdoc.Element("config").Element("Zones2").Value = txtZones2.Text;
            xdoc.Element("config").Element("MaxDepth2").Value = txtMaxDepth2.Text;
            xdoc.Element("config").Element("MinDepth2").Value = txtMinDepth2.Text;
            xdoc.Element("config").Element("BlobSize2").Value = txtBlobSize2.Text;
            xdoc.Element("config").Element("MaxX2").Value = txtMaxX2.Text;
            xdoc.Element("config").Element("MinX2").Value = txtMinX2.Text;
            xdoc.Element("config").Element("MaxY2").Value = txtMaxY2.Text;
            xdoc.Element("config").Element("MinY2").Value = txtMinY2.Text;
            xdoc.Element("config").Element("SensorAngle2").Value = txtSensorAngle2.Text;
            xdoc.Element("config").Element("ReverseImage2").Value = chkReverseImage2.IsChecked.ToString();

            xdoc.Element("config").Element("Zones3").Value = txtZones3.Text;
            xdoc.Element("config").Element("MaxDepth3").Value = txtMaxDepth3.Text;
            xdoc.Element("config").Element("MinDepth3").Value = txtMinDepth3.Text;
            xdoc.Element("config").Element("BlobSize3").Value = txtBlobSize3.Text;
            xdoc.Element("config").Element("MaxX3").Value = txtMaxX3.Text;
            xdoc.Element("config").Element("MinX3").Value = txtMinX3.Text;
            xdoc.Element("config").Element("MaxY3").Value = txtMaxY3.Text;
            xdoc.Element("config").Element("MinY3").Value = txtMinY3.Text;
            xdoc.Element("config").Element("SensorAngle3").Value = txtSensorAngle3.Text;
            xdoc.Element("config").Element("ReverseImage3").Value = chkReverseImage3.IsChecked.ToString();

            // Saving to the same relative path replaces the file that ReadKinectSettings loads at
            // the next start.
            xdoc.Save("Resources/Kinect.xml");
        }

        /// <summary>
        /// The settings are written to disk before the manager's ApplySettings is called.
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            SaveKinectSettings();
            stage.kinectManager.ApplySettings();
        }
        #region WebListener management
        /// <summary>
        /// Shutdown runs after the base handler: the log report is exported before its source is
        /// stopped, then the HTTP listener is stopped, and finally Application.Shutdown ends the
        /// application.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            stage.apl.ExportLogReport();
            stage.apl.Stop();
            webListener.Stop();
            Application.Current.Shutdown();
        }
        #endregion WebListener management
    }
}
