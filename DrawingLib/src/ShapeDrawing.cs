using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using static System.Math;

namespace DrawingLib
{
    /// <summary>
    /// Draws one shape per drag as a live CustomStroke, then swaps it for plain ink strokes when
    /// the drag ends.
    /// </summary>
    public class ShapeDrawing
    {
        private readonly InkCanvas _inkCanvas;
        private Point _currentPoint;
        private Point _mouseLeftDownPoint;
        private bool _isDrawing;
        
        private CustomStroke _st;

        private DrawingManager _drawingManager;

        public ShapeType Shape { get; set; } = ShapeType.Ellipse;
        public Color PenColor { get; set; } = Colors.Black;
        public ShapeDrawing(InkCanvas inkCanvas, DrawingManager drawingManager)
        {
            _inkCanvas = inkCanvas;
            _drawingManager = drawingManager;
        }
        public bool IsEnabled { get; set; }
        public int PenSize { get; set; }
        /// <summary>
        /// Ink editing is switched off on every call, even when already enabled, so the canvas does
        /// not lay its own ink over the shape preview.
        /// </summary>
        public void Enable()
        {
            if (_inkCanvas.EditingMode != InkCanvasEditingMode.None)
            {
                _inkCanvas.EditingMode = InkCanvasEditingMode.None;
            }
            // This guard keeps the handlers from being attached twice, which would make each event
            // run twice.
            if (IsEnabled) return;
            IsEnabled = true;
            _inkCanvas.MouseDown += InkCanvas_MouseDown;
            _inkCanvas.MouseMove += InkCanvas_MouseMove;
            _inkCanvas.MouseUp += InkCanvas_MouseUp;

            _inkCanvas.MouseLeave += _inkCanvas_MouseLeave;
            _inkCanvas.TouchUp += _inkCanvas_TouchUp;
            _inkCanvas.StylusUp += _inkCanvas_StylusUp;
        }

        private void _inkCanvas_StylusUp(object sender, StylusEventArgs e)
        {
            _isDrawing = false;
        }

        private void _inkCanvas_TouchUp(object sender, TouchEventArgs e)
        {
            _isDrawing = false;
        }

        /// <summary>
        /// Detaches every handler that Enable attached, so enabling again does not add a second copy.
        /// </summary>
        public void Disable()
        {
            if (!IsEnabled) return;
            IsEnabled = false;
            _inkCanvas.MouseDown -= InkCanvas_MouseDown;
            _inkCanvas.MouseMove -= InkCanvas_MouseMove;
            _inkCanvas.MouseUp -= InkCanvas_MouseUp;

            _inkCanvas.MouseLeave -= _inkCanvas_MouseLeave;
            _inkCanvas.TouchUp -= _inkCanvas_TouchUp;
            _inkCanvas.StylusUp -= _inkCanvas_StylusUp;

        }

        private void InkCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only the press starts a shape; every button press counts, not just the left one.
            _isDrawing = true;
            _mouseLeftDownPoint = e.GetPosition(sender as InkCanvas);


        }

