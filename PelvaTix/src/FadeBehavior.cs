/*
 * Fades a text, clock or image sprite from one opacity to another, one step per UpdateSprite call.
 * The constructor reads StartOpacity, EndOpacity and Speed, and Speed becomes the step count. Each
 * update asks AnimationUtilities.Tween for the value at curStep. Stop rewinds curStep so the fade
 * can run again.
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
    class FadeBehavior : SpriteBehavior
    {
        double startOpacity;
        double endOpacity;
        double curOpacity;
        double speed;
        double curStep;
        double steps;

        public FadeBehavior(string id, Sprite sprite, Dictionary<string, string> args)
        {
            this.BehaviorType = Type.FadeBehavior;
            this.ID = id;
            this.Sprite = sprite;
            this.Arguments = args;

            // A missing or malformed argument stops the load with an error that names this
            // behaviour.
            try
            {
                // Opacities are held scaled by 100 and scaled back by 0.01 when applied, so an
                // argument of 0.5 is stored as 50 and shown as 0.5.
                this.startOpacity = double.Parse(args["StartOpacity"])*100.0;
                this.endOpacity = double.Parse(args["EndOpacity"])*100.0;
                this.speed = double.Parse(args["Speed"]);
            }
            catch (Exception e)
            {
                throw new ArgumentException("Behavior " + id + ": " + e.Message, e);
            }

            // Speed is a step count, not a rate: Speed 10 gives 10 steps, so the fade runs for 11
            // updates (curStep 0 to 10) and then leaves the opacity as last set.
            this.steps = speed;
        }

        public override void Stop()
        {
            // Only the counters are reset; the element keeps its current opacity until the next
            // update sets it.
            curOpacity = 0;
            curStep = 0;
        }

        public override void UpdateSprite()
        {
            if (curStep <= steps)
            {
                if (this.Sprite.Type == "TextSprite")
                {
                    TextSprite ts = (TextSprite)this.Sprite;

                    // With zero steps the tween is skipped, and the end opacity is applied on the
                    // single update where curStep is 0.
                    if (steps == 0)
                        curOpacity = this.endOpacity * 0.01;
                    else
                        curOpacity = AnimationUtilities.Tween(curStep, startOpacity, endOpacity, steps)*0.01;

                    ts.textblock.Opacity = curOpacity;
                }
                if (this.Sprite.Type == "ClockSprite")
                {
                    ClockSprite cs = (ClockSprite)this.Sprite;

                    if (steps == 0)
                        curOpacity = this.endOpacity * 0.01;
                    else
                        curOpacity = AnimationUtilities.Tween(curStep, startOpacity, endOpacity, steps) * 0.01;

                    cs.textblock.Opacity = curOpacity;
                }

                if (this.Sprite.Type == "ImageSprite")
                {
                    ImageSprite isp = (ImageSprite)this.Sprite;

                    if (steps == 0)
                        curOpacity = this.endOpacity * 0.01;
                    else
                        curOpacity = AnimationUtilities.Tween(curStep, startOpacity, endOpacity, steps)*0.01;

                    isp.CanvasElement.Opacity = curOpacity;
                }

                // The counter advances even when the sprite is none of the three handled types, so
                // such a sprite simply uses up its steps.
                curStep++;
            }
        }
    }
}
