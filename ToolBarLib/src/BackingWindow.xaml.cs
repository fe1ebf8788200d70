using Microsoft.Office.Interop.PowerPoint;
using SlidePlusCore;
using SlidePlusCore.Extensions;
using SlidePlusCore.Properties;
using SlidePlusCore.Services;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using SlidePlusCore.Utility;
using WindowsInput;
using WindowsInput.Native;
using Application = Microsoft.Office.Interop.PowerPoint.Application;
using Timer = SlidePlusCore.Utility.Timer;
using Window = System.Windows.Window;
using static SlidePlusCore.Utility.LG;

namespace ToolBarLib
{
    public partial class BackingWindow
    {
      

        public double Dx
        {
            get => _dx;
            set => _dx = value;
        }

        public double Dy
        {
            get => _dy;
            set => _dy = value;
        }

        private double _dx;
        private double _dy;

        Application _app;
        readonly SlidePlusService _slidePlusService;
        readonly Presentation _activePresentation;
        readonly SlideShowView _slideShowView;
        float _slideWidth;
        float _slideHeight;
        float _slideTop;
        float _slideLeft;

        bool _activityButtonWasVisible;
        bool _includeActivityButton;
        DispatcherTimer _dt;
        IntPtr _slideshowWindowHandle;
        private SlideShowWindow _slideshowWindow;




        public BackingWindow(SlidePlusService slideService,SlideShowWindow slideshowWindow)
        {
            _slidePlusService = slideService;
            _app = slideService.Application;
            _activePresentation = _app.ActivePresentation;
            _slideShowView = _activePresentation.SlideShowWindow.View;

            InitializeComponent();
            SizeToContent = SizeToContent.Manual;
            WindowStartupLocation = WindowStartupLocation.Manual;
            _slideshowWindow = slideshowWindow;
            _slideshowWindowHandle = (IntPtr)slideshowWindow.HWND;

            _dt = new DispatcherTimer(TimeSpan.FromMilliseconds(250),DispatcherPriority.Background, delegate { }, Dispatcher);
        }
   
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var factor = this.GetScalingFactor();
            Dx = factor.M11;
            Dy = factor.M22;
            SetSizeAndPosition();

     
   
            // Owned windows stay above this window and close or minimize along with it.
            _slidePlusService.activityButton.Owner = this;
            _slidePlusService.ClassCodeLabel.Owner = this;
            if (Settings.Default.ClassCodeEnabled)
            {
                _slidePlusService.ClassCodeLabel.Show();
                // The label is shown first and hidden again when offline, so it only remains
                // visible while online.
                if (!SystemStatus.IsOnline)
                {
                    _slidePlusService.ClassCodeLabel.Hide();
                }
            }

            this.HideFromAltTab();
        }

        private void ReleaseAndFocus()
        {
            LG.Log("ReleaseAndFocus");
            this.ReleaseAllTouchCaptures();
            this.ReleaseStylusCapture();
            
            User32.SetFocus(_slideshowWindowHandle);
            LG.Log("Set focus to slideshow");
        }

        private void SetSizeAndPosition()
        {

            var scrn = System.Windows.Forms.Screen.FromHandle((IntPtr)_slidePlusService.Application.ActivePresentation.SlideShowWindow.HWND);
            var scrnRatio = (double)scrn.Bounds.Width / scrn.Bounds.Height;
            float slideRatio = _slideShowView.Slide.Master.Width / _slideShowView.Slide.Master.Height;
            float ratio = 0;
            // A screen wider than the slide limits the slide by height, otherwise by width. For
            // example, a 1920x1080 screen (1.78) with a 720x540 master (1.33) gives ratio 1080/540
            // = 2, so the slide is 1440x1080.
            if (scrnRatio >= slideRatio)
            {
                ratio = scrn.Bounds.Height / _slideShowView.Slide.Master.Height;
            }
            else
            {
                ratio = scrn.Bounds.Width / _slideShowView.Slide.Master.Width;
            }
            _slideWidth = _slideShowView.Slide.Master.Width*ratio;
            _slideHeight = _slideShowView.Slide.Master.Height*ratio;


            // This sits 40 px inside the slide's right edge, not the screen's. With the numbers
            // above it is 0 + 1920 - 40 - (1920 - 1440)/2 = 1640, and top is 0 + 5 + (1080 -
            // 1080)/2 = 5.
            var right = scrn.Bounds.Left+ scrn.Bounds.Width-40-(scrn.Bounds.Width-_slideWidth)/2F;

            int top = scrn.Bounds.Top + 5 + (scrn.Bounds.Height - (int)_slideHeight) / 2;

            _slideTop = top;
            _slideLeft = right;

            // Screen bounds are device pixels but Left and Top are WPF units. At 150% scaling Dx
            // is 1.5, so 1640 px becomes about 1093.
            Left = _slideLeft *(1 / Dx);
            Top = _slideTop * (1 / Dy);
            WindowState = WindowState.Normal;

        }

        public void HideAll(bool includeActivityButton = true)
        {
            if (Settings.Default.ClassCodeEnabled)
            {
                _slidePlusService.ClassCodeLabel.Hide();
            }
           
           
            _includeActivityButton = includeActivityButton;

            if (includeActivityButton)
            {
                // This remembers whether the button was showing, so ShowAllEx2 restores it only if
                // it was.
                _activityButtonWasVisible = _slidePlusService.activityButton.IsVisible;
                _slidePlusService.activityButton.Hide();
            }
            this.Hide();
        }

     
        public void ShowAll()
        {
            
            this.Show();
            if (Settings.Default.ClassCodeEnabled)
            {
                _slidePlusService.ClassCodeLabel.Show();
            }

            // Clearing the flags makes ShowAllEx and ShowAllEx2 do nothing until HideAll is called
            // again with the activity button included.
            _activityButtonWasVisible = false;
            _includeActivityButton = false;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            var ctrl = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
            var alt = (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt;
            var shift = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
            var modifierKeyCodes = new System.Collections.Generic.List<VirtualKeyCode>();
            var keyCodes = new System.Collections.Generic.List<VirtualKeyCode>();
            if (ctrl)
                modifierKeyCodes.Add(VirtualKeyCode.CONTROL);
            if (alt)
                modifierKeyCodes.Add(VirtualKeyCode.MENU);
            if (shift)
                modifierKeyCodes.Add(VirtualKeyCode.LSHIFT);
            keyCodes.Add((VirtualKeyCode)System.Windows.Input.KeyInterop.VirtualKeyFromKey(e.Key));



            var sim = new InputSimulator();
            // Focus moves to the slideshow before the keystroke, so the simulated keys reach it
            // instead of this window.
            FocusSlideShowWin();
            Thread.Sleep(5);
            sim.Keyboard.ModifiedKeyStroke(modifierKeyCodes, keyCodes);
            Thread.Sleep(5);
        }



        private void FocusSlideShowWin()
        {
            User32.SetFocus((IntPtr)_slideshowWindow.HWND);
        }

        public void ShowAllEx()
        {
            // This only shows things again after a HideAll that included the activity button, and
            // the button itself is not reshown here.
            if (_includeActivityButton)
            {
                ShowAll();
            }
        }

        public void ShowAllEx2()
        {
            if (_includeActivityButton)
            {
                if (_activityButtonWasVisible)
                {
                    _slidePlusService.activityButton.ShowSelf();
                }
                ShowAll();

            }

        }

        private void BackingWindow_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void BackingWindow_OnClosing(object sender, CancelEventArgs e)
        {
        }
    }
}
