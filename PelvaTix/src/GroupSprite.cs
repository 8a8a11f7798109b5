using System.Collections.Generic;
using System.Windows.Controls;

namespace PelvaTix
{
    /// <summary>
    /// A stage-sized canvas shared by its child sprites, whose path behaviours draw on it; the
    /// stage puts it on its own canvas.
    /// </summary>
    public class GroupSprite : Sprite
    {
        /// <summary>
        /// The same object as the base CanvasElement, typed as a Canvas for the behaviours.
        /// </summary>
        public new Canvas CanvasElement;
        public List<Sprite> Sprites = new List<Sprite>();

        public GroupSprite(string id, Stage stage, int zIndex) : base(id, stage)
        {
            CanvasElement = new Canvas();
            // Stage-sized, so a shader's 0..1 coordinates cover the whole stage.
            CanvasElement.Width = Stage.STAGE_WIDTH;
            CanvasElement.Height = Stage.STAGE_HEIGHT;
            Panel.SetZIndex(CanvasElement, zIndex);
            base.CanvasElement = CanvasElement;
        }

        public override void Update()
        {
            foreach (Sprite sprite in Sprites)
            {
                sprite.Update();
            }
        }

        public override void Play()
        {
            foreach (Sprite sprite in Sprites)
            {
                sprite.Play();
            }
        }

        public override void Stop()
        {
            foreach (Sprite sprite in Sprites)
            {
                sprite.Stop();
            }
        }

        /// <summary>
        /// The children's paths live on the group's canvas, so that is the canvas they clear,
        /// whatever canvas is passed in.
        /// </summary>
        public override void ClearCanvas(Canvas canvas)
        {
            foreach (Sprite sprite in Sprites)
            {
                sprite.ClearCanvas(CanvasElement);
            }
        }
    }
}
