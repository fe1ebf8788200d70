/*
 * Shared static drawing state: current ink strokes and background name.
 */
using System.Windows.Ink;

namespace ToolBarLib.utils {
    public static class StateRec {
        public static StrokeCollection CurrentStrokes = new StrokeCollection();
        public static string Background = "bg1";
    }
}
