/*
 * Builds a sprite's drawing style from string properties, all of them optional. A missing key
 * leaves Stroke and ZIndex at 0, Opacity at 1 and Color at its default value.
 */
namespace PelvaTix
{
    using System.Collections.Generic;
    using System.Windows.Media;

    public class SpriteStyle
    {
        public string ID;

        public Sprite Sprite;

        public Color Color;

        public int Stroke;

        public int ZIndex;

        public double Opacity = 1;

        /// <summary>
        /// Stroke and ZIndex go through int.Parse and Opacity through double.Parse, so a malformed
        /// value throws FormatException.
        /// </summary>
        public SpriteStyle(string id, Sprite sprite, Dictionary<string,string> properties)
        {
            this.ID = id;

            this.Sprite = sprite;

            if (properties.ContainsKey("Color"))
            {
                this.Color = this.getColorfromString(properties["Color"]);
            }

            if (properties.ContainsKey("Stroke"))
            {
                this.Stroke = int.Parse(properties["Stroke"]);
            }

            if (properties.ContainsKey("ZIndex"))
            {
                this.ZIndex = int.Parse(properties["ZIndex"]);
            }
            if (properties.ContainsKey("Opacity"))
            {
                this.Opacity = double.Parse(properties["Opacity"]);
            }
        }

        /// <summary>
        /// Names are upper-cased before matching, so "blue" and "Blue" both give BLUE. Any
        /// unrecognised name falls back to WHITE.
        /// </summary>
        private Color getColorfromString(string color)
        {
            color = color.ToUpper();


            if (color == "BLUE")
            {
                return ColorPallette.BLUE;
            } else if (color == "CYAN")
            {
                return ColorPallette.CYAN;
            } else if (color == "GREEN")
            {
                return ColorPallette.GREEN;
            }
            else if (color == "ORANGE")
            {
                return ColorPallette.ORANGE;
            }
            else if (color == "PURPLE")
            {
                return ColorPallette.PURPLE;
            }
            else if (color == "TEAL")
            {
                return ColorPallette.TEAL;
            }
            else if (color == "RED")
            {
                return ColorPallette.RED;
            }
            else if (color == "YELLOW")
            {
                return ColorPallette.YELLOW;
            } else
            {
                return ColorPallette.WHITE;
            }
        }
    }
}
