using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DrawingLib;

namespace WhiteboardControl
{
    public partial class WbControl : UserControl
    {
        public bool HideToolbar { get; set; }

        MatrixTransform lastMatrixTransform;

        DrawingTool _lastSelectedDrawingTool;

        Point _lastPoint;

        bool _isPanning;

        double _lastDx;

        double _lastDy;

        Point _canvasLimit=new Point(0,0);

        private DrawingManager _drawingManager = new DrawingManager();

        public delegate void ImageSavedDelegate(BitmapSource image);

        public event ImageSavedDelegate OnImageSaved;


        bool _inZoomMode = false;

        private double minScale = 0.5;

        /// <summary>
        /// Raised when the pan/zoom mode is toggled,
        /// true = pan/zoom mode on, drawing input cancelled,
        /// false = drawing input enabled again
        /// </summary>
        public Action<bool> PanZoomModeChanged;
        /// <summary>
        /// The canvas is bound to the manager before the first settings are pushed. A manager
        /// assigned later through the DrawingManager setter is not bound to the canvas by this
        /// class.
        /// </summary>
        public WbControl()
        {
            InitializeComponent();
            DrawingManager.SetInkCanvas(Whiteboard);
            UpdatePenSettings();
        }

        private void CenterCanvas()
        {
            CalculateCanvasLimit();
            Canvas.SetLeft(Whiteboard, _canvasLimit.X);
            Canvas.SetTop(Whiteboard, _canvasLimit.Y);
        }

        /// <summary>
        /// Offset that centres the board in the container. It is negative when the board is larger,
        /// for example (800 - 1600) / 2 = -400. It uses the board's explicit Width/Height, so if
        /// those are unset (NaN) the result is NaN.
        /// </summary>
        private void CalculateCanvasLimit()
        {
            double c_Whiteboard_width = Whiteboard.Width;
            double c_Whiteboard_height = Whiteboard.Height;
            double c_Canvasgrid_width = CanvasContainer.ActualWidth;
            double c_Canvasgrid_height = CanvasContainer.ActualHeight;

            
            double X = (c_Canvasgrid_width - c_Whiteboard_width) / 2;
            double Y = (c_Canvasgrid_height - c_Whiteboard_height) / 2;
         
            _canvasLimit.X = X;
            _canvasLimit.Y = Y;
        }

        /// <summary>
        /// Pushes the settings of the current tool to the manager. Any active tool turns touch
        /// manipulation off so touch input draws ink instead of panning.
        /// </summary>
        private void UpdatePenSettings()
        {
            if (DrawingManager.CurrentDrawingTool == DrawingTool.Pen)
            {
                DrawingManager.SetPenAttributes(CurrentSettings.PenColor, CurrentSettings.PenSize);
            }
            else if (DrawingManager.CurrentDrawingTool == DrawingTool.Shape)
            {
                DrawingManager.SetShapeDrawing(CurrentSettings.Shape, CurrentSettings.ShapeSize, CurrentSettings.ShapeColor);
            }
            else if (DrawingManager.CurrentDrawingTool == DrawingTool.Highlighter)
            {
                DrawingManager.SetHighlighterAttributes(CurrentSettings.HighlighterColor, CurrentSettings.HighlighterSizeWidth, CurrentSettings.HighlighterSizeHeight);
            }

            if (DrawingManager.CurrentDrawingTool != DrawingTool.None)
            {
                Whiteboard.IsManipulationEnabled = false;
            }
        }

        #region Events

        /// <summary>
        /// Picking a colour while in pan mode (tool None) returns to the last drawing tool before
        /// the settings are applied.
        /// </summary>
        private void SetShapeColor(string c)
        {
            CurrentSettings.ShapeColor = ColorDef.Get(c);

            if (DrawingManager.CurrentDrawingTool == DrawingTool.None)
                DrawingManager.CurrentDrawingTool = _lastSelectedDrawingTool;

            UpdatePenSettings();
        }

