/*
 * Describes one timeline step: the tick it belongs to, the name of the sprite it targets, the kind
 * of action and an optional map of string arguments. The three constructors differ only in whether
 * they set the target and the arguments; whichever they leave out stays null. InvokeAction applies
 * the step to a sprite the caller has already looked up, handling Play, Stop, SetBehavior,
 * SetStyle and the two pixel shader kinds. The other kinds do nothing there.
 */
using System;
using System.Collections.Generic;

namespace PelvaTix
{
    public class TimelineAction
    {
            public double TimeTick;
            public String TargetSprite;
            public enum Actions
            {
                Play,
                Stop,
                Pause,
                Loop,
                MoveTo,
                SetBehavior,
                SetStyle,
                StopAll,
                SetMoveToTimeout, 
                SetMoveToTrigger,
                EnablePixelShader,
                DisablePixelShader
            }

            public Actions action;

            public Dictionary<String, String> Arguments;


            public TimelineAction(double TimeTick, String TargetSprite, Actions action)
            {
                this.TimeTick = TimeTick;
                this.TargetSprite = TargetSprite;
                this.action = action;
                Arguments = null;
            }
            /// <summary>
            /// No target is set, so TargetSprite stays null.
            /// </summary>
            public TimelineAction(double TimeTick, Actions action)
            {
                this.TimeTick = TimeTick;
                this.action = action;
                Arguments = null;
            }
            public TimelineAction(double TimeTick, String TargetSprite, Actions action, Dictionary<String, String> args)
            {
                this.TimeTick = TimeTick;
                this.TargetSprite = TargetSprite;
                this.action = action;
                Arguments = args;
            }


            /// <summary>
            /// A null sprite makes this a no-op. SetBehavior and SetStyle read the BehaviorID and
            /// StyleID keys, so they need the constructor that takes args; if Arguments is null or
            /// the key is missing, the lookup throws.
            /// </summary>
            public void InvokeAction(Sprite sp)
            {
                if (sp != null)
                {
                    if (action == Actions.Play)
                    {
                        sp.Play();

                    }
                    else if (action == Actions.Stop)
                    {
                        sp.Stop();
                    }
                    else if (action == Actions.SetBehavior)
                    {
                        sp.SetBehavior(this.Arguments["BehaviorID"]);
                    }
                    else if (action == Actions.SetStyle)
                    {
                        sp.SetStyle(Arguments["StyleID"]);

                    }
                    else if (action == Actions.EnablePixelShader)
                    {
                            sp.EnablePixelShader();
                    }
                    else if (action == Actions.DisablePixelShader)
                    {
                            sp.DisablePixelShader();
                    }
                }
            
            }
        }
    }
