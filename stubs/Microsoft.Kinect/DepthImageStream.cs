// Stand-in for DepthImageStream, DepthImageFormat, DepthImageFrameReadyEventArgs, DepthImageFrame
// and DepthImagePixel of the Kinect for Windows SDK 1.x, with only the members PelvaTix's
// KinectSensorHandler calls: the 640x480 depth frames a KinectSensor replays from its depth file.
using System;

namespace Microsoft.Kinect
{
    public enum DepthImageFormat
    {
        Resolution640x480Fps30
    }

    /// <summary>
    /// A sensor's depth stream; frames are raised only once it is enabled.
    /// </summary>
    public class DepthImageStream
    {
        internal const int Width = 640, Height = 480;
        internal bool isEnabled;

        public void Enable(DepthImageFormat format)
        {
            isEnabled = true;
        }
    }

    public class DepthImageFrameReadyEventArgs : EventArgs
    {
        short[] depths;

        internal DepthImageFrameReadyEventArgs(short[] depths)
        {
            this.depths = depths;
        }

        public DepthImageFrame OpenDepthImageFrame()
        {
            return new DepthImageFrame(depths);
        }
    }

    /// <summary>
    /// One depth frame, row by row from the top left. The depths are shared with the sensor and
    /// only read.
    /// </summary>
    public class DepthImageFrame : IDisposable
    {
        short[] depths;

        internal DepthImageFrame(short[] depths)
        {
            this.depths = depths;
        }

        public int Width
        {
            get { return DepthImageStream.Width; }
        }

        public int Height
        {
            get { return DepthImageStream.Height; }
        }

        public int PixelDataLength
        {
            get { return depths.Length; }
        }

        public void CopyDepthImagePixelDataTo(DepthImagePixel[] pixelData)
        {
            for (int i = 0; i < depths.Length; i++)
            {
                pixelData[i].Depth = depths[i];
            }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// One pixel's depth in millimetres; 0 when unknown.
    /// </summary>
    public struct DepthImagePixel
    {
        public short Depth;
    }
}
