using System.Windows.Controls;

namespace PelvaTix
{
    /// <summary>
    /// A sprite drawn entirely by its behaviours on its group's canvas; CanvasElement holds the
    /// arrowhead of the arrow behaviours, null until one draws it.
    /// </summary>
    public class PathSprite : Sprite
    {
        public PathSprite(string id, Stage stage) : base(id, stage)
        {
        }

        /// <summary>
        /// Also removes the arrowhead, which most arrow behaviours keep reusing while it is set.
        /// </summary>
        public override void ClearCanvas(Canvas canvas)
        {
            base.ClearCanvas(canvas);
            canvas.Children.Remove(CanvasElement);
            CanvasElement = null;
        }
    }
}
