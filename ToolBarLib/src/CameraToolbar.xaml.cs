using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Point = System.Windows.Point;
using System.Windows.Markup;
using System.Windows.Threading;
using SlidePlusCore.Utility;
using ToolBarLib.ToolButton;
using ToolBarLib.ToolButton.Views;

namespace ToolBarLib
{
    /// <summary>
    /// Interaction logic for CameraToolbar.xaml
    /// </summary>
	public partial class CameraToolbar : Window
    {
        [Flags]
        public enum ExtendedWindowStyles
        {
            WS_EX_TOOLWINDOW = 0x00000080, //Creates a tool window; that is, a window that is intended to be used for floating toolbars. A tool window has a title bar that is shorter than a normal title bar, and the window title is drawn using a smaller font. A tool window does not appear in the taskbar or in the dialog that appears when the user presses ALT+TAB. If a tool window has a system menu, its icon is not displayed on the title bar. However, you can display the system menu by right-clicking or by typing ALT+SPACE. 
        }


        public enum GetWindowLongFields
        {
            GWL_EXSTYLE = -20
        }

        [DllImport("user32.dll")]
        public static extern IntPtr GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr", SetLastError = true)]
        private static extern IntPtr IntSetWindowLongPtr(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        //This helper static method is required because the 32-bit version of user32.dll does not contain this API
        //(on any versions of Windows), so linking the method will fail at run-time. The bridge dispatches the request
        //to the correct function (SetWindowLong in 32-bit mode and SetWindowLongPtr in 64-bit mode)
        public static IntPtr SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong)
        {
            int error = 0;
            IntPtr result = IntPtr.Zero;
            // Win32 SetWindowLong doesn't clear error on success
            SetLastError(0);

            // A 4-byte IntPtr means a 32-bit process, where user32.dll exports only SetWindowLong.
            if (IntPtr.Size == 4)
            {
                // use SetWindowLong
                var tempResult = IntSetWindowLong(hWnd, nIndex, IntPtrToInt32(dwNewLong));
                error = Marshal.GetLastWin32Error();
                result = new IntPtr(tempResult);
            }
            else
            {
                // use SetWindowLongPtr
                result = IntSetWindowLongPtr(hWnd, nIndex, dwNewLong);
                error = Marshal.GetLastWin32Error();
            }

            // Zero alone is a valid return when the previous value was zero; only zero together
            // with a nonzero error counts as failure.
            if ((result == IntPtr.Zero) && (error != 0))
            {
                throw new System.ComponentModel.Win32Exception(error);
            }

            return result;
        }

        [DllImport("user32.dll", EntryPoint = "SetWindowLong", SetLastError = true)]
        private static extern Int32 IntSetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        private static int IntPtrToInt32(IntPtr intPtr)
        {
            // Keeps the low 32 bits, and unchecked stops an overflow exception, so 0x100000080
            // becomes 0x80.
            return unchecked((int)intPtr.ToInt64());
        }

        [DllImport("kernel32.dll")]
        public static extern void SetLastError(int dwErrorCode);

        private FormCameraControlTool _parentWindow;
        private readonly IntPtr _parentWindowHandle;
        private IntPtr windowHandle;

        private NativeWindowListener deviceListener;

        private readonly Dictionary<ToolType, ToolButton.ToolButton> buttonItems = new Dictionary<ToolType, ToolButton.ToolButton>();

       
        private System.Windows.Media.Color backgroundColor;
        private int ButtonSize;

        private ToolType currentTool;

        private bool CursorChangedByToolbar;

        private double dx;
        private double dy;

        /// <summary>
        /// Index 0 is the unzoomed state; each later entry is the step passed to the parent on one
        /// zoom-in, so currentZoomIndex indexes this list.
        /// </summary>
        private IList<int> ZoomValues = new List<int> { 0, 10, 10, 10, 10, 10, 10, 10, 10, 10 };


        private readonly List<ToolType> ToolOrder = new List<ToolType>
        {
            ToolType.cancel,
            ToolType.source,
            ToolType.zoomout,
            ToolType.zoomin,
            ToolType.fit,
            ToolType.capture,
                    };

        private readonly List<ToolType> PressedOnlyTools = new List<ToolType>
        {
            ToolType.cancel,
            ToolType.source,
            ToolType.zoomout,
            ToolType.zoomin,
            ToolType.fit,
            ToolType.capture,
        };

        private int _currentZoomIndex;

