/*
 * Defines the drawing tools and shape kinds a caller can select.
 */
namespace DrawingLib
{
    public enum DrawingTool
    {
        Pen,
        Eraser,
        Highlighter,
        Shape,
        None
    }


    public enum ShapeType
    {
        None,
        Line,
        Arrow,
        Rectangle,
        Ellipse
    }
}