        private void SetPenColor(string c)
        {
            CurrentSettings.PenColor = ColorDef.Get(c);
            if (DrawingManager.CurrentDrawingTool == DrawingTool.None)
                DrawingManager.CurrentDrawingTool = _lastSelectedDrawingTool;

            UpdatePenSettings();
        }

        private void SetHlColor(string c)
        {
            CurrentSettings.HighlighterColor = ColorDef.Get(c);

            if (DrawingManager.CurrentDrawingTool == DrawingTool.None)
                DrawingManager.CurrentDrawingTool = _lastSelectedDrawingTool;

            UpdatePenSettings();
        }
        private void FixDisplay()
        {
            VerticalAlignment = VerticalAlignment.Stretch;
            HorizontalAlignment = HorizontalAlignment.Stretch;
            InvalidateMeasure();
        }
        private void SelectHighlighter()
        {
            _lastSelectedDrawingTool = DrawingTool.Highlighter;
            DrawingManager.SetHighlighterAttributes(CurrentSettings.HighlighterColor, CurrentSettings.HighlighterSizeWidth, CurrentSettings.HighlighterSizeHeight);
        }

        private void SelectEraser()
        {
            DrawingManager.SetEraserOn(CurrentSettings.EraserType);
        }

        private void DoUndo()
        {
            DrawingManager.Undo();
        }

        private void DoRedo()
        {
            DrawingManager.Redo();
        }

        private void SetPenSize(int penSize)
        {
            CurrentSettings.PenSize = penSize;
            UpdatePenSettings();
        }

        /// <summary>
        /// Toggles pan/zoom mode. On entry, shape drawing and the eraser are turned off before
        /// input is cancelled, and listeners are told the new state.
        /// </summary>
        private void SelectTouchMode()
        {
            _inZoomMode = !_inZoomMode;
            if (_inZoomMode)
            {
                DrawingManager.DisableShapeDrawing();
                DrawingManager.HideEraser();
                DrawingManager.CancelInput();
            }
            else
            {
                DrawingManager.EnableInput();
            }

            PanZoomModeChanged?.Invoke(_inZoomMode);
        }

        #endregion

        #region Zoom & Translate code

        /// <summary>
        /// Applies a touch pan/pinch step to the board. The matrix is snapshotted first so
        /// KeepInBounds can roll back a step that would expose the container behind the board.
        /// </summary>
        private void Whiteboard_OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            var element = e.Source as FrameworkElement;
            

