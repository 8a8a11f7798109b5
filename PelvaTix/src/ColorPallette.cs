using System.Windows.Media;

namespace PelvaTix
{
    /// <summary>
    /// The named colours that styles, ticks and arrow segments pick from. Color is a struct, so
    /// these are static readonly fields rather than constants.
    /// </summary>
    public static class ColorPallette
    {
        public static readonly Color BLACK = Colors.Black;
        public static readonly Color BLUE = Colors.Blue;
        public static readonly Color CYAN = Colors.Cyan;
        public static readonly Color GREEN = Colors.Green;
        public static readonly Color ORANGE = Colors.Orange;
        public static readonly Color PURPLE = Colors.Purple;
        public static readonly Color RED = Colors.Red;
        public static readonly Color TEAL = Colors.Teal;
        public static readonly Color WHITE = Colors.White;
        public static readonly Color YELLOW = Colors.Yellow;
    }
}

// XmlUtilities imports this namespace; it holds nothing.
namespace PelvaTix.Utils
{
}

// SegmentArrowBehavior imports this namespace, but its code uses the class
// PelvaTix.PennerDoubleAnimation. It is declared here because a namespace with no types in it
// does not reach other assemblies, so it cannot live in the stand-in's assembly.
namespace PennerDoubleAnimation
{
}
