/*
 * Sets a text sprite's text to a message picked at random from the stage's Messages, once per run.
 * The first UpdateSprite after construction or Stop picks the message, and later updates do
 * nothing until Stop resets the counter.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace PelvaTix
{
    class RandomTextBehavior : SpriteBehavior
    {
        double curStep;

        public RandomTextBehavior(string id, Sprite sprite, Dictionary<string, string> args)
        {
            this.BehaviorType = Type.RandomTextBehavior;
            this.ID = id;
            this.Sprite = sprite;
            this.Arguments = args;
        }

        public override void Stop()
        {
            this.curStep = 0;
        }

        public override void UpdateSprite()
        {
            // The post-increment compares the old value, so only the call that sees 0 picks a
            // message.
            if (curStep++ == 0)
            {
                SetRandomMessageText();
            }            
        }

        private void SetRandomMessageText()
        {
            TextSprite ts = (TextSprite)this.Sprite;

            System.Random r = new System.Random();
            // Next(Count) gives an index from 0 to Count - 1, and a new Random is made on each
            // pick.
            Message selectMessage = ts.Stage.Messages[r.Next(ts.Stage.Messages.Count)];

            ts.textblock.Text = selectMessage.Text;
        }
    }   
}