        /// <summary>
        /// Guarded by zoomIndexLock so reads and writes of the index never interleave.
        /// </summary>
        public int currentZoomIndex
        {
            get
            {
                var result = 0;

                lock (zoomIndexLock)
                {
                    result = _currentZoomIndex;
                }

                return result;
            }
            set
            {
                lock (zoomIndexLock)
                {
                    _currentZoomIndex = value;
                }
            }
        }


        
        public bool StopSyncOperation { get; private set; }



        private ToolType LastOnTool { get; set; }

        private bool IsSynchInProgress;

        private User32.UserInputDevice LastInputDevice;
        private readonly DispatcherTimer timerVisibility;
        private bool _closed;
        /// <summary>
        /// Stack of zoom rectangles in the order applied; the last entry is the current zoom.
        /// </summary>
        public IList<CameraRectangle> ZoomRects = new List<CameraRectangle>();
        private object zoomIndexLock = new object();

        public CameraToolbar(FormCameraControlTool parentWindow)
        {
            InitializeComponent();
            this._parentWindow = parentWindow;
            // The parent must already have its native handle here; a zero handle fails the
            // IsWindow check and the toolbar closes on the first timer tick.
            this._parentWindowHandle = new System.Windows.Interop.WindowInteropHelper(parentWindow).Handle;
            // The hex colour is parsed as a System.Drawing colour and copied channel by channel
            // into a WPF colour.
            System.Drawing.Color background = System.Drawing.ColorTranslator.FromHtml("#EEEEEE");
            backgroundColor = System.Windows.Media.Color.FromArgb(background.A, background.R, background.G, background.B);
         
            currentTool = ToolType.none;
            CursorChangedByToolbar = false;
            LastOnTool = ToolType.none;
           
            // Placeholder position until CreateUI places the window.
            Left = -1;
            Top = -1;
           
            Topmost = false;

            this.PreviewStylusSystemGesture += new StylusSystemGestureEventHandler(ToolBar_PreviewStylusSystemGesture);
            WindowStartupLocation = WindowStartupLocation.Manual;

            timerVisibility = new DispatcherTimer();
            SizeToContent = SizeToContent.Manual;
            WindowStartupLocation = WindowStartupLocation.Manual;
            timerVisibility.Tick += new EventHandler(TimerVisibility_Tick);
            timerVisibility.Interval = new TimeSpan(0, 0, 0, 0, 50);
            timerVisibility.Stop();

            this.StylusEnter += new StylusEventHandler(ToolBar_StylusEnter);
            this.StylusLeave += new StylusEventHandler(ToolBar_StylusLeave);

            this.MouseEnter += new System.Windows.Input.MouseEventHandler(ToolBar_MouseEnter);
            this.MouseLeave += new System.Windows.Input.MouseEventHandler(ToolBar_MouseLeave);

            this.PreviewStylusInAirMove += new StylusEventHandler(ToolBar_PreviewStylusInAirMove);

            this.PreviewTouchMove += new EventHandler<TouchEventArgs>(ToolBar_PreviewTouchMove);

            StopSyncOperation = false;
        }

        public void UpdateResetIcon()
        {
            EnableTool(ToolType.zoomout);
            EnableTool(ToolType.fit);
        }

        /// <summary>
        /// Zero when no zoom has been applied.
        /// </summary>
        public float GetMaxZoomLevel
        {
            get
            {
                var maxZoom = 0.0f;
                if (ZoomRects.Count > 0)
                {
                    var maxrect = ZoomRects[ZoomRects.Count - 1];
                    if (maxrect != null)
                    {
                        maxZoom = maxrect.ZoomLevel;
                    }
                }

                return maxZoom;
            }
        }

