using SlidePlusCore.Utility;
using ToolBarLib.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Image = System.Drawing.Image;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.IO;
using ToolBar = ToolBarLib.CameraToolbar;

namespace ToolBarLib
{
    /// <summary>
    /// Interaction logic for frmMinimizeIcon.xaml
    /// </summary>
    public partial class frmMinimizeIcon : Window
    {
        private StackPanel stackPanel = new StackPanel() { Orientation = Orientation.Vertical };
        private readonly IntPtr slideShowWindow;
        /// <summary>
        /// This is the process id of the slideshow window's owner. On closing, that process's
        /// windows are searched for the PowerPoint window.
        /// </summary>
        private readonly UInt32 PID;
        private System.Windows.Forms.Form controlForm;
        private System.Windows.Media.Color backgroundColor;       
        private int ButtonSize;
        private double dx;
        private double dy;

        public frmMinimizeIcon(IntPtr window)
        {
            InitializeComponent();
            slideShowWindow = window;
            System.Drawing.Color defaultColor = System.Drawing.ColorTranslator.FromHtml("#EEEEEE");
            backgroundColor = System.Windows.Media.Color.FromArgb(defaultColor.A, defaultColor.R, defaultColor.G, defaultColor.B);
            User32.GetWindowThreadProcessId(slideShowWindow, out PID);
        }

        public void ShowWindow(System.Windows.Forms.Form form)
        {
            controlForm = form;
            Show();
        }
        
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            CreateUI();
        }

        private void CreateUI()
        {
            var screen = System.Windows.Forms.Screen.FromHandle(slideShowWindow);
            // This needs the window to have a PresentationSource, so the UI is built from Loaded.
            // Without a source the factors fall back to 1.
            GetScalingFactor();
            Background = new SolidColorBrush(backgroundColor);
            BorderBrush = new SolidColorBrush(backgroundColor);
            ResizeMode = ResizeMode.NoResize;
            // This is the side length in device pixels, 8% of the screen height. A 1080-pixel
            // screen gives 8640 / 100 = 86. Dividing by dx and dy turns it into WPF units, so at
            // 150% scaling the window is about 57.3 units wide.
            ButtonSize = screen.Bounds.Height * 8 / 100;
            // Clearing first keeps a repeated Loaded from adding a second button.
            if (stackPanel != null)
                if (stackPanel.Children.Count > 0)
                    stackPanel.Children.Clear();

            stackPanel.Children.Add(CreateToolButton(ToolType.maxactivity, dx, dy));
            LG.Log("Added Buttons");

            WindowStartupLocation = WindowStartupLocation.Manual;
            SizeToContent = SizeToContent.Manual;
            Content = stackPanel;
            Height = ButtonSize / dy;
            Width = ButtonSize / dx;
            Top = screen.Bounds.Top / dy;
            Left = (screen.Bounds.Right - ButtonSize) / dx;
            Topmost = true;
        }

        private ButtonItem CreateToolButton(ToolType tool, double dx, double dy)
        {
            LG.Log("Creating toolbutton " + tool.ToString());
            var onImageName = String.Format("{0}_on", tool.ToString());
            var offImageName = String.Format("{0}_off", tool.ToString());

            // The bitmaps are made 1.5 times as wide as they are high, for example 129 × 86 for an
            // 86-pixel button.
            Image normalImage = ImageExt.Resize(ToolBar.GetImageByName(onImageName), (int)(ButtonSize * 1.5), ButtonSize, false);
            Image activatedImage = ImageExt.Resize(ToolBar.GetImageByName(offImageName), (int)(ButtonSize * 1.5), ButtonSize, false);
            var buttonimage = ToBitmapSource(normalImage);
            var activatedimage = ToBitmapSource(activatedImage);
            var newButton = new ButtonItem(buttonimage, activatedimage, tool) { Width = ButtonSize / dx, Height = ButtonSize / dy };

            newButton.ToolSelected += OnToolSelected;
            newButton.MouseLeave += Bi_MouseLeave;
            newButton.StylusLeave += Bi_StylusLeave;

            // Disposal must come after ToBitmapSource, which has already copied the pixels into
            // frozen BitmapSources.
            normalImage.Dispose();
            activatedImage.Dispose();
            newButton.ExecuteWhen = ExecuteWhenType.OnPress;
            return newButton;
        }

        private BitmapSource ToBitmapSource(Image bitmap)
        {
            using (var memory = new MemoryStream())
            {
                bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Bmp);
                memory.Position = 0;
                // OnLoad reads the whole stream now, so the frame stays valid after the using
                // block disposes the stream. Freeze makes it immutable and usable from other
                // threads.
                var bufferImage = BitmapFrame.Create(memory, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                bufferImage.Freeze();
                return bufferImage;
            }
        }        

        private bool GetScalingFactor()
        {
            Matrix m;
            try
            {
                var source = PresentationSource.FromVisual(this);
                m = source.CompositionTarget.TransformToDevice;
                dx = m.M11;
                dy = m.M22;
            }

            catch (Exception)
            {
                dx = 1;
                dy = 1;
                return false;
            }

            return true;
        }

        private void OnToolSelected(object sender, ToolSelectedEventArgs args)       
        {            
            // Closing raises Window_Closing, which brings PowerPoint forward before the control
            // form is maximized.
            Close();

            if(controlForm != null)
            {
                controlForm.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            } 
        }

        private void Bi_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            e.Handled = true;
            ReleaseAndFocus();
        }
        private void Bi_StylusLeave(object sender, System.Windows.Input.StylusEventArgs e)
        {
            e.Handled = true;
            ReleaseAndFocus();
        }

        private void ReleaseAndFocus()
        {
            LG.Log("ReleaseAndFocus");
            // Releasing touch and stylus capture lets later pen input reach the slideshow instead
            // of this window.
            ReleaseAllTouchCaptures();
            ReleaseStylusCapture();
            User32.SetFocus(slideShowWindow);
            LG.Log("Set focus to slideshow");
        }


        private void FocusPPTOnExiting()
        {
            var windows = WindowFinder.GetOpenWindowsFromPID((int)PID);

            bool focused = false;
            foreach (var window in windows)
            {
                // This matches only a window titled exactly "Microsoft PowerPoint" in the
                // slideshow's process. If none matches, focus goes to the slideshow window itself.
                if (window.Value == "Microsoft PowerPoint")
                {
                    User32.SetForegroundWindow(window.Key);
                    focused = true;
                    break;
                }
            }

            if (!focused)
                ReleaseAndFocus();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            FocusPPTOnExiting();
        }
    }
}
