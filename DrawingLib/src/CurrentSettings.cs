/*
 * Holds process-wide drawing settings as mutable public statics that any caller can read or
 * overwrite. Two lookups turn a 1-based palette index into a pen or highlighter color.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DrawingLib
{
    public static class CurrentSettings
    {
        private static readonly Color AnnotateBlue = Color.FromRgb(0, 176, 240);
        /// <summary>
        /// The float literal is widened to double, so the stored value is about 0.0099999998 rather
        /// than exactly 0.01.
        /// </summary>
        public static double BackgroundOpacity = 0.01f;

        public static Color PenColor = Colors.Red;
        public static double PenSize = 2;

        /// <summary>
        /// The highlighter tip is three times taller than it is wide: 10 by 30.
        /// </summary>
        public static int HighlighterSizeWidth = 10;
        public static int HighlighterSizeHeight = 30;
        public static Color HighlighterColor = Colors.Yellow;

        public static Color ShapeColor = Colors.Red;
        public static Size EraserStartSize { get; set; } = new Size(5, 5);
        public static int ShapeSize = 3;

        public static ShapeType Shape = ShapeType.Rectangle;

        public static InkCanvasEditingMode EraserType = InkCanvasEditingMode.EraseByPoint;

        public static Color GetPenColorFromIndex(int idx)
        {
            // Indices 1 to 6 are mapped. 0, negatives and anything above 6 fall through to red,
            // the same as index 1.
            switch (idx)
            {
                case 1:
                    return Colors.Red;
                case 2:
                    return AnnotateBlue;
                case 3:
                    return Colors.Violet;
                case 4:
                    return Colors.Green;
                case 5:
                    return Colors.Black;
                case 6:
                    return Colors.White;
                default:
                    return Colors.Red;
            }
        }

        public static Color GetHlColorFromIndex(int idx)
        {
            // Only 1 to 4 are mapped here. An index of 5 or 6, which picks black or white for the
            // pen, gives yellow for the highlighter.
            switch (idx)
            {
                case 1:
                    return Colors.Yellow;
                case 2:
                    return AnnotateBlue;
                case 3:
                    return Colors.Violet;
                case 4:
                    return Colors.Green;
                default:
                    return Colors.Yellow;
            }
        }

        public static void SetTransparent()
        {
            // Restores the same value the field starts with.
            BackgroundOpacity = 0.01f;
        }
    }
}
