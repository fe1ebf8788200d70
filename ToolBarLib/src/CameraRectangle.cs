/*
 * Plain data holder for a zoom region: four float edges, a zoom level, an integer System.Drawing
 * rectangle and a button-zoom flag.
 */
using System.Drawing;

namespace ToolBarLib
{
    public class CameraRectangle
    {
        public float ZoomLeft { get; set; }
        public float ZoomTop { get; set; }
        public float ZoomRight { get; set; }
        public float ZoomBottom { get; set; }
        public float ZoomLevel { get; set; }
        public Rectangle Rectangle { get; set; }
        public bool IsButtonZoom { get; set; }
    }
}
