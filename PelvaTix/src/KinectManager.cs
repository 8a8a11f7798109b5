using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Kinect;

namespace PelvaTix
{
    /// <summary>
    /// Keeps the Kinect zones, equal bands across the stage's width, lit by the players the
    /// sensors see and by the simulated players of the test keys and the mouse. The zones are
    /// made once from Resources/Kinect.xml and live for the whole run, because behaviours keep
    /// references to them.
    /// </summary>
    public class KinectManager
    {
        #region Members
        public List<KinectZone> kinectZones = new List<KinectZone>();
        public List<double> kinectPlayers = new List<double>();
        public List<KinectSensorHandler> sensorHandlers = new List<KinectSensorHandler>();
        public bool showDiagnostics = false;
        public event EventHandler<FrameReadyToRenderEventArgs> FrameReadyToRender;

        List<SimulatedPlayer> simulatedPlayers = new List<SimulatedPlayer>();
        #endregion Members

        #region Classes
        /// <summary>
        /// A band of the stage, [left, left + width) in stage pixels. Each frame a zone holding a
        /// player adds 1 to TimeTick and TimeTick2 and an empty one goes back to 0; behaviours wrap
        /// or cap the ticks themselves.
        /// </summary>
        public class KinectZone
        {
            public double TimeTick = 0;
            public double TimeTick2 = 0;
            public double saveTick = 0;
            public double duration = 90;
            public double left;
            public double width;
            public bool containsPlayer = false;
        }

        /// <summary>
        /// One preview per sensor, in sensorHandlers order; null where there is no sensor or no
        /// frame yet.
        /// </summary>
        public class FrameReadyToRenderEventArgs : EventArgs
        {
            public Bitmap FrameImage1;
            public Bitmap FrameImage2;
            public Bitmap FrameImage3;
        }

        /// <summary>
        /// A player put at x by KeyTest or MouseTest, kept for 60 frames after its last call.
        /// </summary>
        class SimulatedPlayer
        {
            public double x, y;
            public int framesLeft;
        }
        #endregion Classes

        #region Constructors
        public KinectManager()
        {
            XElement config = XDocument.Load("Resources/Kinect.xml").Element("config");
            int count = ReadInt(config, "Zones1") + ReadInt(config, "Zones2") + ReadInt(config, "Zones3");
            for (int z = 0; z < count; z++)
            {
                KinectZone zone = new KinectZone();
                zone.left = (double)z * Stage.STAGE_WIDTH / count;
                zone.width = (double)Stage.STAGE_WIDTH / count;
                kinectZones.Add(zone);
            }
            foreach (KinectSensor sensor in KinectSensor.KinectSensors)
            {
                sensorHandlers.Add(new KinectSensorHandler(sensor));
            }
            ApplySettings();
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Re-reads Resources/Kinect.xml and gives each sensor its settings set: set n goes to the
        /// sensor whose id is CameraIDn, else to the n-th sensor. Cameras lie left to right by
        /// CameraIDnPosition, camera n over a Zonesn share of the stage. The zones themselves stay,
        /// so a changed zone count takes effect at the next start.
        /// </summary>
        public void ApplySettings()
        {
            XElement config = XDocument.Load("Resources/Kinect.xml").Element("config");
            int[] order = new int[] { 1, 2, 3 }.OrderBy(n => ReadInt(config, "CameraID" + n + "Position")).ToArray();
            double zoneCount = order.Sum(n => ReadInt(config, "Zones" + n));
            double spanLeft = 0;
            foreach (int n in order)
            {
                double spanWidth = ReadInt(config, "Zones" + n) * Stage.STAGE_WIDTH / zoneCount;
                KinectSensorHandler handler = sensorHandlers.Find(h => h.Sensor.UniqueKinectId == config.Element("CameraID" + n).Value);
                if (handler == null && n <= sensorHandlers.Count)
                {
                    handler = sensorHandlers[n - 1];
                }
                if (handler != null)
                {
                    handler.ApplySettings(config, n, spanLeft, spanWidth);
                }
                spanLeft += spanWidth;
            }
        }

        /// <summary>
        /// Values are saved as typed, so one that is not a whole number reads as 0.
        /// </summary>
        internal static int ReadInt(XElement config, string name)
        {
            int value;
            int.TryParse(config.Element(name).Value, out value);
            return value;
        }

        /// <summary>
        /// Per-frame update on the UI thread: gathers the sensors' and the simulated players, lights
        /// the zones they stand in and, while showDiagnostics is on, hands on new previews.
        /// kinectPlayers is replaced, not changed, as the log thread reads it.
        /// </summary>
        public void Update()
        {
            List<double> players = new List<double>();
            bool previewChanged = false;
            foreach (KinectSensorHandler handler in sensorHandlers)
            {
                players.AddRange(handler.players);
                handler.makePreview = showDiagnostics;
                previewChanged |= handler.previewChanged;
                handler.previewChanged = false;
            }
            foreach (SimulatedPlayer player in simulatedPlayers)
            {
                players.Add(player.x);
                player.framesLeft--;
            }
            simulatedPlayers.RemoveAll(p => p.framesLeft <= 0);
            kinectPlayers = players;

            foreach (KinectZone zone in kinectZones)
            {
                zone.containsPlayer = players.Exists(x => x >= zone.left && x < zone.left + zone.width);
                if (zone.containsPlayer)
                {
                    zone.TimeTick += 1;
                    zone.TimeTick2 += 1;
                }
                else
                {
                    zone.TimeTick = 0;
                    zone.TimeTick2 = 0;
                }
            }

            if (showDiagnostics && previewChanged && FrameReadyToRender != null)
            {
                FrameReadyToRenderEventArgs args = new FrameReadyToRenderEventArgs();
                args.FrameImage1 = sensorHandlers[0].preview;
                args.FrameImage2 = sensorHandlers.Count > 1 ? sensorHandlers[1].preview : null;
                args.FrameImage3 = sensorHandlers.Count > 2 ? sensorHandlers[2].preview : null;
                FrameReadyToRender(this, args);
            }
        }

        /// <summary>
        /// A simulated player at (x, y), as the Q..P keys give without a camera.
        /// </summary>
        public void KeyTest(double x, double y)
        {
            Simulate(x, y);
        }

        /// <summary>
        /// A simulated player at the mouse position on the stage canvas.
        /// </summary>
        public void MouseTest(double x, double y)
        {
            Simulate(x, y);
        }

        /// <summary>
        /// Puts a player at (x, y) for the next 60 frames, or gives the one already there 60 more.
        /// </summary>
        private void Simulate(double x, double y)
        {
            SimulatedPlayer player = simulatedPlayers.Find(p => p.x == x && p.y == y);
            if (player == null)
            {
                player = new SimulatedPlayer();
                player.x = x;
                player.y = y;
                simulatedPlayers.Add(player);
            }
            player.framesLeft = 60;
        }
        #endregion Methods
    }
}
