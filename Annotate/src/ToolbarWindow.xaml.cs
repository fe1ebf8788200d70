using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using Annotate.QRCode;
using DrawingLib;
using Microsoft.Win32;
using PieInTheSky;
using QrShareLib.QRCode;
using UpdateLib.Updater;
using WhiteboardControl;
using Point = System.Windows.Point;
using Thickness = System.Windows.Thickness;
using Window = System.Windows.Window;
using Image = System.Windows.Controls.Image;

namespace Annotate
{
   /// <summary>
   /// Interaction logic for ToolbarWindow.xaml
   /// </summary>
   public partial class ToolbarWindow : Window
   {
      #region PrivateFields

      private readonly DispatcherTimer _timer = new DispatcherTimer();

      private WindowInteropHelper _wih;
      private MainWindow mainWindow;

      private SelectedTool _lastSelectedTool;

      private double OuterRadius;
      private double InnerRadius;

      private double SquareSize;

      private double _CenterButtonSize;
      private double _imageSize;
      private bool _buttonClicked;

      private int _menuFontSize;
      private bool _isSingleClick;

      private double _lastX;
      private double _lastY;
      private bool _isMoving;
      private bool _moved;

      private bool _returnToDrawing = false;
      private bool _isShowingWhiteboard = false;
      private StrokeCollection _savedInk = null;
      private bool _redisplayWhiteboard;
      private SelectedTool _lastSelectedScreenTool;

      private bool _menuIsVisible = true;

      #endregion PrivateFields

      public ToolbarWindow()
      {
         this.InitializeComponent();

         _timer.Interval = TimeSpan.FromSeconds(0.2);
         _timer.Tick += Timer_Tick;

         _wih = new WindowInteropHelper(this);

         wbToolBar.SetButtonSize(40,40);
      }

      /// <summary>
      /// This is a one-shot 0.2 s tick started by a left press on EllipseCenter. It toggles the
      /// menu only if no drag happened in that time and the pointer is still directly over the
      /// centre. A press that turns into a drag therefore never opens or closes the menu.
      /// </summary>
      private void Timer_Tick(object sender, EventArgs e)
      {
         _timer.Stop();

         if (!_moved)
         {
            if (EllipseCenter.IsMouseDirectlyOver)
            {
               PlayAnimation();
            }
         }

         _moved = false;
      }
 
      private void Window_Loaded(object sender, RoutedEventArgs e)
      {
         mainWindow = Owner as MainWindow;

         // These are start-up defaults: a red pen of size 2, red arrow shapes, and input passing
         // through to the desktop.
         CurrentSettings.PenColor = Colors.Red;
         CurrentSettings.ShapeColor = Colors.Red;
         CurrentSettings.Shape = ShapeType.Arrow;
         CurrentSettings.PenSize = 2;

         mainWindow?.UpdatePenSettings();
         mainWindow?.EnableInputPassThrough();

         GetCurrentSizeSettings();

         // Any press on the drawing canvas, whether touch, stylus or mouse, dismisses the popup
         // menu.
         mainWindow.MainCanvas.PreviewTouchDown += MainCanvas_PreviewTouchDown;
         mainWindow.MainCanvas.PreviewStylusDown += MainCanvas_PreviewStylusDown;
         mainWindow.MainCanvas.PreviewMouseDown += MainCanvas_PreviewMouseDown;
      }

      private void MainCanvas_PreviewMouseDown(object sender, MouseButtonEventArgs e)
      {
         ClosePopup();
      }

      private void MainCanvas_PreviewStylusDown(object sender, StylusDownEventArgs e)
      {
         ClosePopup();
      }

      private void MainCanvas_PreviewTouchDown(object sender, TouchEventArgs e)
      {
         ClosePopup();
      }

      private void GetCurrentSizeSettings()
      {
         // This matches the PieMenu's 350x350 size in the window's markup.
         SquareSize = 350;

         _menuFontSize = 14;
         _CenterButtonSize = EllipseCenter.Width;

         InnerRadius = PieMenuMain.InnerRadius;
         OuterRadius = PieMenuMain.Radius;
         _imageSize = 45;
      }

