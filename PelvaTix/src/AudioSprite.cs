using System;
using System.Windows.Media;

namespace PelvaTix
{
    /// <summary>
    /// A sound file played with WPF's MediaPlayer, from the timeline or from behaviours when a
    /// player stands in its Kinect zone.
    /// </summary>
    public class AudioSprite : Sprite
    {
        /// <summary>
        /// The zone whose visitor starts the clip; -1 when only the timeline plays it.
        /// </summary>
        public int kinectZone;
        /// <summary>
        /// Set by Play and cleared by Stop; behaviours check it so a zone clip plays only once.
        /// </summary>
        public bool hasPlayed = false;

        private bool loop;
        private MediaPlayer player = new MediaPlayer();

        /// <summary>
        /// path is read relative to the working directory, like the other Resources files.
        /// </summary>
        public AudioSprite(string id, string path, bool loop, int kinectZone, Stage stage) : base(id, stage)
        {
            this.loop = loop;
            this.kinectZone = kinectZone;
            player.Open(new Uri(System.IO.Path.GetFullPath(path)));
            player.MediaEnded += Player_MediaEnded;
        }

        /// <summary>
        /// Plays from the start, also when already playing.
        /// </summary>
        public override void Play()
        {
            base.Play();
            hasPlayed = true;
            player.Position = TimeSpan.Zero;
            player.Play();
        }

        public override void Stop()
        {
            base.Stop();
            hasPlayed = false;
            player.Stop();
        }

        private void Player_MediaEnded(object sender, EventArgs e)
        {
            if (loop)
            {
                player.Position = TimeSpan.Zero;
                player.Play();
            }
        }
    }
}
