/*
 * Base type for behaviors attached to a sprite: it carries an identifier, a type tag, string
 * arguments and the target sprite, and declares virtual UpdateSprite, Stop, Pause and ClearCanvas
 * hooks whose bodies here do nothing, so a derived behavior overrides only the hooks it needs.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using JalreDex;


namespace PelvaTix
{
    public class SpriteBehavior
    {
        #region Public Fields

        public string ID;
        public Type BehaviorType;
        /// <summary>
        /// The constructor does not create this dictionary, so it stays null until something
        /// assigns it.
        /// </summary>
        public Dictionary<string, string> Arguments;
        public Sprite Sprite;

        #endregion

        #region Constructor

        public SpriteBehavior()
        {
            // New instances are tagged Default rather than None.
            this.BehaviorType = SpriteBehavior.Type.Default;
        }

        #endregion
        #region General Behavior methods

        // Meant to be overridden in derived behavior classes
        public virtual void UpdateSprite()
        {

        }

        // Meant to be overridden in derived behavior classes
        public virtual void Stop()
        {

        }

        // Meant to be overridden in derived behavior classes
        public virtual void Pause()
        {

        }

        public virtual void ClearCanvas(Canvas canvas)
        {

        }

        #endregion
        /// <summary>
        /// None has the value 0, so an uninitialized Type is None, which differs from the Default
        /// tag the constructor sets.
        /// </summary>
        public enum Type
        {
            None = 0,
            Default,
            ForegroundStringBehavior,
            TravelingStringBehavior,
            RibbonBehavior,
            WaveBehavior,
            RadialBehavior,
            TickBehavior,
            WipeBehavior,
            SegmentArrowBehavior,
            StandingStringBehavior,
            BezTweenStringBehavior,
            MouseStringBehavior,
            MoveBehavior,
            WaveArrowBehavior,
            FadeBehavior,
            RandomTextBehavior,
            GeoCircleBehavior,
            GeoLineBehavior,
            CompanyTextBehavior,
            PathArrowBehavior,
            TweenArrowBehavior,
            KinectTitleBoxBehavior
        }

    }


}