            if (element != null)
            {
               
                var manipulation = e.DeltaManipulation;
                var matrix = ((MatrixTransform) element.RenderTransform).Matrix;
                lastMatrixTransform=new MatrixTransform(matrix);
                // The origin arrives in container coordinates. It is mapped into the board's
                // untransformed space and then through the current matrix, because ScaleAt appends
                // the scale and so needs its centre in already-transformed coordinates.
                var origin = ((FrameworkElement)e.ManipulationContainer).TranslatePoint(e.ManipulationOrigin, Whiteboard);
                var scaleCenter = matrix.Transform(origin);
                matrix.ScaleAt(manipulation.Scale.X, manipulation.Scale.Y, scaleCenter.X, scaleCenter.Y);
                matrix.Translate(e.DeltaManipulation.Translation.X, e.DeltaManipulation.Translation.Y);
                ((MatrixTransform) element.RenderTransform).Matrix = matrix;
                KeepInBounds(matrix);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Check for conditions that would take the view outside of the view port
        /// If the transform would lead to it happening, take it off
        /// </summary>
        private void KeepInBounds(Matrix matrix)
        {

            if (!IsWithinBounds(Whiteboard, CanvasContainer))
            {
                
                Whiteboard.RenderTransform = lastMatrixTransform;
                return;
            }

            // Only the vertical scale is checked. Wheel and fit always scale both axes equally.
            if (matrix.M22 < minScale) // minimum zoom allowed
            {
                Whiteboard.RenderTransform = lastMatrixTransform;
            }

            


        }

        /// <summary>
        /// Returns null when there is no ink. The strokes are cloned so the export canvas never
        /// shares the live collection. ExportCanvas has no render transform, so the image does not
        /// depend on the current pan or zoom.
        /// </summary>
        public BitmapImage GetCanvasAsImage()
        {
            var strokes = Whiteboard.Strokes.Clone();
            if (strokes.Count == 0) return null;

            ExportCanvas.Background = Whiteboard.Background;
            // ExportCanvas is shown only while the converter runs and is collapsed again afterwards.
            ExportCanvas.Visibility = Visibility.Visible;
            CanvasContainer.InvalidateVisual();
            ExportCanvas.Strokes = strokes;

            var converter = new CanvasToImageConverter(ExportCanvas);
            var image = converter.Convert();
           
            ExportCanvas.Visibility = Visibility.Collapsed;
            
            return image;
        }

        private void DoSaveImage()
        {
            
            var image = GetCanvasAsImage();
            if (image == null) return;

            
            OnImageSaved?.Invoke(image);
        }

        private void DoClearAll()
        {
            DrawingManager.EraseAll();
        }

        private void SelectPen()
        {
            DrawingManager.CurrentDrawingTool = DrawingTool.Pen;
            _lastSelectedDrawingTool = DrawingTool.Pen;
            UpdatePenSettings();
        }

        /// <summary>
        /// Both canvases get the same brush so exported images match the screen. An unknown name
        /// leaves the background unchanged. FindResource throws when a key cannot be found.
        /// </summary>
        private void DoBackgroundChange(string bg)
        {
            if (bg == "bg1")
            {
                Whiteboard.Background = FindResource("ImageBrushBg1") as ImageBrush;
                ExportCanvas.Background = FindResource("ImageBrushBg1") as ImageBrush;
            }

            else
            if (bg == "bg2")
            {
                Whiteboard.Background = FindResource("ImageBrushBg2") as ImageBrush;
                ExportCanvas.Background = FindResource("ImageBrushBg2") as ImageBrush;
            }
            else
            if (bg == "bg3")
            {
                Whiteboard.Background = FindResource("ImageBrushBg3") as ImageBrush;
                ExportCanvas.Background = FindResource("ImageBrushBg3") as ImageBrush;
            }
            else
            if (bg == "bg4")
            {
                Whiteboard.Background = FindResource("ImageBrushBg4") as ImageBrush;
                ExportCanvas.Background = FindResource("ImageBrushBg4") as ImageBrush;
            }

           
        }

        private void SelectShape(string name)
        {
            _lastSelectedDrawingTool = DrawingTool.Shape;
            Whiteboard.IsManipulationEnabled = false;
            switch (name)
            {
                case "arrow":
                    CurrentSettings.Shape = ShapeType.Arrow;
                    break;
                case "line":
                    CurrentSettings.Shape =  ShapeType.Line;
                    break;
                case "ellipse":
                    CurrentSettings.Shape = ShapeType.Ellipse;
                    break;
                case "rectangle":
                    CurrentSettings.Shape = ShapeType.Rectangle;
                    break;

            }

            DrawingManager.SetShapeDrawing(CurrentSettings.Shape, CurrentSettings.ShapeSize, CurrentSettings.ShapeColor);
        }
        /// <summary>
        /// True only when the board's transformed rectangle fully covers the container, so no gap
        /// is ever shown around the board. Edges that touch count as within.
        /// </summary>
        private bool IsWithinBounds(FrameworkElement element, FrameworkElement container)
        {
            var transformBounds = element.TransformToVisual(container)
                                         .TransformBounds(new Rect(new Point(0, 0), element.RenderSize));
            var ccRect = new Rect(0, 0, container.ActualWidth, container.ActualHeight);



            if (ccRect.Left < transformBounds.Left ||
                ccRect.Right > transformBounds.Right ||
                ccRect.Top < transformBounds.Top ||
                ccRect.Bottom > transformBounds.Bottom)
            {
                return false;
            }


            return true;
        }
        /// <summary>
        /// Resets zoom and recentres, then moves the ink centre to the board centre and shrinks it
        /// to fit. Does nothing when there is no ink.
        /// </summary>
        private void FitInkToView()
        {
            var inkRect = DrawingManager.GetInkBounds();
            if (inkRect.IsEmpty)return;
            
            Whiteboard.RenderTransform = new MatrixTransform();
            var matrix = ((MatrixTransform)Whiteboard.RenderTransform).Matrix;

            var container = new Rect(0, 0, CanvasContainer.ActualWidth, CanvasContainer.ActualHeight);
            var boardCenter = new Point(Whiteboard.Width / 2, Whiteboard.Height / 2);
            var inkCenter = new Point(inkRect.Left + (inkRect.Width / 2), inkRect.Top + (inkRect.Height / 2));

            // ZoomReset installs a fresh MatrixTransform. The final matrix is written into that
            // one, not the one created just above.
            ZoomReset();

            matrix.Translate(boardCenter.X - inkCenter.X, boardCenter.Y - inkCenter.Y);

            


            // 90% of the best fit, never enlarged beyond 1 and never below minScale. For example,
            // 800x600 with ink of 400x200 gives min(2, 3) * 0.9 = 1.8, clamped to 1.
            double scaleCoef = Math.Min(container.Width / inkRect.Width, container.Height/ inkRect.Height);

            scaleCoef = scaleCoef * 0.9;
            var conscaleCoef = Math.Max(minScale, Math.Min(1, scaleCoef));
            double scale = 1- (1 - conscaleCoef);

            
            
            matrix.Transform(inkCenter);
            // Prepending scales about inkCenter in local space before the translation, so the ink
            // centre still lands on the board centre.
            matrix.ScaleAtPrepend(scale, scale, inkCenter.X, inkCenter.Y);

            ((MatrixTransform)Whiteboard.RenderTransform).Matrix = matrix;
            
        }

        private void ShiftBackToPosition()
        {
            var inkBounds = (Whiteboard.TransformToVisual(CanvasContainer)
                                      .TransformBounds(new Rect(new Point(0, 0), Whiteboard.RenderSize)));
            var matrix = ((MatrixTransform)Whiteboard.RenderTransform).Matrix;
            

            double moveX = 0;
            double moveY = 0;

            if (matrix.OffsetX > Math.Abs(_canvasLimit.X))
            {

                moveX = -(matrix.OffsetX - Math.Abs(_canvasLimit.X));
            }
            else if (matrix.OffsetX < Math.Abs(_canvasLimit.X))
            {

                moveX = -(matrix.OffsetX - Math.Abs(_canvasLimit.X));
            }

            if (moveX != 0 || moveY != 0)
            {
                matrix.Translate(moveX, moveY);
                ((MatrixTransform)Whiteboard.RenderTransform).Matrix = matrix;
            }
        }



        /// <summary>
        /// Deltas are measured against the fixed container rather than the board itself, which
        /// moves as it is transformed.
        /// </summary>
        private void Whiteboard_OnManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            e.ManipulationContainer = CanvasContainer;
        }