        private void InkCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isDrawing)
            {
                _currentPoint = e.GetPosition(sender as InkCanvas);
                StylusPointCollection sPts = new StylusPointCollection();
                sPts.Add(new StylusPoint(_mouseLeftDownPoint.X, _mouseLeftDownPoint.Y));
                sPts.Add(new StylusPoint(_currentPoint.X, _currentPoint.Y));

                // Each move replaces the preview, so the canvas holds at most one unfinished
                // shape, drawn from the press point to the pointer.
                if (_st != null)
                {
                    _inkCanvas.Strokes.Remove(_st);
                }
                _st = new CustomStroke(sPts, Shape, PenSize, PenColor);
                _st.DrawingAttributes.Color = PenColor;
                _inkCanvas.Strokes.Add(_st);
            }
        }

       /// <summary>
       /// Called on mouse up and on mouse leave; when no preview exists it only clears the drawing
       /// flag.
       /// </summary>
       public void CompleteDrawing()
        {
            _isDrawing = false;
            if (_st != null)
            {
                _inkCanvas.Strokes.Remove(_st);
                StrokeCollection sColl = _st.AsStandardStroke();

                // The snapshot is taken after the preview is removed and before the new strokes
                // are added, so it holds the canvas as it was before this shape.
                _drawingManager._undoManager.RecordUndo(_inkCanvas.Strokes.Clone());

                _inkCanvas.Strokes.Add(sColl);
                _st = null;
            }

        }


        private void InkCanvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            CompleteDrawing();
        }

        private void _inkCanvas_MouseLeave(object sender, MouseEventArgs e)
        {
            CompleteDrawing();
        }
    }

    /// <summary>
    /// Holds exactly two stylus points, the press point and the current point; every method here
    /// reads indexes 0 and 1.
    /// </summary>
    public class CustomStroke : Stroke
    {
        // Private member variables.
        Color _penColor;
        int _penSize;
        ShapeType _shape;

        double _triW = 20;
        double _triH = 25;


        public CustomStroke(StylusPointCollection pts, ShapeType shape, int size, Color color) : base(pts)
        {
            this.StylusPoints = pts;
            _shape = shape;
            _penSize = size;
            _penColor = color;

             // Integer division: a pen size of 5 adds 2, so the arrow head becomes 22 wide and 27
             // long.
             _triH += _penSize/ 2;
             _triW += _penSize/ 2;

            this.DrawingAttributes = new DrawingAttributes()
            {
                Color = color,
                FitToCurve = false,
                Width = size,
                Height = size,
                StylusTip = StylusTip.Ellipse,
            };
        }

        // Draws the selected shape with its own pen. Takes no respect of the DrawingAttributes.
        protected override void DrawCore(DrawingContext drawingContext, DrawingAttributes drawingAttributes)
        {
            if (drawingContext == null)
            {
                throw new ArgumentNullException("drawingContext");
            }
            if (null == drawingAttributes)
            {
                throw new ArgumentNullException("drawingAttributes");
            }

            Pen pen = new Pen(new SolidColorBrush(_penColor), _penSize);
            pen.EndLineCap = PenLineCap.Flat;
            // Lines and arrows keep the drag direction, because the arrow head sits at the second
            // point.
            StylusPoint pFirst = this.StylusPoints[0];
            StylusPoint pLast = (this.StylusPoints[1]);
            if (_shape == ShapeType.Ellipse || _shape == ShapeType.Rectangle)
            {
                (StylusPoint firstPoint, StylusPoint lastPoint) = GetFirstAndLastPoints();
                pFirst = firstPoint;
                pLast = lastPoint;
            }
            switch (_shape)
            {

                case ShapeType.Ellipse:

                    // Half the width and height give the radii; dragging 100 by 60 makes radii of
                    // 50 and 30, centred at the midpoint.
                    double w = Abs(pLast.X - pFirst.X) / 2;
                    double h = Abs(pLast.Y - pFirst.Y) / 2;

                    drawingContext.DrawEllipse(null, pen, new Point((pLast.X + pFirst.X) / 2, (pLast.Y + pFirst.Y) / 2), w, h);
                    break;

                case ShapeType.Rectangle:

                    // Rect takes the top-left corner here, so this rectangle is correct only after
                    // GetFirstAndLastPoints has normalised the points.
                    Rect rc = new Rect(new Point(pFirst.X, pFirst.Y), new Size(Abs(pLast.X - pFirst.X), Abs(pLast.Y - pFirst.Y)));

                    drawingContext.DrawRectangle(null, pen, rc);
                    break;

                case ShapeType.Line:

                    drawingContext.DrawLine(pen, pFirst.ToPoint(), pLast.ToPoint());
                    break;

                case ShapeType.Arrow:

                    drawingContext.DrawLine(pen, pFirst.ToPoint(), pLast.ToPoint());

                    List<Point> triPoints = GetTrianglePoints(pFirst.ToPoint(), pLast.ToPoint());
                    
                    PathGeometry pgAr = new PathGeometry();
                    PathFigure pathFig = new PathFigure();
                    pathFig.IsClosed = true;
                    // The figure starts at the tip and closes through both base corners, and it is
                    // filled with the pen colour.
                    pathFig.StartPoint = triPoints[2];
                    LineSegment bLinearSeg = new LineSegment((triPoints[0]), true);
                    LineSegment cLinearSeg = new LineSegment((triPoints[1]), true);
                    pathFig.Segments.Add(bLinearSeg);
                    pathFig.Segments.Add(cLinearSeg);
                    pgAr.Figures.Add(pathFig);

                    drawingContext.DrawGeometry(pen.Brush, pen, pgAr);
                    break;
            }

        }
        private List<Point> GetTrianglePoints(Point start, Point End)
        {
          return  TriPoints(start.X, start.Y, End.X, End.Y, _triH, _triW);
        }
        /// <summary>
        /// X2,Y2 and X3,Y3 lie w/2 either side of the end point, perpendicular to the line, and
        /// x4,y4 lies h beyond the end point along it. A zero-length line divides by zero.
        /// </summary>
        private List<Point> TriPoints(double x0, double y0, double x1,double y1, double h, double w)
        {
            List<Point> pnts = new List<Point>();
            double startX = x0,
            startY = y0,
            stopX = x1,
            stopY = y1,
            triHeight = h,
            triWidth = w;

            var len = Sqrt(Pow(startX - stopX, 2) + Pow(startY - stopY, 2));
            var X2 = stopX + triWidth / 2 * (stopY - startY) / len;
            var Y2 = stopY + triWidth / 2 * (startX - stopX) / len;
            var X3 = stopX - triWidth / 2 * (stopY - startY) / len;
            var Y3 = stopY - triWidth / 2 * (startX - stopX) / len;

            double dx;
            double dy;
            // With a vertical line the slope cannot be computed, so the tip moves straight up or
            // down by h.
            if (stopX == startX)
            {

                dx = 0.0;
                dy = triHeight;
                if (stopY < startY)
                {
                    dy = -triHeight;
                }
                else
                {
                    dy = triHeight;
                }

            }
            else
            {
                // The slope loses which way the line runs, so the sign of h is flipped for lines
                // drawn to the left.
                if (stopX < startX)
                {
                    triHeight = -triHeight;
                }
                double a = (stopY - startY) / (stopX - startX);
                dx = triHeight / Sqrt(1 + Pow(a, 2));
                dy = dx * a;
            }

            var x4 = stopX + dx;
            var y4 = stopY + dy;

            pnts.Add(new Point(X2, Y2));
            pnts.Add(new Point(X3, Y3));
            pnts.Add(new Point(x4, y4));

            return pnts;
        }

        /// <summary>
        /// Gives ordinary strokes in place of this custom-drawn one, so they can be saved and
        /// erased like any other ink.
        /// </summary>
        public StrokeCollection AsStandardStroke()
        {
            StrokeCollection strokeCollection = new StrokeCollection();


            if (_shape == ShapeType.Line)
            {
                // The line keeps this stroke itself; its two points already form the same straight
                // line.
                strokeCollection.Add(this);
            }
            else if (_shape == ShapeType.Arrow)
            {
                Stroke st = new Stroke(this.StylusPoints);
                st.DrawingAttributes = this.DrawingAttributes.Clone();

                strokeCollection.Add(st);

                Stroke tri = MakeTriangleHead();

                strokeCollection.Add(tri);
            }
            else
            {
                Stroke stI = new Stroke(_shape == ShapeType.Ellipse ? AddInkCircle() : AddInkPolygon());

                DrawingAttributes inkStAttr = this.DrawingAttributes.Clone();
                if (_shape == ShapeType.Rectangle)
                {
                    // A square tip keeps the rectangle's corners sharp.
                    inkStAttr.StylusTip = StylusTip.Rectangle;
                }
                stI.DrawingAttributes = inkStAttr;
                

                strokeCollection.Add(stI);
            }
            return strokeCollection;

        }
        private Stroke MakeTriangleHead()
        {
            StylusPoint pFirst = this.StylusPoints[0];
            Point pFPoint = pFirst.ToPoint();
            StylusPoint pLast = (this.StylusPoints[1]);
            Point pLPoint = pLast.ToPoint();

            StylusPointCollection sptsTri = new StylusPointCollection();

            List<Point> trianglePoints = GetTrianglePoints(pFirst.ToPoint(), pLast.ToPoint());
            foreach (Point p in trianglePoints)
            {
                sptsTri.Add(new StylusPoint(p.X, p.Y));
            }
            // Repeating the first base corner closes the outline of the head.
            sptsTri.Add(new StylusPoint(trianglePoints[0].X, trianglePoints[0].Y));

            //  FILL THE INNER AREA OF AN ARROW

             var triW = _triW+_penSize; 

             // To fill the head, ever smaller triangles are nested inside it, one unit shorter and
             // narrower each pass, all in a single 1-unit-wide stroke.
             for (var h = _triH + _penSize; h > 0; h--)
             {
                 var tri = TriPoints(pFPoint.X, pFPoint.Y, pLPoint.X, pLPoint.Y, h, triW);

                 foreach (Point p in tri)
                 {
                   
                     sptsTri.Add(new StylusPoint(p.X, p.Y));
                 }
                 sptsTri.Add(new StylusPoint(tri[0].X, tri[0].Y));
                 triW --;

             }

            // Custom ideal point set
            Stroke stTri = new Stroke(sptsTri);
            DrawingAttributes daStroke = this.DrawingAttributes.Clone();
            daStroke.FitToCurve = false; // Leave this false as user input curves make smooth ink curves. We don't want it.
            daStroke.StylusTip = StylusTip.Rectangle; // Don't use the ellipse nib design
            daStroke.Width = 1;
            daStroke.Height = 1;
            stTri.DrawingAttributes = daStroke;

            return stTri;

        }


        /*********************************         ADD ELLIPSE/CIRCLE       ***************************************** */
        private (StylusPoint firstPoint, StylusPoint lastPoint) GetFirstAndLastPoints()
        {
            StylusPoint pFirst = this.StylusPoints[0];
            StylusPoint pLast = (this.StylusPoints[1]);
           
            Point pFPoint = pFirst.ToPoint();
            Point pLPoint = pLast.ToPoint();

            // Dragged up and to the left: the points just swap.
            if (pLPoint.Y < pFPoint.Y && pLPoint.X < pFPoint.X)
            {
                pFirst = this.StylusPoints[1];
                pLast = this.StylusPoints[0];

            }
            else if (pFPoint.Y < pLPoint.Y && pFPoint.X > pLPoint.X)
            {
                Rect rect = new Rect(pLPoint.X, pFPoint.Y, Abs(pFPoint.X - pLPoint.X), Abs(pFPoint.Y - pLPoint.Y));
                pFirst = new StylusPoint(rect.X, rect.Y);
                pLast = new StylusPoint(rect.BottomRight.X, rect.BottomRight.Y);
            }
            else if (pFPoint.Y > pLPoint.Y && pFPoint.X < pLPoint.X)
            {
                Rect rect = new Rect(pFPoint.X, pLPoint.Y, Abs(pFPoint.X - pLPoint.X), Abs(pFPoint.Y - pLPoint.Y));
                pFirst = new StylusPoint(rect.X, rect.Y);
                pLast = new StylusPoint(rect.BottomRight.X, rect.BottomRight.Y);
            }

            

            return (pFirst, pLast);
        }

        private StylusPointCollection AddInkCircle()
        {
            (StylusPoint firstPoint, StylusPoint lastPoint) = GetFirstAndLastPoints();
            StylusPoint pFirst = firstPoint;
            StylusPoint pLast = lastPoint;

            double w = Abs(pLast.X - pFirst.X) / 2;
            double h = Abs(pLast.Y - pFirst.Y) / 2;
            
            StylusPointCollection sCollection = new StylusPointCollection();

            List<Point> circlePoints = new List<Point>();
            double step = 0.05;
            // Angles step by 0.05 radians, so about 126 points trace the ellipse.
            Point centerPoint = new Point((pFirst.X + w), (pFirst.Y + h));
          
            for (double i = 0; i <= 2 * PI; i = i + step)
            {
                double x = centerPoint.X + w * Cos(i);
                double y = centerPoint.Y + h * Sin(i);
               
                circlePoints.Add(new Point(x, y));

            }
            //Close the figure
            Point firstPt = circlePoints[0];
            //Last point
            Point lastPt = circlePoints[circlePoints.Count - 1];
            //if first and last are not same, the first is added again at the end
            if (firstPt != lastPt)
            {
                circlePoints.Add(firstPt);
            }
            foreach (Point p in circlePoints)
            {
                StylusPoint sPoint = new StylusPoint(p.X, p.Y);
                sCollection.Add(sPoint);
            }
            return sCollection;
        }

        /******************************** assembling rectangle ********************************* */
        public static List<Point> GetPointsBetween(Point start, Point end)
        {
            List<Point> points = new List<Point>();
            double step =0.05;
            for (double i = 0 + 0.1; i < 1; i += step)
            {
                points.Add(WayPoint(start, end, i));
            }
            return points;
        }

        public static Point WayPoint(Point start, Point end, double q)
        {
            double x;
            double y;
            x = start.X + ((end.X - start.X) * q);
            y = start.Y + ((end.Y - start.Y) * q);
            return new Point(x, y);
        }
        private StylusPointCollection AddInkPolygon()
        {

            StylusPointCollection sCollection = new StylusPointCollection();

            (StylusPoint firstPoint, StylusPoint lastPoint) = GetFirstAndLastPoints();
            StylusPoint pFirst = firstPoint;
            StylusPoint pLast = lastPoint;
            // After normalising the points this test is true only for a flat drag going back along
            // an axis, where swapping restores the order.
            if (pLast.ToPoint().X < pFirst.ToPoint().X || pLast.ToPoint().Y < pFirst.ToPoint().Y)
            {
                pFirst = this.StylusPoints[1];
                pLast = this.StylusPoints[0];
            }
           
            Rect rcT = new Rect(new Point(pFirst.X, pFirst.Y), new Size(Abs(pLast.X - pFirst.X), Abs(pLast.Y - pFirst.Y)));
           

            List<Point> rectPoints = new List<Point>();

            List<Point> vertices = new List<Point>();
            vertices.Add(rcT.TopLeft);
            vertices.Add(rcT.TopRight);
            vertices.Add(rcT.BottomRight);
            vertices.Add(rcT.BottomLeft);

            // Each corner is followed by the points up to the next corner, and the last side leads
            // back to the first corner, which closes the shape.
            for (int i = 0; i < vertices.Count - 1; i++)
            {
                rectPoints.Add(vertices[i]);
                rectPoints.AddRange(GetPointsBetween(vertices[i], vertices[i + 1]));
            }
            rectPoints.Add(vertices[vertices.Count - 1]);
            rectPoints.AddRange(GetPointsBetween(vertices[vertices.Count - 1], vertices[0]));
            rectPoints.Add(vertices[0]);

            foreach (Point p in rectPoints)
            {
                
                    StylusPoint sPoint = new StylusPoint(p.X, p.Y);
                    sCollection.Add(sPoint);
                
            }
            for (int i = 0; i < sCollection.Count; i++)
            {
                StylusPoint p = sCollection[i];
                p.PressureFactor = 1;
                sCollection[i] = p;
            }

            return sCollection;

        }
    }

}
