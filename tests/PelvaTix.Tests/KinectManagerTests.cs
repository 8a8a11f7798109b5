using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using PelvaTix;
using Xunit;

namespace PelvaTix.Tests
{
    /// <summary>
    /// Each test works in its own directory holding a copy of Resources/Kinect.xml (6, 6, 6 zones
    /// of 144 px, camera n at position n, window 0..639 x 0..479, depth 500..3000 mm).
    /// </summary>
    public class KinectManagerTests : WorkingDirectoryTest
    {
        public KinectManagerTests()
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "Kinect.xml"), "Resources/Kinect.xml");
        }

        static int[] LitZones(KinectManager manager)
        {
            return Enumerable.Range(0, manager.kinectZones.Count).Where(z => manager.kinectZones[z].containsPlayer).ToArray();
        }

        [Fact]
        public void KeyTestPlayerHoldsItsZoneFor60Frames()
        {
            KinectManager manager = new KinectManager();
            manager.KeyTest(1500, 805);
            manager.Update();
            manager.Update();
            Assert.Equal(new[] { 10 }, LitZones(manager));
            Assert.Equal(2, manager.kinectZones[10].TimeTick);
            for (int i = 0; i < 58; i++)
            {
                manager.Update();
            }
            Assert.Equal(60, manager.kinectZones[10].TimeTick2);
            manager.Update();
            Assert.Empty(LitZones(manager));
            Assert.Equal(0, manager.kinectZones[10].TimeTick);
            Assert.Empty(manager.kinectPlayers);
        }

        [Fact]
        public void DepthFigureMakesPlayerInItsCamerasZone()
        {
            // Columns 237..296 centre on 266.5 of 640: x 360 of camera 1's span 0..864, zone 2.
            Assert.Equal(new[] { 2 }, RunSensor(2, false));
        }

        [Fact]
        public void ApplySettingsTakesChangedKinectXml()
        {
            // Reverse Image mirrors the figure on camera 1's span: x 504, zone 3.
            Assert.Equal(new[] { 3 }, RunSensor(3, true));
        }

        /// <summary>
        /// The stand-in reads its sensor list once per AppDomain from the KinectDepthFiles setting,
        /// so a sensor test runs in a new AppDomain whose configuration file names figure.depth:
        /// a person-sized figure at 2000 mm before a wall at 4000 mm.
        /// </summary>
        static int[] RunSensor(int zone, bool reverseImage1)
        {
            short[] depths = new short[640 * 480];
            for (int i = 0; i < depths.Length; i++)
            {
                int x = i % 640, y = i / 640;
                depths[i] = (short)(x >= 237 && x <= 296 && y >= 150 && y <= 349 ? 2000 : 4000);
            }
            byte[] bytes = new byte[depths.Length * 2];
            Buffer.BlockCopy(depths, 0, bytes, 0, bytes.Length);
            File.WriteAllBytes("figure.depth", bytes);
            File.WriteAllText("sensor.config", "<configuration><appSettings><add key=\"KinectDepthFiles\" value=\"figure.depth\" /></appSettings></configuration>");

            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
            setup.ConfigurationFile = Path.GetFullPath("sensor.config");
            AppDomain domain = AppDomain.CreateDomain("KinectSensor", null, setup);
            try
            {
                SensorRun run = (SensorRun)domain.CreateInstanceAndUnwrap(typeof(SensorRun).Assembly.FullName, typeof(SensorRun).FullName);
                return run.LitZones(zone, reverseImage1);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// Runs inside the sensor test's AppDomain.
        /// </summary>
        public class SensorRun : MarshalByRefObject
        {
            /// <summary>
            /// Makes a manager, first setting ReverseImage1 in Kinect.xml and applying it when
            /// asked, and updates it until the zone lights or two seconds pass.
            /// </summary>
            public int[] LitZones(int zone, bool reverseImage1)
            {
                KinectManager manager = new KinectManager();
                if (reverseImage1)
                {
                    XDocument xdoc = XDocument.Load("Resources/Kinect.xml");
                    xdoc.Element("config").Element("ReverseImage1").Value = "True";
                    xdoc.Save("Resources/Kinect.xml");
                    manager.ApplySettings();
                }
                Stopwatch wait = Stopwatch.StartNew();
                do
                {
                    Thread.Sleep(20);
                    manager.Update();
                }
                while (!manager.kinectZones[zone].containsPlayer && wait.ElapsedMilliseconds < 2000);
                return KinectManagerTests.LitZones(manager);
            }
        }
    }
}
