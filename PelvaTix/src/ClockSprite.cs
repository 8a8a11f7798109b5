using System;
using System.Windows.Media;

namespace PelvaTix
{
    /// <summary>
    /// A text sprite that shows the current time in its DateFormat and keeps it current each
    /// frame.
    /// </summary>
    public class ClockSprite : TextSprite
    {
        private string dateFormat;

        public ClockSprite(string id, Stage stage, double top, double left, string fontName, double blockWidth, double blockHeight,
            double fontSize, Color color, string dateFormat, double opacity)
            : base(id, stage, top, left, fontName, blockWidth, blockHeight, fontSize, color, DateTime.Now.ToString(dateFormat), opacity, 0, "Left")
        {
            this.dateFormat = dateFormat;
        }

        public override void Update()
        {
            textblock.Text = DateTime.Now.ToString(dateFormat);
            base.Update();
        }
    }
}