        private void ZoomReset()
        {
            Whiteboard.RenderTransform = new MatrixTransform();
           CenterCanvas();
        }

        private void ButtonZoomFit_OnClick(object sender, RoutedEventArgs e)
        {
            FitInkToView();
        }

        /// <summary>
        /// HideToolbar is read only here, so it must be set before the control loads.
        /// </summary>
        private void WbControl_OnLoaded(object sender, RoutedEventArgs e)
        {
            CenterCanvas();
            
            if (HideToolbar)
            {
                WhiteBoardToolBar.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The smallest scale at which the board still covers the container. For example, a
        /// container of 800x600 and a board of 1600x1000 give max(0.5, 0.6) = 0.6.
        /// </summary>
        private void CalcMinScale()
        {
            minScale = Math.Max(CanvasContainer.ActualWidth / Whiteboard.Width, CanvasContainer.ActualHeight / Whiteboard.Height);
        }

        private void WbControl_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            CalculateCanvasLimit();
            CalcMinScale();
        }

        /// <summary>
        /// Runs once the board has a size: minScale is computed first, then the view is reset, and
        /// the pen becomes the starting tool.
        /// </summary>
        private void Whiteboard_OnLoaded(object sender, RoutedEventArgs e)
        {
            CalcMinScale();
            ZoomReset();
            DrawingManager.CurrentDrawingTool = DrawingTool.Pen;
            UpdatePenSettings();
            ExportCanvas.Visibility = Visibility.Hidden;
        }

        private void Whiteboard_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The wheel zooms only in pan/zoom mode. With a drawing tool active, the wheel is left
            // to the canvas.
            if (DrawingManager.CurrentDrawingTool != DrawingTool.None) return;

            // Steps are not inverses: one notch in and one out leaves 1.2 * 0.8 = 0.96 of the
            // starting scale.
            var zoom = e.Delta > 0 ? 1.2 : 0.8;
            var element = Whiteboard;
            var matrix = ((MatrixTransform)element.RenderTransform).Matrix;
            lastMatrixTransform = new MatrixTransform(matrix);
            var scalePoint = e.GetPosition(Whiteboard);
            matrix.Transform(scalePoint);
            // The position is in board-local coordinates, which is what a prepended scale needs as
            // its centre.
            matrix.ScaleAtPrepend(zoom, zoom, scalePoint.X, scalePoint.Y);
           
            ((MatrixTransform)element.RenderTransform).Matrix = matrix;
            

            KeepInBounds(matrix);


        }

