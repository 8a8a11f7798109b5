/*
 * Slides a text sprite's text block from a start position to an end position, one step per
 * UpdateSprite call, using PennerDoubleAnimation's QuadEaseInOut equation. The constructor reads
 * StartLeft, StartTop, EndLeft, EndTop and Speed. Stop rewinds the step counter that both axes
 * share, so the move can replay.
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
    class MoveBehavior : SpriteBehavior
    {
        double startX;
        double startY;
        double endX;
        double endY;

        double speed;
        double curStep;

        public MoveBehavior(string id, Sprite sprite, Dictionary<string, string> args)
        {
            this.BehaviorType = Type.MoveBehavior;
            this.ID = id;
            this.Sprite = sprite;
            this.Arguments = args;

            // A missing or malformed argument stops the load with an error that names this
            // behaviour.
            try
            {
                this.startX= double.Parse(args["StartLeft"]);
                this.startY = double.Parse(args["StartTop"]);
                this.endX = double.Parse(args["EndLeft"]);
                this.endY = double.Parse(args["EndTop"]);

                this.speed = double.Parse(args["Speed"]);
            }
            catch (Exception e)
            {
                throw new ArgumentException("Behavior " + id + ": " + e.Message, e);
            }
        }

        public override void Stop()
        {
            curStep = 0;
        }

        public override void UpdateSprite()
        {
            // Only a TextSprite is handled; the cast throws for any other sprite type.
            TextSprite ts = (TextSprite)this.Sprite;

            // An axis whose start and end match is never set and keeps the element's current
            // position.
            if (startX != endX)
            {
                // Speed is distance per update: 300 units at Speed 10 gives 30 steps, so positions
                // are set for curStep 0 to 30. Each axis has its own step count, so with 100 units
                // vertically the top stops changing after step 10 while the left keeps moving.
                double steps = Math.Abs(startX - endX) / speed;
                if (curStep <= steps)
                {
                    double left = AnimationUtilities.Tween(curStep, startX, endX, steps, PennerDoubleAnimation.Equations.QuadEaseInOut);
                    Canvas.SetLeft(ts.textblock, left);
                }
            }

            if (startY != endY)
            {
                double steps = Math.Abs(startY - endY) / speed;
                if (curStep <= steps)
                {
                    double top = AnimationUtilities.Tween(curStep, startY, endY, steps, PennerDoubleAnimation.Equations.QuadEaseInOut);
                    Canvas.SetTop(ts.textblock, top);
                }
            }
            curStep++;
        }

    }
}
