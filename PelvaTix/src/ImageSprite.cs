using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace PelvaTix
{
    /// <summary>
    /// An image file shown on the stage canvas at top/left; CanvasElement is the Image. It goes on
    /// the canvas when played and comes off when the canvas is cleared.
    /// </summary>
    public class ImageSprite : Sprite
    {
        /// <summary>
        /// path is read relative to the working directory, like the other Resources files.
        /// Width and height are set because scaling behaviours place their origin by them.
        /// </summary>
        public ImageSprite(string id, Stage stage, string path, double width, double height, double top, double left) : base(id, stage)
        {
            Image image = new Image();
            image.Source = new BitmapImage(new Uri(System.IO.Path.GetFullPath(path)));
            image.Width = width;
            image.Height = height;
            Canvas.SetTop(image, top);
            Canvas.SetLeft(image, left);
            CanvasElement = image;
        }

        /// <summary>
        /// Puts the image back on the stage canvas if a clear took it off; the current style's
        /// ZIndex, if any, sets its layer.
        /// </summary>
        public override void Play()
        {
            base.Play();
            if (!Stage.canvas.Children.Contains(CanvasElement))
            {
                Stage.canvas.Children.Add(CanvasElement);
            }
            if (CurrentStyle != null)
            {
                Panel.SetZIndex(CanvasElement, CurrentStyle.ZIndex);
            }
        }

        /// <summary>
        /// The image lives on the stage canvas whatever canvas is passed in.
        /// </summary>
        public override void ClearCanvas(Canvas canvas)
        {
            base.ClearCanvas(canvas);
            Stage.canvas.Children.Remove(CanvasElement);
        }
    }
}
