using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SlidePlusCore.Utility;
using Color = System.Windows.Media.Color;

namespace ToolBarLib.ToolButton
{
    /// <summary>
    /// Interaction logic for ToolButton.xaml
    /// </summary>
    public partial class ToolButton
    {
        /// <summary>
        /// Top turns the icon upside down and puts the highlight bar on the bottom edge. Bottom
        /// puts the bar on the top edge.
        /// </summary>
        public enum ButtonLocation
        {
            Top,
            Bottom
        }

        public static readonly DependencyProperty OnImageProperty = DependencyProperty.Register("OnImage", typeof(string), typeof(ToolButton), new PropertyMetadata(""));

        private readonly SolidColorBrush _highlightBrushDark;
        public SolidColorBrush backgroundBrush;
        public SolidColorBrush backgroundBrushDark;
        private bool _isOn;
        private bool isDisabled;
        public Action<ToolButton> MouseEntered;
        private ButtonLocation _currentButtonLocation = ButtonLocation.Bottom;

        public ExecuteWhenType ExecuteWhen { get; set; }

        public bool ShiftHighlightOnly { get; set; }

        public double ResizeFactor { get; set; } = 0.55;

        /// <summary>
        /// XAML and bindings set the dependency property directly and skip this setter, so Loaded
        /// also calls SetImage.
        /// </summary>
        public string OnImage
        {
            get => (string) GetValue(OnImageProperty);
            set
            {
                SetValue(OnImageProperty, value);
                SetImage();
            }
        }

        /// <summary>
        /// This is the tool in reference to SlidePlus Definitions
        /// </summary>
        public ToolType Tool { get; set; }

        /// <summary>
        /// Set button on or off
        /// </summary>
        public bool IsOn
        {
            get => _isOn;
            set
            {
                // Redraws only on a real change, so setting the same value does not refresh the
                // highlight.
                if (value != _isOn)
                {
                    _isOn = value;
                    SetBackground();
                }
            }
        }

        public bool IsDisabled
        {
            get { return isDisabled; }
            set {
                isDisabled = value;
                ImageIcon.Opacity = isDisabled ? 0.3 : 1.0;
                InvalidateVisual();

                // Re-enabling clears the on state and redraws the background.
                if (!isDisabled)
                {
                    IsOn = false;
                }
            }
        }

        /// <summary>
        ///  ActAsImage means the button does not allow user interactionand 
        ///  is meant to be used strictly for display
        /// </summary>
        public bool ActAsImage { get; set; }

        /// <summary>
        /// The brushes are built here but only assigned to the grids in Loaded.
        /// </summary>
        public ToolButton()
        {
            System.Drawing.Color color = System.Drawing.ColorTranslator.FromHtml("#EEEEEE");
            backgroundBrush = new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B));

