using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PelvaTix
{
    /// <summary>
    /// A block of text on the stage canvas, placed and styled from stage.xml. It goes on the
    /// canvas when played and comes off when the canvas is cleared.
    /// </summary>
    public class TextSprite : Sprite
    {
        public TextBlock textblock;
        private double opacity;

        /// <summary>
        /// A lineHeight of 0 leaves the line height unset, since WPF rejects 0. textAlign is a
        /// TextAlignment name in any letter case.
        /// </summary>
        public TextSprite(string id, Stage stage, double top, double left, string fontName, double blockWidth, double blockHeight,
            double fontSize, Color color, string text, double opacity, double lineHeight, string textAlign) : base(id, stage)
        {
            textblock = new TextBlock();
            textblock.Text = text;
            textblock.FontFamily = new FontFamily(fontName);
            textblock.FontSize = fontSize;
            textblock.Foreground = new SolidColorBrush(color);
            textblock.Width = blockWidth;
            textblock.Height = blockHeight;
            textblock.Opacity = opacity;
            this.opacity = opacity;
            textblock.TextWrapping = TextWrapping.Wrap;
            textblock.TextAlignment = (TextAlignment)Enum.Parse(typeof(TextAlignment), textAlign, true);
            if (lineHeight > 0)
            {
                textblock.LineHeight = lineHeight;
            }
            Canvas.SetTop(textblock, top);
            Canvas.SetLeft(textblock, left);
        }

        /// <summary>
        /// Puts the text back on the stage canvas if a clear took it off, at the opacity that
        /// stage.xml gives it, which a fade may have changed; the current style's ZIndex, if any,
        /// sets its layer.
        /// </summary>
        public override void Play()
        {
            base.Play();
            textblock.Opacity = opacity;
            if (!Stage.canvas.Children.Contains(textblock))
            {
                Stage.canvas.Children.Add(textblock);
            }
            if (CurrentStyle != null)
            {
                Panel.SetZIndex(textblock, CurrentStyle.ZIndex);
            }
        }

        /// <summary>
        /// The text lives on the stage canvas whatever canvas is passed in.
        /// </summary>
        public override void ClearCanvas(Canvas canvas)
        {
            base.ClearCanvas(canvas);
            Stage.canvas.Children.Remove(textblock);
        }
    }
}
