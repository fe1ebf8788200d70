using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace DrawingLib
{
    /// <summary>
    /// Turns canvas input into pen, highlighter, shape and eraser behaviour, and records
    /// whole-canvas stroke snapshots for undo and redo. SetInkCanvas must run before any other
    /// member, because every method uses the canvas and the shape helper it creates.
    /// </summary>
    public class DrawingManager
    {
        public UndoManager _undoManager = new UndoManager();
        private readonly Ellipse _eraser = new Ellipse();
        private readonly Pen blackPen = new Pen(Brushes.Black, 1);
        private readonly SolidColorBrush cursorFill = new SolidColorBrush(Colors.White) { Opacity = 0.5 };
        private readonly Stopwatch sw = new Stopwatch();
        private readonly Queue<TimePoint> timePoints = new Queue<TimePoint>();
        private double _currentDpiX;
        private double _currentDpiY;
        private System.Windows.Forms.Screen _currentScreen;
        private StrokeCollection _currentStrokes;
        private Cursor _eraserCursor;
        private bool _eraserIsOn;
        private InkCanvas _inkCanvas;
        private bool _isPalmEraserEnabled;
        private InkCanvasEditingMode _previousMode;
        private ShapeDrawing _shapeDrawing;
        private ShapeType _shapeSetting;
        private int _shapeSize;
        private bool _strokesErased;
        private bool _stylusDownOnce;
        private bool _usePalmEraserSize;
        private DrawingTool _lastDrawingTool;
        public DrawingTool CurrentDrawingTool { get; set; } = DrawingTool.None;

        public bool IsDrawingWithPen
        {
            get
            {
                return CurrentDrawingTool == DrawingTool.Pen || CurrentDrawingTool == DrawingTool.Shape;
            }
        }

        public DrawingTool PreviousDrawingTool { get; set; }

        /// <summary>
        /// Call this once per canvas. Calling it again subscribes every handler a second time and
        /// adds a second eraser ring to the canvas children.
        /// </summary>
        public void SetInkCanvas(InkCanvas canvas)
        {
            _currentStrokes = new StrokeCollection();
            _inkCanvas = canvas;
            _shapeDrawing = new ShapeDrawing(_inkCanvas, this);
            _inkCanvas.StrokeErased += InkCanvasStrokeErased;
            _inkCanvas.StrokesReplaced += _inkCanvas_StrokesReplaced;
            _inkCanvas.StrokeErasing += _inkCanvas_StrokeErasing;
            _inkCanvas.StrokeCollected += _inkCanvas_StrokeCollected;
            _inkCanvas.PreviewTouchDown += _inkCanvas_PreviewTouchDown;
            _inkCanvas.PreviewTouchUp += _inkCanvas_PreviewTouchUp;
            _inkCanvas.TouchLeave += _inkCanvas_TouchLeave;
            _inkCanvas.MouseLeave += _inkCanvas_MouseLeave;
            _inkCanvas.PreviewMouseMove += _inkCanvas_PreviewMouseMove;
            _inkCanvas.PreviewStylusDown += _inkCanvas_PreviewStylusDown;
            _inkCanvas.PreviewStylusButtonDown += _inkCanvas_PreviewStylusButtonDown;
            _inkCanvas.PreviewStylusButtonUp += _inkCanvas_PreviewStylusButtonUp;
            _inkCanvas.PreviewStylusUp += _inkCanvas_PreviewStylusUp;
            _inkCanvas.PreviewMouseRightButtonDown += _inkCanvas_PreviewMouseRightButtonDown;
            _inkCanvas.PreviewMouseLeftButtonDown += _inkCanvas_PreviewMouseLeftButtonDown;
            _inkCanvas.PreviewMouseRightButtonUp += _inkCanvas_PreviewMouseRightButtonUp;
            _inkCanvas.PreviewMouseLeftButtonUp += _inkCanvas_PreviewMouseLeftButtonUp;

            // Gives the canvas a small eraser shape to begin with. Erasing during mouse moves does
            // not use this shape: it builds its own stylus shape from the size of the ring.
            _inkCanvas.EraserShape =
                new EllipseStylusShape(CurrentSettings.EraserStartSize.Width, CurrentSettings.EraserStartSize.Height);
            SetUpEraser();
        }

        private void _inkCanvas_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the canvas hides the ring only for real mouse input. The check reads the
            // extra info of the current message, so mouse events raised by pen or touch are
            // excluded.
            if (DeviceInfo.IsMouse())
            {
                _eraser.Visibility = Visibility.Hidden;
            }
        }

        private void _inkCanvas_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            _eraser.Visibility = Visibility.Hidden;
        }

        private void _inkCanvas_TouchLeave(object sender, TouchEventArgs e)
        {
            _eraser.Visibility = Visibility.Hidden;
            // A touch that ends or leaves the canvas while palm erasing is active turns the eraser
            // off, records undo and restores the previous tool.
            if (!_isPalmEraserEnabled)
            {
                return;
            }

            SetEraserOff();
            RecordUndo();
            SetToPreviousMode();
            e.Handled = true;
        }

        private void _inkCanvas_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            // While input is paused through CancelInput, touch is left to manipulation and is not
            // turned into erasing.
            if (_inkCanvas.IsManipulationEnabled)
            {
                return;
            }

            _eraser.Visibility = Visibility.Hidden;
            if (!_isPalmEraserEnabled)
            {
                return;
            }

            SetEraserOff();
            RecordUndo();
            SetToPreviousMode();
            e.Handled = true;
        }

        private void _inkCanvas_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            if (_inkCanvas.IsManipulationEnabled)
            {
                return;
            }

            if (_isPalmEraserEnabled)
            {
                return;
            }

            // The snapshot is taken before anything changes, so that an undo record made later
            // holds the canvas as it was before this touch.
            SaveCurrentStrokes();
            SetIsPalmEraserEnabled(e);
            if (_isPalmEraserEnabled)
            {
                SetEraserOn(CurrentSettings.EraserType);
            }


            e.Handled = true;
        }

        /// <summary>
        /// Builds the dashed, half-transparent ring that follows the cursor while erasing. It is
        /// added to the canvas children once, and is then only moved and shown or hidden.
        /// </summary>
        private void SetUpEraser()
        {
            // ReSharper disable ImpureMethodCallOnReadonlyValueField
            _eraser.Visibility = Visibility.Hidden;
            _eraser.Width = 40;
            _eraser.Height = 40;
            _eraser.Fill = new SolidColorBrush(Colors.White) { Opacity = 0.5 };
            _eraser.Stroke = new SolidColorBrush(Colors.Black);
            _eraser.StrokeThickness = 0.5;
            _eraser.StrokeDashArray = new DoubleCollection { 12, 4 };
            _inkCanvas.Children.Add(_eraser);
            // ReSharper restore ImpureMethodCallOnReadonlyValueField
        }

        /// <summary>
        /// A contact counts as a palm when it is at least 15 wide or at least 20 high. The palm
        /// flag is never set while the eraser is already on, but the larger palm ring size is still
        /// recorded.
        /// </summary>
        private void SetIsPalmEraserEnabled(TouchEventArgs e)
        {
            Size touchSize = e.GetTouchPoint(_inkCanvas).Size;
            _usePalmEraserSize = touchSize.Width >= 15 || touchSize.Height >= 20;
            if (_eraserIsOn)
            {
                _isPalmEraserEnabled = false;
                return;
            }

            _isPalmEraserEnabled = _usePalmEraserSize;
        }

        private void _inkCanvas_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _stylusDownOnce = false;

            // Undo is recorded only if strokes were erased since the last snapshot. Newly drawn
            // ink is recorded by the StrokeCollected handler instead.
            RecordUndo();
        }

        private void _inkCanvas_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SaveCurrentStrokes();
        }

        private void _inkCanvas_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_inkCanvas.IsManipulationEnabled)
            {
                return;
            }

            // Right-button events raised by pen or touch are swallowed here, so only a physical
            // mouse right button acts as an eraser.
            if (!DeviceInfo.IsMouse())
            {
                e.Handled = true;
                return;
            }

            if (_eraserIsOn)
            {
                // The right-button release is replayed as a left-button release through a private
                // InkCanvas method. This ends the eraser action that the right-button press
                // started in the same way.
                var eargs = new MouseButtonEventArgs((MouseDevice)e.Device, e.Timestamp, MouseButton.Left)
                {
                    RoutedEvent = e.RoutedEvent
                };
                // GetMethod returns null if this private method is not present in the running WPF
                // build, and the call then throws.
                typeof(InkCanvas).GetMethod("_OnDeviceUp", BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(typeof(MouseButtonEventArgs)).Invoke(_inkCanvas, new object[] { _inkCanvas, eargs });
                SetToPreviousMode();
                RecordUndo();
                e.Handled = true;
            }
        }

        private void _inkCanvas_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_inkCanvas.IsManipulationEnabled)
            {
                return;
            }

            if (!DeviceInfo.IsMouse())
            {
                e.Handled = true;
                return;
            }

            SaveCurrentStrokes();
            // The first right press turns the eraser on and replays the press as a left press, so
            // the canvas starts its own device handling as though the left button were down.
            if (!_eraserIsOn)
            {
                SetEraserOn(CurrentSettings.EraserType);
                var eargs = new MouseButtonEventArgs((MouseDevice)e.Device, e.Timestamp, MouseButton.Left)
                {
                    RoutedEvent = e.RoutedEvent,
                    Source = e.Source
                };
                typeof(InkCanvas).GetMethod("_OnDeviceDown", BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(typeof(MouseButtonEventArgs)).Invoke(_inkCanvas, new object[] { _inkCanvas, eargs });
                e.Handled = true;
            }
        }

        /// <summary>
        /// Hides the ring and brings back the tool that was active before the eraser. Shape mode
        /// re-enables the shape helper; every other tool, highlighter included, comes back as plain
        /// Ink mode.
        /// </summary>
        private void SetToPreviousMode()
        {
            _eraser.Visibility = Visibility.Hidden;
            _eraserIsOn = false;
            _inkCanvas.UseCustomCursor = false;
            _inkCanvas.Cursor = Cursors.None;
            CurrentDrawingTool = PreviousDrawingTool;

            if (PreviousDrawingTool == DrawingTool.Shape)
            {
                CurrentDrawingTool = DrawingTool.Shape;
                _shapeDrawing.Enable();
                return;
            }

            _inkCanvas.EditingMode = InkCanvasEditingMode.Ink;
            _inkCanvas.Cursor = Cursors.Pen;
            _inkCanvas.UseCustomCursor = false;
        }

        private void _inkCanvas_PreviewStylusButtonUp(object sender, StylusButtonEventArgs e)
        {
            if (_inkCanvas.IsManipulationEnabled)
            {
                return;
            }

            // The tip button is ignored here. Only the barrel button or the secondary tip (the
            // eraser end) being released leaves eraser mode.
            if (e.StylusButton.Guid == StylusPointProperties.TipButton.Id)
            {
                return;
            }

            if (_eraserIsOn)
            {
                if (e.StylusButton.Guid == StylusPointProperties.SecondaryTipButton.Id ||
                    e.StylusButton.Guid == StylusPointProperties.BarrelButton.Id)
                {
                    SetToPreviousMode();
                }
            }
        }

        private void _inkCanvas_PreviewStylusButtonDown(object sender, StylusButtonEventArgs e)
        {
        }

        /// <summary>
        /// Replaces the undo baseline with a copy of the current strokes. The copy is a separate
        /// collection, so later edits to the canvas do not change it.
        /// </summary>
        private void SaveCurrentStrokes()
        {
            _currentStrokes.Clear();
            _currentStrokes = _inkCanvas.Strokes.Clone();
        }

        /// <summary>
        /// The baseline is recorded only once per erase gesture, because the flag is cleared before
        /// the record is made.
        /// </summary>
        private void RecordUndo()
        {
            if (_strokesErased)
            {
                _strokesErased = false;
                _undoManager.RecordUndo(_currentStrokes);
            }
        }

        private void _inkCanvas_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            if (_inkCanvas.IsManipulationEnabled)
            {
                return;
            }

            SaveCurrentStrokes();
            // An inverted stylus (eraser end down) captures the stylus to the canvas, so the move
            // events that drive the ring keep arriving while erasing.
            if (e.Inverted)
            {
                e.StylusDevice.Capture(_inkCanvas);
                SetEraserOn(CurrentSettings.EraserType);
            }
        }

        /// <summary>
        /// While the eraser is on, every move repositions the ring and erases strokes under its
        /// edge, but only while a button is pressed or the stylus touches the surface.
        /// </summary>
        private void _inkCanvas_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_inkCanvas.IsManipulationEnabled)
            {
                return;
            }

            if (_eraserIsOn)
            {
                var isInContact = GetIsInContact(e);
                var pos = e.GetPosition(_inkCanvas);
                // The DPI of the screen under the pointer is read on every move, so the ring keeps
                // the right size when it crosses onto a monitor with a different DPI.
                SetCurrentDpi(_inkCanvas.PointToScreen(pos));
                SizeEraserCursor();
                // Centres the ring on the pointer. Example: a ring 100 wide at X = 300 gets Left =
                // 250.
                var left = pos.X - (_eraser.Width / 2);
                var top = pos.Y - (_eraser.Height / 2);
                InkCanvas.SetLeft(_eraser, left);
                InkCanvas.SetTop(_eraser, top);
                _eraser.Visibility = Visibility.Visible;

                // The hit test uses points on the ring's outline, not its filled area. Example: a
                // ring 100 wide gives d = 50 and a stylus shape of 20 × 20.
                double d = _eraser.Width / 2;
                var stylusShape = new EllipseStylusShape(d / 2.5, d / 2.5);

                // The argument is 30 degrees in radians, so points are placed every 30 degrees
                // around the circle.
                var circularPoints = GetCircularPoints(d, new Point(pos.X, pos.Y), 0.5235987755982988); //30 deg
                // The hit test runs first so that _strokesErased is set only when something was
                // actually hit, which in turn controls whether RecordUndo records anything.
                if (isInContact && _inkCanvas.Strokes.HitTest(circularPoints, stylusShape).Count > 0)
                {
                    _strokesErased = true;
                    _inkCanvas.Strokes.Erase(circularPoints);
                }
            }
        }

        /// <summary>
        /// Returns points spaced angleInterval apart around the circle, starting at angleInterval
        /// rather than at 0. A zero or negative interval never ends the loop.
        /// </summary>
        public static List<Point> GetCircularPoints(double radius, Point center, double angleInterval)
        {
            var circularPoints = new List<Point>();
            for (double a = angleInterval; a < Math.PI * 2; a += angleInterval)
            {
                double pointX = center.X + radius * Math.Cos(a);
                double pointY = center.Y + radius * Math.Sin(a);
                circularPoints.Add(new Point(pointX, pointY));
            }

            return circularPoints;
        }

        /// <summary>
        /// Counts as contact when either mouse button is down or the stylus is not hovering. A
        /// hovering stylus moves the ring without erasing.
        /// </summary>
        private bool GetIsInContact(MouseEventArgs e)
        {
            if (e.MouseDevice.LeftButton == MouseButtonState.Pressed)
            {
                return true;
            }

            if (e.MouseDevice.RightButton == MouseButtonState.Pressed)
            {
                return true;
            }

            if (e.StylusDevice != null)
            {
                if (!e.StylusDevice.InAir)
                {
                    return true;
                }

                return false;
            }

            return false;
        }

        private void SetCurrentDpi(Point pt)
        {
            _currentScreen = pt.GetScreenAt();

            _currentScreen.GetDpi(DpiType.Angular, out uint dpiX, out uint dpiY);
            // Stores the angular DPI divided by 100, so 96 DPI gives 0.96 and 192 DPI gives 1.92.
            // SizeEraserCursor divides by this value.
            _currentDpiX = dpiX / 100.0;
            _currentDpiY = dpiY / 100.0;
        }

        private void _inkCanvas_StrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e)
        {
            // Each finished stroke pushes the baseline taken when input began, so undo returns the
            // canvas to how it was before that stroke.
            _undoManager.RecordUndo(_currentStrokes);
        }

        private void _inkCanvas_StrokeErasing(object sender, InkCanvasStrokeErasingEventArgs e)
        {
            _strokesErased = true;
        }

        private void _inkCanvas_StrokesReplaced(object sender, InkCanvasStrokesReplacedEventArgs e)
        {
        }

        private void InkCanvasStrokeErased(object sender, RoutedEventArgs e)
        {
        }

        public void HideCursor()
        {
            _inkCanvas.UseCustomCursor = true;
            _inkCanvas.Cursor = null;
        }

        public void ShowCursor()
        {
            _inkCanvas.UseCustomCursor = false;
        }

        public void DisableShapeDrawing()
        {
            _shapeDrawing.Disable();
        }

        /// <summary>
        /// Turns on shape drawing with the given settings. Manipulation is switched off so that
        /// pointer input reaches the shape helper.
        /// </summary>
        public void SetShapeDrawing(ShapeType type, int shapeSize, Color shapeColor)
        {
            CurrentDrawingTool = DrawingTool.Shape;
            _inkCanvas.IsManipulationEnabled = false;
            _inkCanvas.UseCustomCursor = false;
            _inkCanvas.Cursor = Cursors.None;

            _shapeSetting = type;
            _shapeSize = shapeSize;

            _shapeDrawing.Shape = _shapeSetting;
            _shapeDrawing.PenColor = shapeColor;
            _shapeDrawing.PenSize = _shapeSize;
            _shapeDrawing.Enable();
        }

        public void SetPenAttributes(Color color, double size)
        {
            if (_shapeDrawing.IsEnabled)
            {
                _shapeDrawing.Disable();
            }
            CurrentDrawingTool = DrawingTool.Pen;
            _inkCanvas.UseCustomCursor = false;
            _inkCanvas.Cursor = Cursors.None;
            _inkCanvas.EditingMode = InkCanvasEditingMode.Ink;
            _inkCanvas.IsManipulationEnabled = false;
            // A fresh attributes object is assigned, so strokes that were already drawn keep their
            // own colour and size.
            _inkCanvas.DefaultDrawingAttributes = new DrawingAttributes
            {
                Color = color,
                StylusTip = StylusTip.Ellipse,
                Height = size,
                Width = size,
                IgnorePressure = false,
                FitToCurve = false,
                IsHighlighter = false
            };
        }

        public void SetHighlighterAttributes(Color color, int size, int highlighterSizeH)
        {
            CurrentDrawingTool = DrawingTool.Highlighter;
            _inkCanvas.UseCustomCursor = false;
            _inkCanvas.IsManipulationEnabled = false;
            _inkCanvas.UseCustomCursor = false;
            _inkCanvas.Cursor = Cursors.None;
            if (_shapeDrawing.IsEnabled)
            {
                _shapeDrawing.Disable();
            }
            sw.Stop();
            _inkCanvas.EditingMode = InkCanvasEditingMode.Ink;
            // Uses a rectangular tip whose width and height are set separately, so the highlighter
            // is drawn as a tall band.
            _inkCanvas.DefaultDrawingAttributes = new DrawingAttributes
            {
                Color = color,
                Height = highlighterSizeH,
                Width = size,
                StylusTip = StylusTip.Rectangle,
                IgnorePressure = false,
                FitToCurve = true,
                IsHighlighter = true
            };
        }

        /// <summary>
        /// Remembers the active tool so SetToPreviousMode can restore it. The canvas editing mode
        /// is set to None, because erasing is done by the mouse-move handler and not by the canvas
        /// itself.
        /// </summary>
        public void SetEraserOn(InkCanvasEditingMode eraserType)
        {
            PreviousDrawingTool = CurrentDrawingTool;
            CurrentDrawingTool = DrawingTool.Eraser;

            _inkCanvas.IsManipulationEnabled = false;

            if (PreviousDrawingTool == DrawingTool.Shape)
            {
                _shapeDrawing.Disable();
            }

            _previousMode = _inkCanvas.EditingMode;

            _inkCanvas.IsManipulationEnabled = false;
            _inkCanvas.EditingMode = InkCanvasEditingMode.None;
            _inkCanvas.UseCustomCursor = true;
            _eraserIsOn = true;
            _inkCanvas.Cursor = null;
            sw.Start();
        }

        public void EraseAll()
        {
            // The undo record is given the live stroke collection, not a copy, right before that
            // collection is cleared.
            _undoManager.RecordUndo(_inkCanvas.Strokes);
            _inkCanvas.Strokes.Clear();
        }

        public void Redo()
        {
            var record = _undoManager.Redo();
            if (record == null)
            {
                return;
            }

            // Redo first pushes the current canvas onto the undo stack, so the change can be
            // undone again.
            _undoManager.RecordUndo(_inkCanvas.Strokes.Clone());
            _inkCanvas.Strokes.Clear();
            foreach (Stroke s in record.InkStrokes)
            {
                _inkCanvas.Strokes.Add(s);
            }
        }

        public void Undo()
        {
            var record = _undoManager.Undo();
            if (record == null)
            {
                return;
            }

            // Saves the current canvas for redo, then rebuilds it from clones of the restored
            // record, so later edits on the canvas do not change the stored record.
            _undoManager.RecordRedo(_inkCanvas.Strokes.Clone());
            _inkCanvas.Strokes.Clear();
            foreach (Stroke s in record.InkStrokes)
            {
                _inkCanvas.Strokes.Add(s.Clone());
            }
        }

        /// <summary>
        /// Palm ring is 350, normal ring is 100, divided by DPI/100. Example: 100 at 96 DPI becomes
        /// about 104.2, and at 192 DPI about 52.1.
        /// </summary>
        private void SizeEraserCursor()
        {
            if (!_eraserIsOn)
            {
                return;
            }

            double size = _usePalmEraserSize ? 350 : 100;
            size /= _currentDpiX;
            _eraser.Width = size;
            _eraser.Height = size;

        }

        private void AddPoint(Point pos)
        {
            timePoints.Enqueue(new TimePoint(pos, sw.ElapsedMilliseconds));
            if (timePoints.Count == 40)
            {
                timePoints.Dequeue();
            }

            var points = timePoints.ToArray(); //save it in array, as queue can't access its elements by index.       
            var head = points[points.Length - 1];
            var tail = points[0];

            long distHoriz = (long)(head.point.X - tail.point.X);
            long distVer = (long)(head.point.Y - tail.point.Y);
            long distanceSquared = (distHoriz * distHoriz) + (distVer * distVer);
            long time = head.time - tail.time;

            double speed = Math.Sqrt(distanceSquared) / time;

            if (double.IsNaN(speed) || double.IsInfinity(speed))
            {
                return;
            }

            double size = Math.Abs(speed * 10);

            if (_inkCanvas.EditingMode == InkCanvasEditingMode.EraseByPoint)
            {
                size += 60;
                size /= _currentDpiX / 96;
                _inkCanvas.EditingMode = InkCanvasEditingMode.GestureOnly;
                _inkCanvas.Cursor = CreateCursor(size, size);
                _inkCanvas.EraserShape = new EllipseStylusShape(size, size);
                _inkCanvas.EditingMode = InkCanvasEditingMode.EraseByPoint;
            }
        }

        private Cursor CreateCursor(double width, double height)
        {
            //Convert 96 dpi point size to current Dpi point size
            var pointWidth = width * _currentDpiX / 96.0;
            var pointHeight = height * _currentDpiY / 96.0;

            var dVisual = new DrawingVisual();
            using (DrawingContext context = dVisual.RenderOpen())
            {
                var pt = new Point(pointWidth / 2, pointHeight / 2);

                context.DrawEllipse(cursorFill, blackPen, pt, pt.X, pt.Y);
                context.Close();
            }

            var bmp = new RenderTargetBitmap((int)pointWidth + 5, (int)pointHeight + 5, 96, 96,
                PixelFormats.Pbgra32);
            bmp.Render(dVisual);

            using (var stream = new MemoryStream())
            {
                /* create an encoder */
                var encoder = new PngBitmapEncoder();

                /* encode the image and store the result to a memory stream */
                encoder.Frames.Add(BitmapFrame.Create(bmp));
                encoder.Save(stream);

                var bmpBytes = stream.ToArray();
                int bmpOffset = bmpBytes.GetLength(0);
                using (var outputStream = new MemoryStream())
                {
                    /* create a .cur file header */
                    outputStream.Write(BitConverter.GetBytes((short)0), 0, 2);
                    outputStream.Write(BitConverter.GetBytes((short)2), 0, 2);
                    outputStream.Write(BitConverter.GetBytes((short)1), 0, 2);
                    outputStream.WriteByte(32);
                    outputStream.WriteByte(32);
                    outputStream.WriteByte(0);
                    outputStream.WriteByte(0);
                    outputStream.Write(BitConverter.GetBytes((short)(width / 2)), 0, 2);
                    outputStream.Write(BitConverter.GetBytes((short)(height / 2)), 0, 2);
                    outputStream.Write(BitConverter.GetBytes(bmpOffset), 0, 4);
                    outputStream.Write(BitConverter.GetBytes(22), 0, 4);

                    /* attach the PNG data */
                    outputStream.Write(bmpBytes, 0, bmpOffset);

                    /* reset the stream pointer to the beginning */
                    outputStream.Seek(0, SeekOrigin.Begin);

                    return new Cursor(outputStream); //a Cursor
                }
            }
        }

        public Rect GetInkBounds()
        {
            return _inkCanvas.Strokes.GetBounds();
        }

        /// <summary>
        /// Pauses drawing and hands input to manipulation. The current tool is kept so that
        /// EnableInput can restore it later.
        /// </summary>
        public void CancelInput()
        {
            _inkCanvas.IsManipulationEnabled = true;
            _inkCanvas.EditingMode = InkCanvasEditingMode.None;
            _lastDrawingTool = CurrentDrawingTool;
            CurrentDrawingTool = DrawingTool.None;
            _eraser.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Restores the tool saved by CancelInput, using the values currently in CurrentSettings.
        /// If input was never cancelled, the stored tool is None and nothing is turned on.
        /// </summary>
        public void EnableInput()
        {
            _inkCanvas.IsManipulationEnabled = false;
            CurrentDrawingTool = _lastDrawingTool;

            switch (CurrentDrawingTool)
            {
                case DrawingTool.Pen:
                    SetPenAttributes(CurrentSettings.PenColor, CurrentSettings.PenSize);
                    break;
                case DrawingTool.Shape:
                    SetShapeDrawing(CurrentSettings.Shape, CurrentSettings.ShapeSize,
                        CurrentSettings.ShapeColor);
                    break;
                case DrawingTool.Highlighter:
                    SetHighlighterAttributes(CurrentSettings.HighlighterColor,
                        CurrentSettings.HighlighterSizeWidth, CurrentSettings.HighlighterSizeHeight);
                    break;
                case DrawingTool.Eraser:
                    SetEraserOn(CurrentSettings.EraserType);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only clears the eraser flags and hides the ring. The editing mode and cursor are left as
        /// they are; SetToPreviousMode restores those.
        /// </summary>
        public void SetEraserOff()
        {
            _isPalmEraserEnabled = false;
            _eraserIsOn = false;
            _eraser.Visibility = Visibility.Hidden;
        }

        public void HideEraser()
        {
            _eraser.Visibility = Visibility.Hidden;
        }
    }
}
