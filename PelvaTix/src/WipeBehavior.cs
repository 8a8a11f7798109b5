/*
 * Moves an image sprite from a start position to an end position over a fixed number of frames.
 * The constructor parses the coordinates and Speed, which also becomes the step count. Each
 * UpdateSprite call places the element at the tweened point for curStep and advances it; once
 * curStep passes steps, the sprite stays where it is. Stop rewinds to step 0.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace PelvaTix
{
    class WipeBehavior : SpriteBehavior
    {
        #region Properties
        private double startX;
        private double startY;
        private double endX;
        private double endY;
        private double speed;

        private double curStep;
        private double steps;

        #endregion Properties

        #region Constructor

        public WipeBehavior(string id, Sprite sprite, Dictionary<string, string> args) {
            BehaviorType = Type.WipeBehavior;
            ID = id;
            Sprite = sprite;
            Arguments = args;

            try {
                this.startX = double.Parse(args["StartLeft"]);
                this.startY = double.Parse(args["StartTop"]);
                this.endX = double.Parse(args["EndLeft"]);
                this.endY = double.Parse(args["EndTop"]);
                this.speed = double.Parse(args["Speed"]);
            } catch(Exception e) {
                throw new ArgumentException("Behavior " + id + ": " + e.Message, e);
            }

            // With Speed 30, UpdateSprite moves the sprite on 31 calls, for curStep 0 through 30.
            steps = speed;
        }

        #endregion Constructor

        public override void Stop()
        {
            curStep = 0;
        }

        public override void ClearCanvas(Canvas canvas)
        {
            ImageSprite sp = (ImageSprite)Sprite;
            canvas.Children.Remove(sp.CanvasElement);
        }

        public override void UpdateSprite()
        {
            if (curStep <= steps)
            {
                ImageSprite isp = (ImageSprite)Sprite;

                double x = AnimationUtilities.Tween(curStep, startX, endX, speed);
                double y = AnimationUtilities.Tween(curStep, startY, endY, speed);

                // Both coordinates come from AnimationUtilities.Tween with the same step and span,
                // so x and y advance together.
                Canvas.SetTop(isp.CanvasElement, y);
                Canvas.SetLeft(isp.CanvasElement, x);

                if (isp.CurrentStyle != null)
                {
                    // The z-index is reapplied on each frame from the current style.
                    Panel.SetZIndex(isp.CanvasElement, isp.CurrentStyle.ZIndex);
                }
                curStep++;
            }
        }
        
    }
}
