/*
 * Grows an image box from nothing to full size when a player stands in any of its listed Kinect
 * zones, and shrinks it when none is present. When the box grows, it stops the companion text
 * sprite's behaviour, puts a random message in that sprite, starts its FadeIn behaviour and plays
 * a stage audio sprite once. While the box stays open, it cycles through further messages by
 * setting the text's opacity frame by frame. curStep counts frames since the last grow or shrink
 * and drives a scale tween over the first steps frames. scaleTo records whether the box was last
 * opened (100) or closed (0).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace PelvaTix
{
    class KinectTitleBoxBehavior : SpriteBehavior
    {
        List<string> KinectZones = new List<string>();
        List<Message> Messages = new List<Message>();
        double curSize = 0;

        ScaleTransform scaleTransform = new ScaleTransform();
        /// <summary>
        /// Scale as a percentage, 0 for shut and 100 for full size; UpdateSprite multiplies the
        /// tween result by .01 to get the WPF scale factor.
        /// </summary>
        double scaleFrom, scaleTo;
        /// <summary>
        /// curStep starts equal to steps so that the first frame with a player can begin the growth
        /// at once.
        /// </summary>
        double curStep = 10, steps = 10;
        string TextSprite;
        Point transformOrigin;

        public KinectTitleBoxBehavior(string id, Sprite sprite, Dictionary<string, string> args)
        {
            this.BehaviorType = Type.KinectTitleBoxBehavior;
            this.ID = id;
            this.Sprite = sprite;
            this.Arguments = args;
            // A missing or malformed argument stops the load with an error that names this
            // behaviour.
            try
            {
                this.TextSprite = args["TextSprite"];
                 // Zone entries stay strings here; on every frame they are parsed as integer
                 // indices into the Kinect manager's zone list.
                 string[] zones = args["KinectZones"].Split(',');

                foreach (string z in zones)
                {
                    this.KinectZones.Add(z);
                }

                // TransformOrigin is given as "x,y"; WPF reads RenderTransformOrigin as a
                // fraction of the element size, so "0.5,0.5" is the centre of the box.
                this.transformOrigin = new Point(Double.Parse(args["TransformOrigin"].Split(',')[0]), Double.Parse(args["TransformOrigin"].Split(',')[1]));
                this.Messages = XMLUtilities.LoadMessages(args["MessageFile"]);
                
            }
            catch (Exception e)
            {
                throw new ArgumentException("Behavior " + id + ": " + e.Message, e);
            }
        }

        double textCounter = 0;

        public override void Stop()
        {
            // With curStep at 0, growing (which needs curStep >= steps) cannot start again for the
            // first 10 frames after Stop.
            this.curSize = 0;
            this.curStep = 0;
            // The box stays shut until a player is found again.
            this.scaleFrom = 0;
            this.scaleTo = 0;
        }

        public override void UpdateSprite()
        {
          
            ImageSprite sprite = (ImageSprite)this.Sprite;
            TextSprite ts = (TextSprite)sprite.Stage.FindSprite(TextSprite);

            // While TimeTick is at most 1, the box is set to zero scale and the shared transform
            // is attached, so the box starts hidden.
            if (sprite.TimeTick <= 1)
            {
                this.scaleTransform.ScaleX = 0;
                this.scaleTransform.ScaleY = 0;
                sprite.CanvasElement.RenderTransformOrigin = transformOrigin;
                sprite.CanvasElement.RenderTransform = scaleTransform;
             }           

            bool found = false;
            foreach (string z in KinectZones)
            {
                if (sprite.Stage.kinectManager.kinectZones[int.Parse(z)].containsPlayer)
                {
                    found = true;
                }
            }

            if (found)
            {
                // Grows only from the closed state and only once the previous tween has run, so a
                // player who stays in a zone does not restart the growth.
                if (curStep >= steps && scaleTo == 0)
                {
                    this.scaleFrom = 0;
                    this.scaleTo = 100;

                    this.curStep = 0;
                    if (ts.CurrentBehavior != null)
                        ts.CurrentBehavior.Stop();

                    // Starting at 10 skips the frame-driven fade-in for this first message, since
                    // the FadeIn behaviour already fades it in.
                    textCounter = 10;

                    Random r = sprite.Stage.random;
                    Message next = this.Messages[r.Next(Messages.Count)];

                    ts.textblock.Text = next.Text;

                    ts.SetBehavior("FadeIn");


                    AudioSprite audioBox = (AudioSprite)sprite.Stage.FindSprite("HomeKinectAudioBox");
                    if (audioBox != null && !audioBox.hasPlayed)
                        audioBox.Play();
                }
                // Message cycling starts 30 frames after the growth ends: fully visible from 10 to
                // 30, fading out from 31 to 39, and at 40 a new message is picked and faded in
                // from 0 to 10.
                if (curStep >= steps + 30)
                {
                    textCounter++;
                    if (textCounter <= 10)
                        ts.textblock.Opacity = textCounter / 10;

                    if (textCounter > 30 && textCounter < 40)
                        ts.textblock.Opacity = 1 - ((textCounter - 30) / 10);
                    else if (textCounter >= 40)
                    {
                        textCounter = 0;
                        string next = ts.textblock.Text;
                        do
                        {
                            Random r = sprite.Stage.random;
                            Message t = this.Messages[r.Next(Messages.Count)];
                            next = t.Text;
                        }
                        while (next == ts.textblock.Text && Messages.Count > 1);
                        ts.textblock.Text = next;
                    }
                }
            }
            else if (!found)
            {
                // Shrinks only when the box is open and at least steps + 50 = 60 frames after the
                // growth began, so the box stays open at least that long even if the player leaves
                // sooner.
                if (curStep >= (steps + 50) && scaleTo == 100)
                {
                    this.scaleFrom = 100;
                    this.scaleTo = 0;

                    this.curStep = 0;
                    if (ts.CurrentBehavior != null)
                        ts.CurrentBehavior.Stop();

                    ts.SetBehavior("FadeOut");
                }
            }
            // Past steps the scale stays where the last tween frame left it. After Stop the tween
            // runs from 0 to 0, which keeps the box shut.
            if (curStep <= steps)
            {
                this.curSize = AnimationUtilities.Tween(curStep, scaleFrom, scaleTo, steps) * .01;
                this.scaleTransform.ScaleX = this.curSize;
                this.scaleTransform.ScaleY = this.curSize;
   
                sprite.CanvasElement.RenderTransform = scaleTransform;
            }
            curStep++;
        }
    }
}