      /// <summary>
      /// This scales the pie from 0 to 1 over 0.2 s and hides the outline ring shown while the menu
      /// is collapsed.
      /// </summary>
      private void PlayOpenAnimation()
      {
         Storyboard storyboard = FindResource("StartAnimation") as Storyboard;

         storyboard.Begin();

         _menuIsVisible = true;

         EllipseBorder.Visibility = Visibility.Collapsed;
      }

      /// <summary>
      /// This scales the pie to 0 over 0.2 s. The border ring keeps the centre button visible
      /// against the screen.
      /// </summary>
      private void PlayCloseAnimation()
      {
         Storyboard storyboard = FindResource("EndAnimation") as Storyboard;

         storyboard.Begin();

         _menuIsVisible = false;

         EllipseBorder.Visibility = Visibility.Visible;

      }

      private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
      {

      }

      private void CheckWbRedisplay()
      {
      }

      /// <summary>
      /// Unlike the drawing tools, this always disables pass-through and restores the previous
      /// background.
      /// </summary>
      private void ChangeToEraser()
      {
         WbDeselectAll();

         CheckWbRedisplay();

         _lastSelectedTool = SelectedTool.Eraser;

         mainWindow.DisableInputPassThrough();
         mainWindow.MakePreviousBackground();

         mainWindow.SetEraserOn();
      }

      private void ChangeToPen()
      {
         WbDeselectAll();

         CheckWbRedisplay();

         _lastSelectedTool = SelectedTool.Pen;

         mainWindow.SetEraserOff();

         if (!_isShowingWhiteboard)
         {
            mainWindow.DisableInputPassThrough();
         }

         mainWindow.UpdatePenSettings();
      }

      private void ChangeToHighlighter()
      {
         WbDeselectAll();

         CheckWbRedisplay();

         _lastSelectedTool = SelectedTool.Highlighter;

         mainWindow.SetEraserOff();

         if (!_isShowingWhiteboard)
         {
            mainWindow.DisableInputPassThrough();
         }

         mainWindow.UpdateHighlighterSettings();
      }

      private void ChangeToShape()
      {
         CheckWbRedisplay();

         _lastSelectedTool = SelectedTool.Shape;

         mainWindow.SetEraserOff();

         if (!_isShowingWhiteboard)
         {
            mainWindow.DisableInputPassThrough();
         }

         mainWindow.UpdateShapeSettings();
      }

      private void Save()
      {
         var path = GetSaveFilePath();

         if (!string.IsNullOrEmpty(path))
         {
            var result = SaveScreenShot(path);

            if (!result)
            {
               MessageBox.Show("Error saving screen shot.", "Annotate", MessageBoxButton.OK, MessageBoxImage.Error);
            }
         }
      }

      private void SaveQrCode()
      {
         var path = GetQRSaveFilePath();

         if (!string.IsNullOrEmpty(path))
         {
            var result = SaveScreenShot(path);
            if (!result)
            {
               MessageBox.Show("Error saving screen shot.", "Annotate", MessageBoxButton.OK, MessageBoxImage.Error);
               return;
            }

            // The screenshot is uploaded as a PDF built from the saved PNG, not as the image
            // itself.
            string pdfFile;
            using (var image = System.Drawing.Image.FromFile(path))
               pdfFile = PdfUploader.ImageToPdf(path, image);
            var upload = PdfUploader.UploadFile(pdfFile, this);

            // Anything but "ok" counts as a failed upload. upload.url is then appended to the fixed
            // host below, so it must begin with a path.
            if (upload.result != "ok")
            {
               MessageBox.Show(this, "Error uploading image. Please ensure you are connected to the internet.", "error", MessageBoxButton.OK,
                  MessageBoxImage.Error);
               return;
            }

            var dialog = new QrDialog {Owner = this};
            var url = "https://qr.vendor.example" + upload.url;
            var bitmapsource = PdfUploader.GenerateQrCode(url);
            dialog.LoadImage(bitmapsource);
            dialog.SetUrl(url);
            dialog.Show();
         }
      }

      private string GetQRSaveFilePath()
      {
         return ScreenShot.MakeQRPath();
      }

