using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Microsoft.Kinect;

namespace PelvaTix
{
    /// <summary>
    /// Runs one sensor's depth stream and turns each frame into players: pixels inside the
    /// settings' depth band and window are counted, 4-connected counted pixels form blobs, and a
    /// blob of at least BlobSize pixels is a player whose centre x lands on the camera's span of
    /// the stage. Frames arrive on the sensor's thread; players and preview are handed over as new
    /// objects, so the UI thread only ever reads finished ones.
    /// </summary>
    public class KinectSensorHandler
    {
        #region Members
        public KinectSensor Sensor;
        public List<double> players = new List<double>();
        public Bitmap preview;
        public bool makePreview;
        public bool previewChanged;

        /// <summary>
        /// One settings set of Kinect.xml with the camera's span in stage pixels, replaced whole
        /// so that a frame never sees half of a change.
        /// </summary>
        class Settings
        {
            public int minDepth, maxDepth, blobSize, minX, maxX, minY, maxY;
            public bool reverseImage;
            public double spanLeft, spanWidth;
        }

        Settings settings;
        DepthImagePixel[] pixels;
        bool[] counted, visited;
        int[] stack;
        #endregion Members

        #region Constructors
        public KinectSensorHandler(KinectSensor sensor)
        {
            Sensor = sensor;
            if (Sensor.Status == KinectStatus.Connected)
            {
                Sensor.DepthStream.Enable(DepthImageFormat.Resolution640x480Fps30);
                Sensor.DepthFrameReady += Sensor_DepthFrameReady;
                Sensor.Start();
            }
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Takes settings set n of Kinect.xml for this sensor, its players landing on the stage
        /// from spanLeft over spanWidth pixels.
        /// </summary>
        public void ApplySettings(XElement config, int n, double spanLeft, double spanWidth)
        {
            Settings s = new Settings();
            s.minDepth = KinectManager.ReadInt(config, "MinDepth" + n);
            s.maxDepth = KinectManager.ReadInt(config, "MaxDepth" + n);
            s.blobSize = KinectManager.ReadInt(config, "BlobSize" + n);
            s.minX = KinectManager.ReadInt(config, "MinX" + n);
            s.maxX = KinectManager.ReadInt(config, "MaxX" + n);
            s.minY = KinectManager.ReadInt(config, "MinY" + n);
            s.maxY = KinectManager.ReadInt(config, "MaxY" + n);
            bool.TryParse(config.Element("ReverseImage" + n).Value, out s.reverseImage);
            s.spanLeft = spanLeft;
            s.spanWidth = spanWidth;
            settings = s;
            Sensor.ElevationAngle = KinectManager.ReadInt(config, "SensorAngle" + n);
        }

        /// <summary>
        /// Finds the players in one depth frame; a sensor without a settings set finds none.
        /// </summary>
        private void Sensor_DepthFrameReady(object sender, DepthImageFrameReadyEventArgs e)
        {
            Settings s = settings;
            if (s == null)
            {
                return;
            }
            int width, height;
            using (DepthImageFrame frame = e.OpenDepthImageFrame())
            {
                if (pixels == null)
                {
                    pixels = new DepthImagePixel[frame.PixelDataLength];
                    counted = new bool[frame.PixelDataLength];
                    visited = new bool[frame.PixelDataLength];
                    stack = new int[frame.PixelDataLength];
                }
                frame.CopyDepthImagePixelDataTo(pixels);
                width = frame.Width;
                height = frame.Height;
            }

            Array.Clear(counted, 0, counted.Length);
            Array.Clear(visited, 0, visited.Length);
            for (int y = Math.Max(s.minY, 0); y <= Math.Min(s.maxY, height - 1); y++)
            {
                for (int x = Math.Max(s.minX, 0); x <= Math.Min(s.maxX, width - 1); x++)
                {
                    int depth = pixels[y * width + x].Depth;
                    counted[y * width + x] = depth >= s.minDepth && depth <= s.maxDepth;
                }
            }

            List<double> found = new List<double>();
            for (int i = 0; i < counted.Length; i++)
            {
                if (!counted[i] || visited[i])
                {
                    continue;
                }
                // Flood fill from i; counted pixels lie inside the window, so only the frame's
                // edges bound the neighbours. Each pixel is pushed once, so the stack never
                // overflows.
                int size = 0, top = 0;
                double sumX = 0;
                stack[top++] = i;
                visited[i] = true;
                while (top > 0)
                {
                    int p = stack[--top];
                    int px = p % width;
                    size++;
                    sumX += px;
                    top = Push(p - 1, px > 0, top);
                    top = Push(p + 1, px < width - 1, top);
                    top = Push(p - width, p >= width, top);
                    top = Push(p + width, p < counted.Length - width, top);
                }
                if (size >= s.blobSize)
                {
                    // Pixel columns minX..maxX cover the span evenly, each mapped at its centre.
                    double t = (sumX / size - s.minX + 0.5) / (s.maxX - s.minX + 1);
                    if (s.reverseImage)
                    {
                        t = 1 - t;
                    }
                    found.Add(s.spanLeft + t * s.spanWidth);
                }
            }
            players = found;

            if (makePreview)
            {
                preview = MakePreview(width, height);
                previewChanged = true;
            }
        }

        /// <summary>
        /// Pushes pixel q onto the fill stack when it lies in the frame and is a counted pixel not
        /// yet reached.
        /// </summary>
        private int Push(int q, bool inFrame, int top)
        {
            if (inFrame && counted[q] && !visited[q])
            {
                visited[q] = true;
                stack[top++] = q;
            }
            return top;
        }

        /// <summary>
        /// Depth as grey up to about 8 m, counted pixels green, unmirrored.
        /// </summary>
        private Bitmap MakePreview(int width, int height)
        {
            int[] argb = new int[pixels.Length];
            for (int i = 0; i < pixels.Length; i++)
            {
                int grey = Math.Min(Math.Max(pixels[i].Depth / 32, 0), 255);
                argb[i] = counted[i] ? unchecked((int)0xFF00FF00) : unchecked((int)0xFF000000) | grey << 16 | grey << 8 | grey;
            }
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(argb, 0, data.Scan0, argb.Length);
            bitmap.UnlockBits(data);
            return bitmap;
        }
        #endregion Methods
    }
}
