using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace PelvaTix
{
    /// <summary>
    /// Base of every sprite built from stage.xml: its behaviours and styles, and the frame clock
    /// that drives the current behaviour while the sprite plays.
    /// </summary>
    public class Sprite
    {
        #region Public Fields

        public string ID;
        /// <summary>
        /// The class name, as written in the Type attribute of stage.xml; behaviours compare it,
        /// for example with "TextSprite".
        /// </summary>
        public string Type;
        public Stage Stage;
        /// <summary>
        /// The group whose canvas the path behaviours draw on; null for top-level sprites.
        /// </summary>
        public GroupSprite Parent;
        public UIElement CanvasElement;
        /// <summary>
        /// Frames since Play; behaviours read it and may reset it to restart a cycle.
        /// </summary>
        public double TimeTick = 0;
        public Dictionary<string, SpriteBehavior> Behaviors = new Dictionary<string, SpriteBehavior>();
        public Dictionary<string, SpriteStyle> Styles = new Dictionary<string, SpriteStyle>();
        public SpriteBehavior CurrentBehavior;
        public SpriteStyle CurrentStyle;

        #endregion

        private bool isPlaying = false;

        public Sprite(string id, Stage stage)
        {
            this.ID = id;
            this.Stage = stage;
            this.Type = GetType().Name;
        }

        /// <summary>
        /// Called by the stage once a frame. While playing, TimeTick grows by exactly 1 and the
        /// current behaviour draws; some behaviours count on that single step.
        /// </summary>
        public virtual void Update()
        {
            if (isPlaying)
            {
                TimeTick += 1;
                if (CurrentBehavior != null)
                {
                    CurrentBehavior.UpdateSprite();
                }
            }
        }

        /// <summary>
        /// Restarts the frame count at 0, so behaviours run their first-tick setup again.
        /// </summary>
        public virtual void Play()
        {
            isPlaying = true;
            TimeTick = 0;
        }

        public virtual void Stop()
        {
            isPlaying = false;
            if (CurrentBehavior != null)
            {
                CurrentBehavior.Stop();
            }
        }

        /// <summary>
        /// Every behaviour clears, not only the current one, so one swapped out by SetBehavior
        /// leaves nothing behind.
        /// </summary>
        public virtual void ClearCanvas(Canvas canvas)
        {
            foreach (SpriteBehavior behavior in Behaviors.Values)
            {
                behavior.ClearCanvas(canvas);
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for an ID the sprite does not have.
        /// </summary>
        public void SetBehavior(string id)
        {
            CurrentBehavior = Behaviors[id];
        }

        public void SetStyle(string id)
        {
            CurrentStyle = Styles[id];
        }

        /// <summary>
        /// The flag is stage-wide whatever the target sprite; RibbonBehavior reads it to light its
        /// shader channels while no player is present.
        /// </summary>
        public void EnablePixelShader()
        {
            Stage.overRideShader = 1;
        }

        public void DisablePixelShader()
        {
            Stage.overRideShader = 0;
        }
    }
}