      /// <summary>
      /// Whiteboard content is saved from the whiteboard itself. A screen capture instead needs the
      /// toolbar and cursor out of the picture.
      /// </summary>
      private bool SaveScreenShot(string path)
      {
         bool result;

         if (_isShowingWhiteboard)
         {
            result = mainWindow.SaveWhiteBoardToFile(path);
         }
         else
         {
            WindowState = WindowState.Minimized;

            mainWindow.DrawingManager.HideCursor();
            // This gives the minimize a moment to take effect before the capture. It blocks the UI
            // thread for 250 ms.
            System.Threading.Thread.Sleep(250);
            result = ScreenShot.ScreenShotOfAllMonitors(path);
            mainWindow.DrawingManager.ShowCursor();

            WindowState = WindowState.Normal;
         }

         return result;
      }

      /// <summary>
      /// Clear is an action, not a mode, so the pie's selection is reverted afterwards.
      /// </summary>
      private void Clear()
      {
         mainWindow.EraseAll();
         PieMenuMain.RevertSelection();
      }

      /// <summary>
      /// Pass ignoreSetting = true to enter pass-through without forgetting the drawing tool to
      /// return to.
      /// </summary>
      private void ChangeToCursor(bool ignoreSetting = false)
      {
         _redisplayWhiteboard = _isShowingWhiteboard;
         _isShowingWhiteboard = false;

         if (!ignoreSetting)
         {
            _lastSelectedTool = SelectedTool.Cursor;
         }

         mainWindow.MakeTransparentBackground();
         mainWindow.EnableInputPassThrough();
         PieMenuMain.DeSelectMenuItem("PieMenuItemWhiteBoard");

         CurrentSettings.SetTransparent();
      }

      private void Window_MouseLeave(object sender, MouseEventArgs e)
      {
      }

      private enum SelectedTool
      {
         Cursor,
         Pen,
         Highlighter,
         Shape,
         Eraser
      };

      private string GetSaveFilePath()
      {
         var path = ScreenShot.MakePath();

         var dialog = new SaveFileDialog
                      {
                         FileName = System.IO.Path.GetFileName(path),
                         DefaultExt = ".png",
                         Filter = "PNG Image (.png)|*.png",
                         InitialDirectory = System.IO.Path.GetDirectoryName(path)
                      };

         var result = dialog.ShowDialog();

         if (result == true)
         {
            return dialog.FileName;
         }

         // An empty string means the dialog was cancelled. Callers test with IsNullOrEmpty and do
         // nothing.
         return "";
      }

      /// <summary>
      /// This reads the handle at call time. Before the window's source is initialized,
      /// WindowInteropHelper.Handle is IntPtr.Zero.
      /// </summary>
      public void DisableInputPassThrough()
      {
         var windowHelper = new WindowInteropHelper(this);

         Win32.RemoveWindowExTransparent(windowHelper.Handle);
         this.KeyDown += Window_KeyDown;
      }

      public void EnableInputPassThrough()
      {
         var windowHelper = new WindowInteropHelper(this);

         Win32.SetWindowExTransparent(windowHelper.Handle);

         this.KeyDown -= Window_KeyDown;
      }

      /// <summary>
      /// Keys pressed while the toolbar has focus are forwarded to the application underneath.
      /// </summary>
      private void Window_KeyDown(object sender, KeyEventArgs e)
      {
         mainWindow.SendKeyToApplicationBelow(e);
         System.Threading.Thread.Sleep(50);
      }

      private void ToolbarWindow_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
      {
         _isMoving = false;
      }

      private void ToolbarWindow_OnMouseMove(object sender, MouseEventArgs e)
      {
         if (e.LeftButton != MouseButtonState.Pressed)
         {
            _isMoving = false;
         }

         if (_isMoving)
         {
            // This is set before DragMove so that the pending Timer_Tick sees a drag and does not
            // toggle the menu when the button is released.
            _moved = true;
            var currentPosition = e.GetPosition(mainWindow.MainCanvas);

            // DragMove runs its own loop until the left button is released, so the window has
            // already moved by the next line. It throws if the button is up, which is why
            // _isMoving is cleared above when LeftButton is not pressed.
            DragMove();

            _lastX = currentPosition.X;
            _lastY = currentPosition.Y;

            e.Handled = true;

            CheckMoveWhiteboard();
         }
      }

