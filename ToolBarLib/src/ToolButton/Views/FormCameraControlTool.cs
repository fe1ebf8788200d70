using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using CameraDevice;
using SlidePlusCore.Utility;
using ToolBarLib.utils;
using Image = System.Windows.Controls.Image;

namespace ToolBarLib.ToolButton.Views
{
    /// <summary>
    /// The camera window: fills the work area with the current camera's picture, cut to the current zoom rectangle,
    /// and opens its CameraToolbar once it has a native handle. The cameras are the ones ConfigUtility keeps.
    /// </summary>
    public class FormCameraControlTool : Window
    {
        private readonly Image _image = new Image();
        private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
        private FrameSource _camera;
        private int _cameraIndex;
        private Rectangle _frame;
        private CameraRectangle _view;

        public FormCameraControlTool()
        {
            var area = SystemParameters.WorkArea;
            Left = area.Left;
            Top = area.Top;
            Width = area.Width;
            Height = area.Height;
            Content = _image;
            _camera = new FrameSource(CameraName);
            ResetZoom();
            _timer.Tick += (s, e) => ShowFrame();
            Loaded += (s, e) => { _timer.Start(); new CameraToolbar(this) { Owner = this }.Show(); };
            Closed += (s, e) => _timer.Stop();
        }

        public int CameraCount => ConfigUtility.GetUserCameraList().Count;

        private string CameraName => CameraCount > 0 ? ConfigUtility.GetUserCameraList()[_cameraIndex] : "Camera";

        /// <summary>Switches to the next camera of the list, after the last back to the first.</summary>
        public void ChangeSource()
        {
            _cameraIndex = (_cameraIndex + 1) % Math.Max(1, CameraCount);
            _camera = new FrameSource(CameraName);
        }

        /// <summary>
        /// Narrows the view by step percent of the frame about its centre: level 10 shows the middle 90%. Returns the
        /// new rectangle, or null when the level would reach 100 and nothing would be left to show.
        /// </summary>
        public CameraRectangle ZoomIn(int step, bool refresh)
        {
            var level = _view.ZoomLevel + step;
            if (level >= 100) return null;
            float w = _frame.Width * (100 - level) / 100, h = _frame.Height * (100 - level) / 100;
            float left = (_frame.Width - w) / 2, top = (_frame.Height - h) / 2;
            _view = new CameraRectangle
            {
                ZoomLeft = left, ZoomTop = top, ZoomRight = left + w, ZoomBottom = top + h, ZoomLevel = level,
                Rectangle = Rectangle.Round(new RectangleF(left, top, w, h))
            };
            if (refresh) ShowFrame();
            return _view;
        }

        public void ZoomOut(CameraRectangle rect) => _view = rect;

        public void ResetZoom()
        {
            using (var frame = _camera.GetFrame()) _frame = new Rectangle(0, 0, frame.Width, frame.Height);
            _view = new CameraRectangle { ZoomRight = _frame.Width, ZoomBottom = _frame.Height, Rectangle = _frame };
        }

        /// <summary>Saves what the window shows as a PNG in the Pictures folder and returns its path.</summary>
        public string CaptureImage()
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), "Camera_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".png");
            using (var view = GetView()) view.Save(path, ImageFormat.Png);
            return path;
        }

        private Bitmap GetView()
        {
            using (var frame = _camera.GetFrame()) return frame.Clone(_view.Rectangle, frame.PixelFormat);
        }

        private void ShowFrame()
        {
            using (var view = GetView()) _image.Source = view.ToBitmapSource(false);
        }
    }
}
