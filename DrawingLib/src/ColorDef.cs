/*
 * Maps lowercase color names to WPF colors in a table filled once by the static constructor. Get
 * returns blue for any name that is not in the table.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace DrawingLib
{
    public static class ColorDef
    {
        private static readonly Dictionary<string, Color> DrawingColors;

        static ColorDef()
        {
            // Each hex entry goes through FromHex. Six-digit strings come out fully opaque, while
            // eight-digit ones such as "#FF50B000" carry their alpha in the first pair.
            DrawingColors = new Dictionary<string, Color>();
            DrawingColors.Add("black", Colors.Black);
            DrawingColors.Add("white", Colors.White);
            DrawingColors.Add("red", Colors.Red);
            DrawingColors.Add("orange", FromHex("#FF9933"));
            DrawingColors.Add("green", FromHex("#FF50B000"));
            DrawingColors.Add("hlgreen", FromHex("#FF00FF00"));
            DrawingColors.Add("pink", FromHex("#FF66FF"));
            DrawingColors.Add("hlpink", FromHex("#FF66FF"));
            DrawingColors.Add("blue", FromHex("#004DE6"));
            DrawingColors.Add("hlblue", FromHex("#00FFFF"));
            DrawingColors.Add("yellow", FromHex("#FFFF00"));
            DrawingColors.Add("hlyellow", FromHex("#FFFF00"));
        }

        public static Color Get(string name)
        {
            // Lookup uses the dictionary's default case-sensitive comparer, so "Red" misses and
            // yields blue. A null name makes ContainsKey throw.
            if (DrawingColors.ContainsKey(name))
            {
                return DrawingColors[name];
            }

            return Colors.Blue;
        }

        private static Color FromHex(string hex)
        {
            // Null or empty input falls back to blue, the same default Get uses.
            if (string.IsNullOrEmpty(hex))
            {
                return Colors.Blue;
            }

            Color? color = ColorConverter.ConvertFromString(hex) as Color?;
            if (color == null)
            {
                return Colors.Blue;
            }

            return (Color)color;
        }
    }
}
