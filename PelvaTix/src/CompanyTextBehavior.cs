/*
 * Shows a "Welcome" line on a text sprite that names one of the stage's companies, fading it in
 * over two seconds. The first UpdateSprite after construction or Stop sets the text. When there is
 * more than one company, it also starts an eight-second timer. Each tick fades the text out, and
 * the fade-out's Completed handler picks a different company at random and fades the text back in.
 * During the stage's welcome takeover, ticks fade the text in without changing it. Stop halts the
 * timer, clears the text and rearms the first-call setup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace PelvaTix
{
    class CompanyTextBehavior : SpriteBehavior
    {
        /// <summary>
        /// Zero means the next UpdateSprite is the first one; the post-increment makes every later
        /// call skip the setup.
        /// </summary>
        double curStep = 0;
        /// <summary>
        /// Company now shown, kept so that the next random pick differs from it.
        /// </summary>
        Company company;
        System.Windows.Threading.DispatcherTimer dispatcherTimer;

        public CompanyTextBehavior(string id, Sprite sprite, Dictionary<string, string> args)
        {
            this.BehaviorType = Type.CompanyTextBehavior;
            this.ID = id;
            this.Sprite = sprite;
            this.Arguments = args;
        }


        public override void Stop()
        {           
            if (dispatcherTimer != null)
            {
                dispatcherTimer.Stop();
            }

            curStep = 0;
            TextSprite sprite = (TextSprite)this.Sprite;
            sprite.textblock.Text = "";
        }

        public override void UpdateSprite()
        {
            TextSprite sprite = (TextSprite)this.Sprite;

            if (curStep++ == 0)
            {
                SetCompanyText();

                if (sprite.Stage.Companies.Count > 1)
                {
                    dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
                    dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
                    dispatcherTimer.Interval = new TimeSpan(0, 0, 8);
                    dispatcherTimer.Start();

                }
            }
        }

        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            UpdateCompanyText();
        }

        private void UpdateCompanyText()
        {
            TextSprite sprite = (TextSprite)this.Sprite;

            if (!sprite.Stage.inWelcomeTakeover)
            {
                DoubleAnimation da = new DoubleAnimation();
                da.From = 1;
                da.To = 0;
                da.Duration = new Duration(TimeSpan.FromSeconds(2));
                // Only the fade-out has a Completed handler, so the company changes only after the
                // text has become fully transparent.
                da.Completed += new EventHandler(da_Completed);
                sprite.textblock.BeginAnimation(UIElement.OpacityProperty, da);
            }
            else
            {
                DoubleAnimation da = new DoubleAnimation();
                da.From = 0;
                da.To = 1;
                da.Duration = new Duration(TimeSpan.FromSeconds(2));
                sprite.textblock.BeginAnimation(UIElement.OpacityProperty, da);
            }
        }

        void da_Completed(object sender, EventArgs e)
        {
            SetCompanyText();            
        }

        private void SetCompanyText()
        {
            TextSprite sprite = (TextSprite)this.Sprite;

            // During the takeover this leaves both text and opacity alone. A fade-out that
            // completes then leaves the text hidden until the next tick fades it in.
            if (!sprite.Stage.inWelcomeTakeover)
            {
                if (sprite.Stage.Companies.Count > 1)
                {
                    Random r = new Random();
                    Company next = null;
                    // Draws again until the pick differs from the company shown, so with two
                    // companies the text alternates. The Count > 1 check guarantees that another
                    // company exists.
                    do
                    {
                        next = sprite.Stage.Companies[r.Next(sprite.Stage.Companies.Count)];
                    }
                    while (next == company);
                    company = next;
                    sprite.textblock.Text = "Welcome " + company.Text;
                }
                else if (sprite.Stage.Companies.Count == 1)
                {
                    sprite.textblock.Text = "Welcome " + sprite.Stage.Companies[0].Text;
                }
                else
                {
                    sprite.textblock.Text = "Welcome";
                }

                DoubleAnimation da = new DoubleAnimation();
                da.From = 0;
                da.To = 1;
                da.Duration = new Duration(TimeSpan.FromSeconds(2));
                sprite.textblock.BeginAnimation(UIElement.OpacityProperty, da);
            }
        }        
    }
}