      private void CheckMoveWhiteboard()
      {
         if (!_isShowingWhiteboard)
         {
            return;
         }

         mainWindow.PlaceWhiteboard();
      }

      private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
      {
         _moved = false;
         _isSingleClick = false;

         if (EllipseCenter.IsMouseDirectlyOver)
         {
            // The second press of a double click stops the timer that the first press started. A
            // double click inside 0.2 s toggles nothing.
            if (e.ClickCount == 2)
            {
               _timer.Stop();
               return;
            }

            _timer.Start();
            _isMoving = true;
         }
      }

      private void ToolbarWindow_OnTouchDown(object sender, TouchEventArgs e)
      {
      }

      private void GridMenuContainer_OnLoaded(object sender, RoutedEventArgs e)
      {
         PieMenuMain.InvalidateVisual();
      }

      /// <summary>
      /// The menu starts visible, so the first call always closes it. Closing records whether to
      /// return to drawing and whether to bring the whiteboard back. It then stashes and clears the
      /// ink and switches to pass-through. Opening replays those saved choices.
      /// </summary>
      private void PlayAnimation()
      {
         if (_menuIsVisible)
         {
            // This is captured while closing and read on the next open. Cursor mode, or an open
            // whiteboard, means no drawing input is restored.
            _returnToDrawing = _lastSelectedTool != SelectedTool.Cursor && !_isShowingWhiteboard;
            _redisplayWhiteboard = _isShowingWhiteboard;
            PlayCloseAnimation();

            if (_redisplayWhiteboard)
            {
               mainWindow.HideWhiteBoard();
            }
         }
         else
         {
            PlayOpenAnimation();
         }

         if (_menuIsVisible)
         {
            if (_returnToDrawing)
            {
               mainWindow.DisableInputPassThrough();
               mainWindow.MakePreviousBackground();
            }

            if (_redisplayWhiteboard)
            {
               _isShowingWhiteboard = true;
               mainWindow.ShowWhiteBoard();
               PieMenuMain.ShowAsSelectedMenuItem("PieMenuItemWhiteBoard");
            }

            ShowInkToUser(true);
         }
         else
         {
            ShowInkToUser(false);
            // ignoreSetting keeps _lastSelectedTool, so the next open can still tell which tool
            // was active. ChangeToCursor also reads _isShowingWhiteboard before clearing it, so
            // _redisplayWhiteboard keeps the value set above.
            ChangeToCursor(true);
         }
      }

      private void ShowInkToUser(bool show)
      {
         if (show)
         {
            // _savedInk is always filled by a close before an open reaches here, because the menu
            // starts visible.
            mainWindow.inkCanvas.Strokes = _savedInk;
         }
         else
         {
            // Clone first: Clear acts on the live collection, and the hidden ink would otherwise
            // be lost.
            _savedInk = mainWindow.inkCanvas.Strokes.Clone();
            mainWindow.inkCanvas.Strokes.Clear();
         }
      }

      private void EllipseCenter_OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
      {
      }

      private void MenuItemQuit_OnClick(object sender, RoutedEventArgs e)
      {
         mainWindow.ShutDown();
      }

      private void EllipseCenter_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
      {
         ClosePopup();
      }

      #region MenuItemActions

      /// <summary>
      /// A missing Tag yields 1. A Tag that is not an integer throws FormatException from
      /// int.Parse.
      /// </summary>
      private int GetTagNumber(object sender)
      {
         var tag = (sender as PieMenuItem).Tag as string;

         if (tag == null)
         {
            return 1;
         }

         return int.Parse(tag);
      }

      /// <summary>
      /// A missing Tag yields 1.0. The pen-size Tags "2", "4" and "8" become sizes 2.0, 4.0 and
      /// 8.0.
      /// </summary>
      private double GetTagDouble(object sender)
      {
         var tag = (sender as PieMenuItem).Tag as string;

         if (tag == null)
         {
            return 1.0;
         }

         return double.Parse(tag);
      }

      private void ShapeColor_Click(object sender, RoutedEventArgs e)
      {
         WbDeselectAll();
         ClosePopup();
         _buttonClicked = true;
         CurrentSettings.ShapeColor = ColorDef.Get((sender as PieMenuItem).TagToString());
         mainWindow.UpdateShapeSettings();
      }