        public CameraRectangle GetLastRectangle()
        {
            if (ZoomRects.Count > 0)
            {
                return ZoomRects[ZoomRects.Count - 1];
            }

            // An empty stack yields a fresh rectangle rather than null.
            return new CameraRectangle();
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The native handle exists only once the window is shown, which is why the style
            // change happens here and not in the constructor.
            WindowInteropHelper wndHelper = new WindowInteropHelper(this);

            User32.UnregisterTouchWindow(wndHelper.Handle);

            // Read, OR, write back, so the window's existing extended styles survive and only the
            // tool-window bit is added.
            int exStyle = (int)GetWindowLong(wndHelper.Handle, (int)GetWindowLongFields.GWL_EXSTYLE);

            exStyle |= (int)ExtendedWindowStyles.WS_EX_TOOLWINDOW;

            SetWindowLong(wndHelper.Handle, (int)GetWindowLongFields.GWL_EXSTYLE, (IntPtr)exStyle);
			
            this.windowHandle = wndHelper.Handle;

            deviceListener = new NativeWindowListener(_parentWindowHandle);

            deviceListener.OnSetCursor += new NativeWindowListener.SetCursorEventHandler(DeviceListener_OnSetCursor);

            System.Drawing.Color c = System.Drawing.ColorTranslator.FromHtml("#2b73ef");
            captureButton.backgroundBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B));
            c = System.Drawing.ColorTranslator.FromHtml("#153772");
            captureButton.backgroundBrushDark = new SolidColorBrush(System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B));

            try
            {
                CreateUI();

                captureButton.IsOn = true;
                captureButton.IsOn = false;

                SetUpInitialPointer();

                DoSync();
            }
            catch (Exception ex)
            {

            }

            timerVisibility.Start();
        }

        private void ToolBar_PreviewStylusSystemGesture(object sender, StylusSystemGestureEventArgs e)
        {
            // A gesture with the stylus in the air halts sync; one on contact lets it run.
            StopSyncOperation = e.InAir;
        }

        /// <summary>
        /// Runs every 50 ms and closes the toolbar as soon as the parent's native window is gone.
        /// </summary>
        private void TimerVisibility_Tick(object sender, EventArgs e)
        {
            try
            {
                if (User32.IsWindow(_parentWindowHandle) == false)
                {
                    timerVisibility.Stop();
                    Close();
                    return;
                }
            }
            catch (Exception ex)
            {

            }
        }

        private void ToolBar_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            StopSyncOperation = false;
            e.Handled = true;
        }

        private void ToolBar_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Sync is held off while the pointer is over the toolbar and allowed again when it
            // leaves.
            StopSyncOperation = true;

            e.Handled = true;
        }

        private void ToolBar_StylusLeave(object sender, StylusEventArgs e)
        {
            StopSyncOperation = false;
            e.Handled = true;
        }

        private void ToolBar_StylusEnter(object sender, StylusEventArgs e)
        {
            StopSyncOperation = true;
            e.Handled = true;
        }

        private void ToolBar_PreviewStylusInAirMove(object sender, StylusEventArgs e)
        {
            StopSyncOperation = true;
        }

        private void ToolBar_PreviewTouchMove(object sender, TouchEventArgs e)
        {
        }

        private void ToolBar_Closing(object sender, CancelEventArgs e)
        {
        }

        private void OnToolSelected(object sender, ToolSelectedEventArgs args)
        {
           
                TurnOffAllToolsExcept(args.Tool);

                this.InvalidateVisual();
                this.UpdateLayout();

                LastInputDevice = args.Device;
                CursorChangedByToolbar = true;

                ToolButton.ToolButton aSender = sender as ToolButton.ToolButton;
                if (aSender == null)
                {
                    return;
                }

                var tool = aSender.Tool;


                // Tools in PressedOnlyTools act once and are never remembered as the latched tool.
                if (!PressedOnlyTools.Contains(tool))
                {
                    LastOnTool = tool;
                }

                try
                {
                    timerVisibility.Stop();

                    currentTool = aSender.Tool;

                    switch (tool)
                    {
                        case ToolType.cancel:
                            CloseToolbar();
                            break;
                        case ToolType.zoomin:
                            ZoomIn();
                            break;
                        case ToolType.zoomout:
                            ZoomOut();
                            break;
                        case ToolType.fit:
                            Reset();
                          
                            break;
                        case ToolType.capture:
                            Capture();
                            break;
                        case ToolType.source:
                            ChangeSource();
                            break;
                    }
                }
                catch (Exception ex)
                {

                }

                // After a one-shot tool, the last latched tool is shown as on again.
                if (PressedOnlyTools.Contains(tool))
                {
                    TurnToolOn(LastOnTool);
                }

                ReleaseAndFocus();

                if (!_closed)
                {
                    timerVisibility.Start();
                }
        }

        private void Bi_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            e.Handled = true;
        }

        private void Bi_StylusLeave(object sender, StylusEventArgs e)
        {
            e.Handled = true;
        }

        private void Bi_AfterPointerUp(object sender, EventArgs e)
        {
             SetZoomIconState();
        }

        private void CloseToolbar()
        {
            timerVisibility.Stop();
            // The parent close is queued on the dispatcher, so it runs after this toolbar has
            // closed.
            Dispatcher.InvokeAsync(() =>
            {
                _parentWindow.Close();

              
            });
            Close();
        }
        private void ZoomIn()
        {
           
            if (currentZoomIndex < ZoomValues.Count - 1)
            {
                var zoomIndex = currentZoomIndex + 1;
                var size = ZoomValues[zoomIndex];
                var rect = _parentWindow.ZoomIn(size, false);
                // Null means the parent applied no zoom, so neither the index nor the stack
                // changes.
                if (rect == null)
                {
                    return;
                }
                currentZoomIndex = zoomIndex;
                // Marks rectangles from this button so ZoomOut changes the index only for button
                // zooms.
                rect.IsButtonZoom = true;
                ZoomRects.Add(rect);
            }

            if (currentZoomIndex > 0)
            {
                EnableTool(ToolType.zoomout);
                EnableTool(ToolType.fit);
            }
        }
        private void ZoomOut()
        {
            // A single entry has no earlier rectangle to go back to, so zooming out is a full
            // reset.
            if (ZoomRects.Count == 1)
            {
                Reset();
                return;
            }

            var rect = ZoomRects[ZoomRects.Count - 2];
            // With exactly two entries the target is the first one, and the parent is reset
            // instead of zooming out to it.
            if (ZoomRects.IndexOf(rect) == 0) //Falls back to complete reset
            {
                _parentWindow.ResetZoom();
            }
            else
            {
                _parentWindow.ZoomOut(rect);
            }

            if (rect.IsButtonZoom)
            {
                currentZoomIndex -= 1;
            }

            ZoomRects.RemoveAt(ZoomRects.Count - 1);
            

            if (currentZoomIndex == 0)
            {
                EnableTool(ToolType.zoomin);
            }

        }
        private void Reset()
        {
            if (currentZoomIndex > 0)
            {
                currentZoomIndex = 0;
            }
          
            _parentWindow.ResetZoom();
            ZoomRects.Clear();
            EnableTool(ToolType.zoomin);

        }

        private void Capture()
        {
            _parentWindow.CaptureImage();
            // Only the toolbar closes after a capture; the parent window stays open.
            Close();
        }

        private void ChangeSource()
        {
            _parentWindow.ChangeSource();
        }
        

        private void CreateUI()
        {
            System.Windows.Forms.Screen scrn = System.Windows.Forms.Screen.FromHandle(this._parentWindowHandle);
            // Must run before any size or position math; dx and dy start at zero, and dividing by
            // them would give infinity.
            GetScalingFactor();

            this.Background = new SolidColorBrush(backgroundColor);
            this.BorderBrush = new SolidColorBrush(backgroundColor);
            ResizeMode = ResizeMode.NoResize;

            // Device pixels: 6% of screen height, in integer math, so 1080 gives 6480 / 100 = 64.
            ButtonSize = scrn.Bounds.Height * 6 / 100;

            UpdateButtons();

            WindowStartupLocation = WindowStartupLocation.Manual;
            SizeToContent = SizeToContent.Manual;
            // Pixel sizes are divided by the DPI factor to get WPF units; 64 px at 150% (dy = 1.5)
            // is about 42.7.
            Height = ButtonSize / dy;
            // Every button is taken to be as wide as exitButton.
            Width = exitButton.Width * StackPanelButtons.Children.Count;


            // 3% of the screen height: a 1080-high screen gives a margin of 32 px.
            var margin = (scrn.Bounds.Height * 3) / 100;
            // The parent's Top and Height are already WPF units, so only the pixel terms are
            // scaled: 32 + 64 = 96 px over 1.5 puts the toolbar 64 units above the parent's bottom
            // edge.
            Top = _parentWindow.Top + _parentWindow.Height - (margin + ButtonSize) / dy;
            // Centres the row horizontally on the screen: Left 0, Width 1920, six 64 px buttons
            // give (1920 - 384) / 2 = 768 px, or 512 units at 150%.
            Left = (scrn.Bounds.Left + (scrn.Bounds.Width - ButtonSize * ToolOrder.Count) / 2) / dx;
            // Topmost is set only once the window is sized and placed.
            Topmost = true;

        }

        private bool GetScalingFactor()
        {
            try
            {
                // FromVisual yields null when the window has no presentation source yet; the
                // exception is caught and scaling falls back to 1.
                var source = PresentationSource.FromVisual(this);
                var m = source.CompositionTarget.TransformToDevice;

                dx = m.M11;
                dy = m.M22;
            }
            catch (Exception ex)
            {
                dx = 1;
                dy = 1;
                return false;
            }
            return true;
        }

        private void UpdateButtons()
        {
            foreach (var child in StackPanelButtons.Children)
            {
                var button = child as ToolButton.ToolButton;
                if (button == null)
                {
                    continue;
                }

                // Button sizes are passed in WPF units, one DPI axis each.
                button.SetButtonSize((int)(ButtonSize / dx), (int)(ButtonSize / dy));
                button.ToolSelected += new ToolSelectedEventHandler(OnToolSelected);
                button.MouseLeave += new System.Windows.Input.MouseEventHandler(Bi_MouseLeave);
                button.StylusLeave += new StylusEventHandler(Bi_StylusLeave);
                button.AfterPointerUp += Bi_AfterPointerUp;
                buttonItems[button.Tool] = button;

                // Pressed-only tools fire on press; all others fire on release.
                button.ExecuteWhen = (PressedOnlyTools.Contains(button.Tool)) ? ExecuteWhenType.OnPress : ExecuteWhenType.OnRelease;
            }
        }


        private bool GetCurrentDisplaySupportsTouch()
        {
            return System.Windows.Input.Tablet.TabletDevices.Count > 0;
        }

        public static Bitmap GetImageByName(string imageName)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            // The resource set is named after the assembly plus ".Properties.Resources"; a missing
            // name gives null.
            ResourceManager rm = new ResourceManager(assembly.GetName().Name + ".Properties.Resources", assembly);

            return (Bitmap)rm.GetObject(imageName);
        }

        private BitmapSource ToBitmapSource(System.Drawing.Image bitmap)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Bmp);
                memory.Position = 0;
                // OnLoad decodes the whole image before the stream is disposed, and Freeze makes
                // the result usable from any thread.
                var bitmapimage = BitmapFrame.Create(memory, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                bitmapimage.Freeze();
                return bitmapimage;
            }
        }

        private void SetUpInitialPointer()
        {
            DisableTool(ToolType.fit);
            DisableTool(ToolType.zoomout);
            // Switching camera makes no sense with one camera or none.
            if (_parentWindow.CameraCount <= 1)
            {
                DisableTool(ToolType.source);
            }
        }

       

        private void DoSync()
        {
            if (_parentWindow == null)
            {
                return;
            }

            // Re-entrancy guard; the flag is cleared in finally, so an exception never leaves it
            // set.
            if (IsSynchInProgress)
            {
                return;
            }

            IsSynchInProgress = true;

            try
            {
            }
            finally
            {
                IsSynchInProgress = false;
            }
        }

        private void DeviceListener_OnSetCursor()
        {
            // Swallows the one cursor notification caused by the toolbar's own click and clears
            // the flag for the next one.
            if (CursorChangedByToolbar)
            {
                CursorChangedByToolbar = false;
                return;
            }
        }

        

        private void ReleaseAndFocus()
        {
            ReleaseAllTouchCaptures();
            ReleaseStylusCapture();
        }

        private void TurnOffAllToolsExcept(ToolType tool)
        {
            foreach (var child in StackPanelButtons.Children)
            {
                var button = child as ToolButton.ToolButton;

                // Every child of the panel must be a ToolButton; any other element makes the cast
                // yield null and this line throw.
                if (button.Tool != tool)
                {
                    button.IsOn = false;
                }
                else
                {
                    button.IsOn = true;
                }
            }
        }

        private void TurnToolOn(ToolType tool)
        {
            SetTool(tool, true);
        }

        private void SetZoomIconState()
        {
            if (currentZoomIndex == 0)
            {
                DisableTool(ToolType.zoomout);
                DisableTool(ToolType.fit);
            }
            else
            {
                EnableTool(ToolType.zoomout);
                EnableTool(ToolType.fit);
            }
        }

        private void SetTool(ToolType tool, bool on)
        {
            foreach (var child in this.StackPanelButtons.Children)
            {
                var button = child as ToolButton.ToolButton;
                if (button.Tool == tool)
                {
                    button.IsOn = on;
                    break;
                }
            }
        }

        private void DisableTool(ToolType tool)
        {
            if (!buttonItems.ContainsKey(tool))
            {
                return;
            }

            var bi = buttonItems[tool];
            bi.IsDisabled = true;
        }

        private void EnableTool(ToolType tool)
        {
            if (!buttonItems.ContainsKey(tool))
            {
                return;
            }

            var bi = buttonItems[tool];
            bi.IsDisabled = false;
        }


        private void Window_Closed(object sender, EventArgs e)
        {
            _closed = true;
        }
    }
    
}