            color = System.Drawing.ColorTranslator.FromHtml("#D5D5D5");
            backgroundBrushDark = new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B));

            _highlightBrushDark = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#6378ff"));

            InitializeComponent();
            ToolTipService.SetPlacement(this, PlacementMode.Top);
        }

        private void SetImage()
        {
            using (var image = GetImageByName(OnImage))
                ImageIcon.Source = ToBitmapSource(image);
        }

        public void ChangeImage(string name)
        {
            OnImage = name;
            SetImage();
        }

        /// <summary>
        /// Returns null when no resource has that name, which clears the icon. A resource that is
        /// not a Bitmap makes the cast throw.
        /// </summary>
        private static Bitmap GetImageByName(string imageName)
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly();

            ResourceManager resMan =
                new ResourceManager(executingAssembly.GetName().Name + ".Properties.Resources", executingAssembly);
            return (Bitmap) resMan.GetObject(imageName);
        }

        public BitmapSource ToBitmapSource(System.Drawing.Image bitmap)
        {
            if (bitmap == null)
            {
                return null;
            }

            using (var memoryStream = new MemoryStream())
            {
                bitmap.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
                memoryStream.Position = 0;
                // OnLoad decodes now so the stream can be disposed on return. Freezing makes the
                // frame immutable and usable from other threads.
                BitmapFrame bitmapImage = BitmapFrame.Create(memoryStream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                bitmapImage.Freeze();
                return bitmapImage;
            }
        }

        public void SetLocation(ButtonLocation location)
        {
            _currentButtonLocation = location;
            UpdateForLocation();
        }

        private void UpdateForLocation()
        {
            if (ButtonLocation.Top == _currentButtonLocation)
            {
                // With ShiftHighlightOnly only the bar moves and the icon rotation is left as it
                // was.
                if (!ShiftHighlightOnly)
                {
                    RotateTransformIcon.Angle = 180;
                }
                
                OnHighlight.VerticalAlignment = VerticalAlignment.Bottom;
            }
            else
            {
                if (!ShiftHighlightOnly)
                {
                    RotateTransformIcon.Angle = 0;
                }
                
                OnHighlight.VerticalAlignment = VerticalAlignment.Top;
            }
        }

        #region setBackground

        private void ToolButton_OnLoaded(object sender, RoutedEventArgs e)
        {
            SetImage();

            OnHighlight.Background = _highlightBrushDark;
            GridDark.Background = backgroundBrushDark;
            GridLight.Background = backgroundBrush;
        }

        private void SetBackground()
        {
            if (_isOn)
            {
                ShowGridDark();
            }
            else
            {
                HideGridDark();
            }

            // This call can only hide the bar. Showing it when on is left to callers of
            // SetHighlight.
            if (!_isOn)
            {
                SetHighlight();
            }
        }

        private void SetHighlight()
        {
            // Toggle buttons never change the bar's visibility here.
            if (ExecuteWhen == ExecuteWhenType.ToggleButton)
            {
                return;
            }

            OnHighlight.Visibility = _isOn ? Visibility.Visible : Visibility.Hidden;
        }
        #endregion

        #region mouseOps

        private void UIElement_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ActAsImage) return;
            if (isDisabled) return;
            // A toggle flips on press. Other buttons show pressed until the action on release.
            if (ExecuteWhen == ExecuteWhenType.ToggleButton)
            {
                IsOn = !_isOn;
            }
            else
            {
                IsOn = true;
            }
        }

        private void UIElement_OnPreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ExecAction(User32.UserInputDevice.Mouse);
        }

        private void ExecAction(User32.UserInputDevice device)
        {
            // A touch or pen release can arrive both through its own handler and as a promoted
            // mouse-up. Only the call whose device matches GetMouseEventSource continues, so the
            // action runs once.
            if (device != User32.GetMouseEventSource())
            {
                return;
            }

            if (ActAsImage) return;
            if (isDisabled) return;

            SelectTool(device);
            // Buttons whose ExecuteWhen is the enum's default value spring back off after
            // ToolSelected has been raised, and before AfterPointerUp.
            if (ExecuteWhen == default(ExecuteWhenType))
            {
                IsOn = false;
            }

            ExecAfterUp();
            SetHighlight();
        }

        private void UIElement_OnPreviewTouchUp(object sender, TouchEventArgs e)
        {
            ExecAction(User32.UserInputDevice.Touch);
        }
        #endregion

        #region events
        public event ToolSelectedEventHandler ToolSelected;
        public event EventHandler AfterPointerUp;

        private void OnToolSelected(User32.UserInputDevice device)
        {
            ToolSelectedEventArgs args = new ToolSelectedEventArgs(Tool, device);
            ToolSelected?.Invoke(this, args);
        }

        private void ExecAfterUp()
        {
            AfterPointerUp?.Invoke(this, new EventArgs());
        }


        private void SelectTool(User32.UserInputDevice device)
        {
            if (IsDisabled)
            {
                return;
            }

            // Touch and pen capture are dropped so later contacts are no longer routed to this
            // button.
            ReleaseAllTouchCaptures();
            ReleaseStylusCapture();
            OnToolSelected(device);
        }
        #endregion

        public void SetButton(bool on)
        {
            // SetHighlight is needed because turning on through IsOn never shows the bar.
            IsOn = on;
            SetHighlight();
        }


        /// <summary>
        /// Wired in ToolButton.xaml, so the handler must stay for the markup to compile.
        /// </summary>
        private void ToolButton_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        public void SetButtonSize(int w, int h)
        {
            Width = w;
            Height = h;
            // The icon is square and follows height only. For example, h = 40 with a ResizeFactor
            // of 0.55 gives 22.
            ImageIcon.Width = h * ResizeFactor;
            ImageIcon.Height = h * ResizeFactor;
        }

        private void ToolButton_OnMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (ActAsImage)
            {
                return;
            }
            // Hover always shows the dark grid. Leaving restores it from the on state.
            ShowGridDark();
        }

        private void ShowGridDark()
        {
            GridDark.Visibility = Visibility.Visible;
        }

        private void HideGridDark()
        {
            GridDark.Visibility = Visibility.Hidden; 
        }

        private void ToolButton_OnMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (ActAsImage) return;

            SetBackground();
            SetHighlight();
        }

        public void UpdateDisplay()
        {
            if (ActAsImage)
            {
                return;
            }
            SetBackground();
            SetHighlight();
        }

        private void UserControl_PreviewMouseMove(object sender, MouseEventArgs e)
        {
        }

        private void ToolButton_OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        private void UIElement_OnPreviewStylusButtonUp(object sender, StylusButtonEventArgs e)
        {
            ExecAction(User32.UserInputDevice.Pen);
        }
    }
}