      private void ShapeSize_Click(object sender, RoutedEventArgs e)
      {
         ClosePopup();
         WbDeselectAll();
         // The size is twice the Tag, e.g. Tag "4" gives shape size 8.
         CurrentSettings.ShapeSize = GetTagNumber(sender) * 2;
         mainWindow.UpdateShapeSettings();
      }

      private void PieMenuItemPen_OnClick(object sender, RoutedEventArgs e)
      {
         _buttonClicked = true;
         ChangeToPen();
      }

      private void PenColor_OnClick(object sender, RoutedEventArgs e)
      {
         WbDeselectAll();
         ClosePopup();
         _buttonClicked = true;
         CurrentSettings.PenColor = ColorDef.Get((sender as PieMenuItem).TagToString());
         mainWindow.UpdatePenSettings();
      }

      private void PieMenuItemHl_OnClick(object sender, RoutedEventArgs e)
      {
         ClosePopup();
         _buttonClicked = true;
         ChangeToHighlighter();

         this.InvalidateMeasure();

      }

      private void HlColor_OnClick(object sender, RoutedEventArgs e)
      {
         WbDeselectAll();
         ClosePopup();
         _buttonClicked = true;
         CurrentSettings.HighlighterColor = ColorDef.Get((sender as PieMenuItem).TagToString());
         mainWindow.UpdateHighlighterSettings();
      }

      private void PieMenuItemShape_OnClick(object sender, RoutedEventArgs e)
      {
         ClosePopup();
         _buttonClicked = true;
         ChangeToShape();
      }

      private void ShapeType_Click(object sender, RoutedEventArgs e)
      {
         WbDeselectAll();
         ClosePopup();
         _buttonClicked = true;
         // Tags "1" to "4" map to the ShapeType members with those numeric values (Line to Ellipse).
         CurrentSettings.Shape = (ShapeType) GetTagNumber(sender);
         mainWindow.UpdateShapeSettings();
      }

      private void PieMenuItemSave_OnClick(object sender, RoutedEventArgs e)
      {
         ClosePopup();
         _buttonClicked = true;
         // Save is an action, so its item is not left highlighted as if it were a tool.
         PieMenuMain.DeSelectMenuItem("PieMenuItemSave");
         Save();
      }

      private void PieMenuItemClear_OnClick(object sender, RoutedEventArgs e)
      {
         ClosePopup();
         _buttonClicked = true;
         Clear();
         PieMenuMain.DeSelectMenuItem("PieMenuItemClear");
      }

      private void PieMenuItemEraser_OnClick(object sender, RoutedEventArgs e)
      {
         ClosePopup();
         // This erases by point, removing only the parts of strokes touched rather than whole
         // strokes.
         CurrentSettings.EraserType = InkCanvasEditingMode.EraseByPoint;
         _buttonClicked = true;
         ChangeToEraser();
      }

      private void PieMenuItemUndo_OnClick(object sender, RoutedEventArgs e)
      {
         ClosePopup();
         _buttonClicked = true;
         mainWindow.DrawingManager.Undo();
         PieMenuMain.DeSelectMenuItem("PieMenuItemUndo");
      }

      private void PieMenuItemCursor_OnClick(object sender, RoutedEventArgs e)
      {
         ClosePopup();

         // The whiteboard is showing here, and cursor mode is unavailable until it is hidden.
         if (_isShowingWhiteboard)
         {
            return;
         }

         ChangeToCursor();
      }

      private void PenSize_Click(object sender, RoutedEventArgs e)
      {
         WbDeselectAll();
         ClosePopup();
         CurrentSettings.PenSize = GetTagDouble(sender);
         mainWindow.UpdatePenSettings();
         this.InvalidateMeasure();
      }

      private void EllipseCenter_OnPreviewTouchDown(object sender, TouchEventArgs e)
      {
      }

      private void SetMenuPaddingAmount(bool isTouch)
      {
         var amount = new Thickness(0, 4, 0, 4);

         if (isTouch)
         {
            amount = new Thickness(0, 12, 0, 12);
         }

         foreach (var item in this.StackPanelMenu.Children)
         {
            var mi = item as MenuItem;

            if (mi != null)
            {
               mi.Padding = amount;
            }
         }

         PopupMenu.InvalidateVisual();
      }

