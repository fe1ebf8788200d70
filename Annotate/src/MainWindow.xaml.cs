using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DrawingLib;
using WhiteboardControl;

namespace Annotate
{
   /// <summary>
   /// The transparent overlay over the whole virtual screen that the toolbar draws on. While the
   /// whiteboard shows, the tool settings go to the whiteboard's DrawingManager instead.
   /// </summary>
   public partial class MainWindow : Window
   {
      private readonly Window _whiteboardWindow;
      private bool _isShowingWhiteboard;
      private Brush _previousBackground;

      public DrawingManager DrawingManager { get; } = new DrawingManager();

      /// <summary>
      /// The whiteboard's own toolbar stays hidden: the pie menu picks its tools, and the
      /// toolbar window's minimal WbToolBar its backgrounds and pan/zoom.
      /// </summary>
      public WbControl WbControl { get; } = new WbControl {HideToolbar = true};

      private DrawingManager CurrentDrawingManager => _isShowingWhiteboard ? WbControl.DrawingManager : DrawingManager;

      private ToolbarWindow Toolbar => OwnedWindows.OfType<ToolbarWindow>().FirstOrDefault();

      private IntPtr Handle => new WindowInteropHelper(this).Handle;

      public MainWindow()
      {
         InitializeComponent();

         Left = SystemParameters.VirtualScreenLeft;
         Top = SystemParameters.VirtualScreenTop;
         Width = inkCanvas.Width = SystemParameters.VirtualScreenWidth;
         Height = inkCanvas.Height = SystemParameters.VirtualScreenHeight;

         MakeTransparentBackground();
         DrawingManager.SetInkCanvas(inkCanvas);

         WbControl.PanZoomModeChanged = isOn => Toolbar?.PanZoomChanged(isOn);
         _whiteboardWindow = new Window
                             {
                                Content = WbControl,
                                WindowStyle = WindowStyle.None,
                                ResizeMode = ResizeMode.NoResize,
                                ShowInTaskbar = false,
                                Topmost = true
                             };
      }

      public void UpdatePenSettings()
      {
         CurrentDrawingManager.SetPenAttributes(CurrentSettings.PenColor, CurrentSettings.PenSize);
      }

      public void UpdateHighlighterSettings()
      {
         CurrentDrawingManager.SetHighlighterAttributes(CurrentSettings.HighlighterColor, CurrentSettings.HighlighterSizeWidth,
            CurrentSettings.HighlighterSizeHeight);
      }

      public void UpdateShapeSettings()
      {
         CurrentDrawingManager.SetShapeDrawing(CurrentSettings.Shape, CurrentSettings.ShapeSize, CurrentSettings.ShapeColor);
      }

      public void SetEraserOn()
      {
         CurrentDrawingManager.SetEraserOn(CurrentSettings.EraserType);
      }

      public void SetEraserOff()
      {
         CurrentDrawingManager.SetEraserOff();
      }

      public void EraseAll()
      {
         CurrentDrawingManager.EraseAll();
      }

      public void Undo()
      {
         CurrentDrawingManager.Undo();
      }

      public void Redo()
      {
         CurrentDrawingManager.Redo();
      }

      public void EnableInputPassThrough()
      {
         Win32.SetWindowExTransparent(Handle);
      }

      public void DisableInputPassThrough()
      {
         Win32.RemoveWindowExTransparent(Handle);
      }

      /// <summary>
      /// A layered window lets input through where it is fully transparent, so the canvas gets a
      /// background that looks clear but, at CurrentSettings.BackgroundOpacity, still catches
      /// input wherever the window does not pass it through.
      /// </summary>
      public void MakeTransparentBackground()
      {
         _previousBackground = MainCanvas.Background;
         MainCanvas.Background = new SolidColorBrush(Colors.White) {Opacity = CurrentSettings.BackgroundOpacity};
      }

      public void MakePreviousBackground()
      {
         if (_previousBackground != null)
         {
            MainCanvas.Background = _previousBackground;
         }
      }

      public void SendKeyToApplicationBelow(KeyEventArgs e)
      {
         var key = e.Key == Key.System ? e.SystemKey : e.Key;
         Win32.SendKeyToWindowBelow(Handle, (byte) KeyInterop.VirtualKeyFromKey(key));
      }

      public void ShutDown()
      {
         Application.Current.Shutdown();
      }

      public void SwapWhiteBoardVisibility(bool show)
      {
         if (show)
         {
            ShowWhiteBoard();
         }
         else
         {
            HideWhiteBoard();
         }
      }

      public void ShowWhiteBoard()
      {
         _isShowingWhiteboard = true;
         PlaceWhiteboard();
         _whiteboardWindow.Show();
      }

      public void HideWhiteBoard()
      {
         _isShowingWhiteboard = false;
         _whiteboardWindow.Hide();
      }

      /// <summary>
      /// The whiteboard fills the working area of the toolbar's screen on the side of the toolbar
      /// with more room. The screen's pixels are turned into WPF units.
      /// </summary>
      public void PlaceWhiteboard()
      {
         var toolbar = Toolbar;
         var workingArea = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(toolbar).Handle).WorkingArea;
         var fromDevice = PresentationSource.FromVisual(toolbar).CompositionTarget.TransformFromDevice;
         var area = new Rect(fromDevice.Transform(new Point(workingArea.Left, workingArea.Top)),
            fromDevice.Transform(new Point(workingArea.Right, workingArea.Bottom)));
         var toolbarRight = toolbar.Left + toolbar.ActualWidth;
         var onRight = area.Right - toolbarRight >= toolbar.Left - area.Left;

         _whiteboardWindow.Left = onRight ? toolbarRight : area.Left;
         _whiteboardWindow.Top = area.Top;
         _whiteboardWindow.Width = onRight ? area.Right - toolbarRight : toolbar.Left - area.Left;
         _whiteboardWindow.Height = area.Height;
      }

      /// <summary>
      /// False when the whiteboard has no ink or the file can't be written.
      /// </summary>
      public bool SaveWhiteBoardToFile(string path)
      {
         var image = WbControl.GetCanvasAsImage();

         if (image == null)
         {
            return false;
         }

         try
         {
            using (var file = File.Create(path))
            {
               var encoder = new PngBitmapEncoder();
               encoder.Frames.Add(BitmapFrame.Create(image));
               encoder.Save(file);
            }
         }
         catch (Exception)
         {
            return false;
         }

         return true;
      }

      /// <summary>
      /// Both whiteboard toolbars let go of their selection, pan/zoom included.
      /// </summary>
      public void DeSelectAllWbToolbar()
      {
         WbControl.DeSelectAll();
         Toolbar?.wbToolBar.DeselectAll();
      }

      public void SetWhiteboardBackground(string name)
      {
         WbControl.SetBackground(name);
      }

      public void TouchZoomSelected(string name)
      {
         WbControl.TouchZoomSelected(name);
      }
   }
}