        private void Whiteboard_OnManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            
        }

        /// <summary>
        /// Preview events run before the InkCanvas handles the press. Panning starts only when no
        /// drawing tool is selected.
        /// </summary>
        private void Whiteboard_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            
            WhiteBoardToolBar.MousePressedOnCanvas();
            if (DrawingManager.CurrentDrawingTool == DrawingTool.None)
            {
                _lastPoint = e.GetPosition(CanvasContainer);
                _isPanning = true;
            }
        }

        private void Whiteboard_OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_isPanning)
            {

                var p = e.GetPosition(CanvasContainer);
                var dx = p.X - _lastPoint.X;
                var dy = p.Y -_lastPoint.Y;

                // A move that exactly reverses the previous one, for example (-3, 2) after (3,
                // -2), is not applied. It still becomes the new reference for the next move.
                if (dx * -1 == _lastDx && dy * -1 == _lastDy)
                {
                    _lastDx = dx;
                    _lastDy = dy;
                    _lastPoint = p;
                    return;
                }
                
                

                var element = Whiteboard;
                var matrix = ((MatrixTransform)element.RenderTransform).Matrix;
                lastMatrixTransform = new MatrixTransform(matrix);
                matrix.Translate(dx,dy);
                ((MatrixTransform)element.RenderTransform).Matrix = matrix;
                _lastDx = dx;
                _lastDy = dy;
                // The reference point advances before the bounds check, so a blocked move is
                // dropped rather than retried on the next event.
                _lastPoint = p;

                if (!IsWithinBounds(Whiteboard, CanvasContainer))
                {
                     Whiteboard.RenderTransform = lastMatrixTransform;
                    return;
                }

               
               

            }
        }

        /// <summary>
        /// Releasing any mouse button ends panning.
        /// </summary>
        private void Whiteboard_OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            _isPanning = false;
        }
        #endregion

        #region MouseDown and Up

        private void WbToolBar_OnOnToolSelected(string tool)
        {
            if (tool != "clear") DrawingManager.SetEraserOff();
            switch (tool)
            {
                case "pen":
                    SelectPen();
                    break;

                case "highlighter":
                    SelectHighlighter();
                    break;

                case "line":
                case "arrow":
                case "ellipse":
                case "rectangle":
                    SelectShape(tool);
                    break;
                case "eraser":
                    SelectEraser();
                    break;


                case "clear":
                    DoClearAll();
                    break;

                    

            }

        }

        
        

        private void WbToolBar_OnOnPenColorSelected(string name)
        {
            SetPenColor(name);
        }

        private void WhiteBoardToolBar_OnOnShapeColorSelected(string action)
        {
            SetShapeColor(action);
        }

        private void WbToolBar_OnOnHlColorSelected(string name)
        {
            SetHlColor(name);
        }

        private void WbToolBar_OnOnUndoSelected(string undo)
        {
            switch (undo)
            {
                case "undo":
                    DoUndo();
                    break;
                case "redo":
                    DoRedo();
                    break;

            }

        }

        /// <summary>
        /// Toolbar levels 1/2/3 map to pen widths 1/3/5. Any other value keeps the current size.
        /// </summary>
        private void WbToolBar_OnOnPenSizeSelected(string sz)
        {
            switch (sz)
            {
                case "1":
                    CurrentSettings.PenSize = 1;
                    break;
                case "2":
                    CurrentSettings.PenSize = 3;
                    break;
                case "3":
                    CurrentSettings.PenSize = 5;
                    break;

            }

            UpdatePenSettings();
        }

        /// <summary>
        /// Toolbar levels 1/2/3 map to shape widths 3/6/9. Any other value keeps the current size.
        /// </summary>
        private void WhiteBoardToolBar_OnOnShapeSizeSelected(string sz)
        {
            switch (sz)
            {
                case "1":
                    CurrentSettings.ShapeSize = 3;
                    break;
                case "2":
                    CurrentSettings.ShapeSize = 6;
                    break;
                case "3":
                    CurrentSettings.ShapeSize = 9;
                    break;
            }

            UpdatePenSettings();
        }
        private string _whiteboardBackground;
        public string WhiteboardBackground { get { return _whiteboardBackground; } set { _whiteboardBackground = value; } }

        private void WbToolBar_OnOnBackgroundSelected(string bg)
        {
            WhiteboardBackground = bg;
            DoBackgroundChange(bg);
        }
        #endregion

        /// <summary>
        /// The drawing manager that is in context. Contains DrawingTool and other settings;
        /// Properties from this object are passed to the InkCanvas attribute-level
        /// </summary>
        public DrawingManager DrawingManager
        {
            get { return _drawingManager; }
            set { _drawingManager = value; }
        }

      
        public void TouchZoomSelected(string name)
        {
            switch (name)
            {
                case "zoom_fit":

                    FitInkToView();
                    break;

                case "reset_zoom":

                    ZoomReset();
                    break;

                case "zoom_mode":

                    SelectTouchMode();
                    break;

            }
        }
        private void WbToolBar_OnOnTouchZoomSelected(string name)
        {
            TouchZoomSelected(name);
        }

        /// <summary>
        /// The button is disabled while the image is produced and raised, so a second click cannot
        /// start a second save.
        /// </summary>
        private void WhiteBoardToolBar_OnOnSaveAsSlide(string action)
        {
            WhiteBoardToolBar.EnableSaveAsSlide(false);
            DoSaveImage();
            WhiteBoardToolBar.EnableSaveAsSlide(true);
        }
        /// <summary>
        /// Returns the live collection, so any change made through it changes the board.
        /// </summary>
        public StrokeCollection GetInk()
        {
            return Whiteboard.Strokes;
        }

        public void SetButtonSize(int h, int w)
        {
            WhiteBoardToolBar.SetButtonSize(h, w);
        }

        /// <summary>
        /// Cloned so later drawing on the board does not alter the caller's collection.
        /// </summary>
        public void SetInk(StrokeCollection currentStrokes)
        {
            Whiteboard.Strokes = currentStrokes.Clone();
        }

        public void SetBackground(string background)
        {
            WhiteboardBackground = background;
            DoBackgroundChange(background);
        }

        /// <summary>
        /// Only the flag is cleared. Input is not re-enabled and PanZoomModeChanged is not raised,
        /// so the next zoom_mode toggle enters pan/zoom mode.
        /// </summary>
        public void DeSelectAll()
        {
            WhiteBoardToolBar.DeselectAll();
            _inZoomMode = false;
        }
    }
}