      private void EllipseCenter_OnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
      {
      }

      /// <summary>
      /// _lastSelectedScreenTool is recorded only on entering the whiteboard, so toggling back
      /// restores the tool in use before it.
      /// </summary>
      private void PieMenuItemWhiteBoard_OnClick(object sender, RoutedEventArgs e)
      {
         ClosePopup();

         if (!_isShowingWhiteboard)
         {
            _lastSelectedScreenTool = _lastSelectedTool;
         }

         _isShowingWhiteboard = !_isShowingWhiteboard;

         mainWindow.SwapWhiteBoardVisibility(_isShowingWhiteboard);

         if (!_isShowingWhiteboard)
         {
            PieMenuMain.EnableItem("PieMenuItemCursor");
            PieMenuMain.DeSelectMenuItem("PieMenuItemWhiteBoard");
            _lastSelectedTool = _lastSelectedScreenTool;

            if (_lastSelectedTool == SelectedTool.Cursor)
            {
               PieMenuMain.SelectMenuItem("PieMenuItemCursor");
            }
            else if (_lastSelectedTool == SelectedTool.Pen)
            {
               ChangeToPen();
               PieMenuMain.SelectMenuItem("PieMenuItemPen");
            }
            else if (_lastSelectedTool == SelectedTool.Highlighter)
            {
               ChangeToHighlighter();
               PieMenuMain.SelectMenuItem("PieMenuItemHl");
            }
            else if (_lastSelectedTool == SelectedTool.Shape)
            {
               ChangeToShape();
               PieMenuMain.SelectMenuItem("PieMenuItemShape");
            }
            else if (_lastSelectedTool == SelectedTool.Eraser)
            {
               ChangeToEraser();
               PieMenuMain.SelectMenuItem("PieMenuItemEraser");
            }
         }
         else
         {
            // With the whiteboard up, the main window passes input through. ChangeToPen,
            // ChangeToHighlighter and ChangeToShape test _isShowingWhiteboard and leave
            // pass-through as it is.
            mainWindow.EnableInputPassThrough();

            PieMenuMain.DisableItem("PieMenuItemCursor");

            // Cursor has no meaning on the whiteboard (its item is disabled above), so it is
            // mapped to Pen.
            switch (_lastSelectedTool)
            {
               case SelectedTool.Cursor:
               case SelectedTool.Pen:
                  ChangeToPen();
                  PieMenuMain.SelectMenuItem("PieMenuItemPen");
                  break;
               case SelectedTool.Highlighter:
                  ChangeToHighlighter();
                  break;
               case SelectedTool.Shape:
                  ChangeToShape();
                  break;
               case SelectedTool.Eraser:
                  ChangeToEraser();
                  break;
            }
         }
      }

      private void MenuItemUpdate_OnClick(object sender, RoutedEventArgs e)
      {
         ClosePopup();
         var progress = new UpdateProgress(true) {Owner = this};
         progress.Show();
         e.Handled = true;
      }

      #endregion MenuItemActions
      private void PieMenuItemMenu_OnClick(object sender, RoutedEventArgs e)
      {
         PieMenuMain.DeSelectMenuItem("PieMenuItemMenu");

         // Touch gets 12-unit vertical padding per menu item instead of 4, for larger targets.
         SetMenuPaddingAmount(PieMenuMain.LastDevice == DeviceType.Touch);

         // The same item both opens and closes the popup. StaysOpen = false makes a click outside
         // it close the popup as well.
         if (PopupMenu.IsOpen)
         {
            PopupMenu.IsOpen = false;
         }
         else
         {
            PopupMenu.PlacementTarget = EllipseCenter;
            PopupMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse;
            PopupMenu.IsOpen = true;
            PopupMenu.StaysOpen = false;
         }
      }

      private void ClosePopup()
      {
         PopupMenu.IsOpen = false;
      }

      private void PopupMenu_OnOpened(object sender, EventArgs e)
      {
      }

      private void PopupMenu_OnMouseLeave(object sender, MouseEventArgs e)
      {
         ClosePopup();
      }

      private void ToolbarWindow_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
      {

      }

      private void ToolbarWindow_OnPreviewStylusButtonDown(object sender, StylusButtonEventArgs e)
      {

      }

