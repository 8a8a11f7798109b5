// Stand-in for KinectSensor, KinectSensorCollection and KinectStatus of the Kinect for Windows
// SDK 1.x, with only the members PelvaTix's KinectManager and KinectSensorHandler call. A sensor
// here is a depth file named by the appSettings key KinectDepthFiles (file paths separated by
// ';', relative to the working directory); no setting, no sensors. Each file holds one or more
// 640x480 frames of 16-bit little-endian depth values in millimetres, row by row from the top
// left, which a started sensor replays in a loop about 30 times a second.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.IO;
using System.Threading;

namespace Microsoft.Kinect
{
    public enum KinectStatus
    {
        Disconnected,
        Connected
    }

    /// <summary>
    /// The sensors in connection order: one per file in the KinectDepthFiles setting.
    /// </summary>
    public class KinectSensorCollection : ReadOnlyCollection<KinectSensor>
    {
        internal KinectSensorCollection(IList<KinectSensor> sensors)
            : base(sensors)
        {
        }
    }

    /// <summary>
    /// One sensor replaying its depth file. The list is read once, when first used.
    /// </summary>
    public class KinectSensor
    {
        public static KinectSensorCollection KinectSensors { get; } = ReadSensors();

        public DepthImageStream DepthStream { get; } = new DepthImageStream();
        public event EventHandler<DepthImageFrameReadyEventArgs> DepthFrameReady;
        public int ElevationAngle { get; set; }

        string depthFile;
        short[][] frames;
        Thread replayThread;

        KinectSensor(string depthFile)
        {
            this.depthFile = depthFile;
        }

        static KinectSensorCollection ReadSensors()
        {
            List<KinectSensor> sensors = new List<KinectSensor>();
            string setting = ConfigurationManager.AppSettings["KinectDepthFiles"];
            if (setting != null)
            {
                foreach (string file in setting.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    sensors.Add(new KinectSensor(file.Trim()));
                }
            }
            return new KinectSensorCollection(sensors);
        }

        /// <summary>
        /// The depth file's name without its extension.
        /// </summary>
        public string UniqueKinectId
        {
            get { return Path.GetFileNameWithoutExtension(depthFile); }
        }

        /// <summary>
        /// A sensor is connected while its depth file exists.
        /// </summary>
        public KinectStatus Status
        {
            get { return File.Exists(depthFile) ? KinectStatus.Connected : KinectStatus.Disconnected; }
        }

        /// <summary>
        /// Reads the depth file's frames and starts replaying them; does nothing while running.
        /// </summary>
        public void Start()
        {
            if (replayThread != null)
            {
                return;
            }
            byte[] bytes = File.ReadAllBytes(depthFile);
            int frameLength = DepthImageStream.Width * DepthImageStream.Height;
            frames = new short[bytes.Length / (frameLength * 2)][];
            if (frames.Length == 0)
            {
                throw new InvalidDataException(depthFile + " holds no whole 640x480 16-bit depth frame.");
            }
            for (int f = 0; f < frames.Length; f++)
            {
                frames[f] = new short[frameLength];
                for (int i = 0; i < frameLength; i++)
                {
                    int b = (f * frameLength + i) * 2;
                    frames[f][i] = (short)(bytes[b] | bytes[b + 1] << 8);
                }
            }
            replayThread = new Thread(Replay);
            replayThread.IsBackground = true;
            replayThread.Start();
        }

        /// <summary>
        /// Raises DepthFrameReady on the replay thread, a background thread, while the depth stream
        /// is enabled.
        /// </summary>
        void Replay()
        {
            int f = 0;
            while (true)
            {
                EventHandler<DepthImageFrameReadyEventArgs> handler = DepthFrameReady;
                if (DepthStream.isEnabled && handler != null)
                {
                    handler(this, new DepthImageFrameReadyEventArgs(frames[f]));
                }
                f = (f + 1) % frames.Length;
                Thread.Sleep(33);
            }
        }
    }
}