      private void MenuItemSaveScreenShot_OnClick(object sender, RoutedEventArgs e)
      {
         ClosePopup();
         Save();
         e.Handled = true;
      }

      private void MenuItemShareScreenShot_OnClick(object sender, RoutedEventArgs e)
      {
         ClosePopup();
         SaveQrCode();
         e.Handled = true;
      }

      private void MenuItemUndo_OnClick(object sender, RoutedEventArgs e)
      {
         ClosePopup();
         mainWindow.Undo();
         e.Handled = true;
      }

      private void MenuItemRedo_OnClick(object sender, RoutedEventArgs e)
      {
         ClosePopup();
         mainWindow.Redo();
         e.Handled = true;
      }

      private void MenuItemGetStarted_OnClick(object sender, RoutedEventArgs e)
      {
         ClosePopup();
         var url = "https://help.vendor.example/en/article/get-started-with-annotate-screen-sketching";
         var dialog = new UrlLauncher(url);
         dialog.OpenInBrowser();
         e.Handled = true;
      }

      private void MenuItemAbout_OnClick(object sender, RoutedEventArgs e)
      {
         ClosePopup();
         var dialog = new About.AboutDialog() {Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner};
         dialog.ShowDialog();
         e.Handled = true;
      }

      private void MenuItemActivate_OnClick(object sender, RoutedEventArgs e)
      {
         e.Handled = true;
      }

      /// <summary>
      /// Marking the touch handled stops it going further along the route. The click handler does
      /// the work.
      /// </summary>
      private void PieMenuItemMenu_OnPreviewTouchDown(object sender, TouchEventArgs e)
      {
         e.Handled = true;
      }

      private void WbDeselectAll()
      {
         mainWindow.DeSelectAllWbToolbar();
      }

      /// <summary>
      /// Marking the press handled stops it going further along the route. The click handler does
      /// the work.
      /// </summary>
      private void PieMenuItemMenu_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
      {
         e.Handled = true;
      }

      /// <summary>
      /// This clears the drag state when the pointer re-enters. A drag that ended outside the
      /// window then does not carry over.
      /// </summary>
      private void ToolbarWindow_OnMouseEnter(object sender, MouseEventArgs e)
      {
         _isMoving = false;
         _moved = false;
      }

      private void wbToolBar_OnBackgroundSelected(string action)
      {
         mainWindow.SetWhiteboardBackground(action);
      }

      private void wbToolBar_OnTouchZoomSelected(string action)
      {
         mainWindow.TouchZoomSelected(action);
      }

      /// <summary>
      /// For Whiteboard Touch Zoom/Pan
      /// </summary>
      public void PanZoomChanged(bool isOn)
      {
         // While pan/zoom is on, the current tool's item is shown deselected, and it is reselected
         // when pan/zoom ends. Cursor has no item to toggle.
         if (isOn)
         {
            if (_lastSelectedTool == SelectedTool.Pen)
            {
               PieMenuMain.DeSelectMenuItem("PieMenuItemPen");
            }
            else if (_lastSelectedTool == SelectedTool.Highlighter)
            {
               PieMenuMain.DeSelectMenuItem("PieMenuItemHl");
            }
            else if (_lastSelectedTool == SelectedTool.Shape)
            {
               PieMenuMain.DeSelectMenuItem("PieMenuItemShape");
            }
            else if (_lastSelectedTool == SelectedTool.Eraser)
            {
               PieMenuMain.DeSelectMenuItem("PieMenuItemEraser");
            }
         }
         else
         {
            if (_lastSelectedTool == SelectedTool.Pen)
            {
               PieMenuMain.SelectMenuItem("PieMenuItemPen");
            }
            else if (_lastSelectedTool == SelectedTool.Highlighter)
            {
               PieMenuMain.SelectMenuItem("PieMenuItemHl");
            }
            else if (_lastSelectedTool == SelectedTool.Shape)
            {
               PieMenuMain.SelectMenuItem("PieMenuItemShape");
            }
            else if (_lastSelectedTool == SelectedTool.Eraser)
            {
               PieMenuMain.SelectMenuItem("PieMenuItemEraser");
            }
         }
      }
   }
}
