using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SlidePlusCore;
using SlidePlusCore.Utility;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Resources;
using ToolBarLib;
using ToolBarLib.Annotations;
using ButtonLocation = ToolBarLib.ToolButton.ToolButton.ButtonLocation;

namespace ToolBarLib.ToolButton
{
    /// <summary>
    /// Interaction logic for ToolLabelButton.xaml
    /// </summary>
    
    
    public partial class ToolLabelButton : UserControl, INotifyPropertyChanged
    {

        public static readonly DependencyProperty IconImageProperty = DependencyProperty.Register("IconImage", typeof(String), typeof(ToolButton), new PropertyMetadata("")); // default image
        public static readonly DependencyProperty ButtonLabelProperty = DependencyProperty.Register("ButtonLabel", typeof(string), typeof(ToolLabelButton), new PropertyMetadata(null));
        private readonly SolidColorBrush _backgroundBrush;
        private readonly SolidColorBrush _backgroundBrushDark;
        private readonly SolidColorBrush _highlightBrushDark;
        private bool _isOn;
        private bool isDisabled;

        public string ButtonLabel
        {
            get => (string)GetValue(ButtonLabelProperty);
            set
            {
                SetValue(ButtonLabelProperty, value);
                OnPropertyChanged();
            }
        }
        private ButtonLocation _currentButtonLocation = ButtonLocation.Bottom;
        public double ResizeFactor { get; set; } = 0.55;

        public ToolLabelButton()
        {
            
            System.Drawing.Color bgColour = System.Drawing.ColorTranslator.FromHtml("#EEEEEE");
            _backgroundBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(bgColour.A, bgColour.R, bgColour.G, bgColour.B));
            bgColour = System.Drawing.ColorTranslator.FromHtml("#D5D5D5");
            _backgroundBrushDark = new SolidColorBrush(System.Windows.Media.Color.FromArgb(bgColour.A, bgColour.R, bgColour.G, bgColour.B));
            bgColour = System.Drawing.ColorTranslator.FromHtml("#2b73ef");
            _highlightBrushDark = new SolidColorBrush(System.Windows.Media.Color.FromArgb(bgColour.A, bgColour.R, bgColour.G, bgColour.B));
            InitializeComponent();
        }
        
        public ExecuteWhenType ExecuteWhen { get; set; }

        public bool ShiftHighlightOnly { get; set; }

        public string IconImage
        {
            get => (string)GetValue(IconImageProperty);

            set
            {
                SetValue(IconImageProperty, value);
                // Only this wrapper reloads the image. Values set from XAML or a binding go
                // straight to SetValue and skip it, so the Loaded handler calls SetImage again.
                SetImage();
            }
        }

        public ToolType Tool { get; set; }


        public bool IsOn
        {
            get { return _isOn; }
            set
            {
                // The background is repainted only when the state actually changes.
                if (value != _isOn)
                {
                    _isOn = value;
                    SetBackground();
                }

            }
        }

        public bool IsDisabled
        {
            get => isDisabled;
            set
            {
                isDisabled = value;
                this.ImageIcon.Opacity = isDisabled ? 0.3 : 1.0;
                this.InvalidateVisual();
                if (!isDisabled)
                {
                    // Re-enabling clears the on state and repaints the background.
                    IsOn = false;
                }

            }
        }

       
        private void SetImage()
        {
            using (var image = GetImageByName(IconImage))
                this.ImageIcon.Source = ToBitmapSource(image);
            this.TextBlockMenuText.Text = ButtonLabel;
        }
    
        private System.Drawing.Bitmap GetImageByName(string imageName)
        {
            var asm = System.Reflection.Assembly.GetExecutingAssembly();
            // The base name is the assembly name plus ".Properties.Resources". GetObject returns
            // null for an unknown name, which gives a blank icon. A resource that is not a Bitmap
            // makes the cast throw.
            var rm = new System.Resources.ResourceManager(asm.GetName().Name + ".Properties.Resources", asm);
            return (Bitmap)rm.GetObject(imageName);
        }
        public BitmapSource ToBitmapSource(System.Drawing.Image bitmap)
        {

            if (bitmap == null) return null;
            using (MemoryStream stream = new MemoryStream())
            {
                // The bitmap is re-encoded as PNG so the WPF decoder can read it from memory.
                bitmap.Save(stream, ImageFormat.Png);

                stream.Position = 0;
                // OnLoad decodes the whole stream now, so the frame stays valid after the using
                // block disposes the stream.
                BitmapFrame result = BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);

                // A frozen frame is read-only and can be used from any thread.
                result.Freeze();

                return result;
            }
        }
        

        private void UpdateForLocation()
        {
            if (this._currentButtonLocation == ButtonLocation.Top)
            {
                // With ShiftHighlightOnly set, only the strip moves and the icon keeps its angle.
                if (!this.ShiftHighlightOnly)
                {
                    RotateTransformIcon.Angle = 180;
                }

                // At the top the strip sits on the bottom edge, facing the content.
                this.OnHighlight.VerticalAlignment = VerticalAlignment.Bottom;
            }
            else //bottom
            {
                if (!this.ShiftHighlightOnly)
                {
                    RotateTransformIcon.Angle = 0;
                }

                this.OnHighlight.VerticalAlignment = VerticalAlignment.Top;
            }
        }
    
        /// <summary>
        /// Used for initial startup when no buttons are maybe on. 
        /// This sets up the button states
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToolButton_OnLoaded(object sender, RoutedEventArgs e)
        {
            // This picks up IconImage and ButtonLabel values that were set before the control
            // existed or that bypassed the property wrappers.
            SetImage();
            OnHighlight.Background = _highlightBrushDark;
        }

        /// <summary>
        /// Does the colour of the button
        /// </summary>
        private void SetBackground()
        {
            this.Background = _isOn ? this._backgroundBrushDark : this._backgroundBrush;
            if (!_isOn)
            {
                SetHighlight();
            }

        }

        private void SetHighlight()
        {
        }
        
        private void UIElement_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.isDisabled) return;
            if (this.ExecuteWhen == ExecuteWhenType.ToggleButton)
            {
                // A toggle flips on each press. Other modes are simply on while pressed.
                this.IsOn = !this._isOn;
            }
            else
            {
                this.IsOn = true; 
            }
           
        }
        
        private void UIElement_OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (this.isDisabled) return;
            // The mouse gives no device, so Unknown is reported. ToolSelected fires before IsOn is
            // reset, so its handlers still see the button on.
            SelectTool(User32.UserInputDevice.Unknown);
            // The button goes off again on release only when ExecuteWhen is the enum's default
            // value. Other modes keep the state set on press.
            if (this.ExecuteWhen == default(ExecuteWhenType))
            {
                IsOn = false;
            }
           
            ExecAfterUp();
            SetHighlight();
        }
        /// <summary>
        /// Used to call click after 
        /// </summary>
        void ExecAfterUp()
        {
            this.AfterPointerUp?.Invoke(this, new EventArgs());
        }
        public event ToolSelectedEventHandler ToolSelected;
        public event EventHandler AfterPointerUp;
        /// <summary>
        /// So the the highlight set and also the click event is called in the main application
        /// </summary>
        private void OnToolSelected(User32.UserInputDevice device)
        {
            ToolSelectedEventArgs eventArgs = new ToolSelectedEventArgs(this.Tool, device);
            ToolSelected?.Invoke(this, eventArgs);
        }
        /// <summary>
        /// Selects the tool.
        /// </summary>
        /// <param name="device">
        /// The user input device
        /// </param>
        private void SelectTool(User32.UserInputDevice device)
        {
            if (this.IsDisabled) return;
            // Touch and stylus captures are released first, so later input is not routed to this
            // button.
            this.ReleaseAllTouchCaptures();
            this.ReleaseStylusCapture();
            this.OnToolSelected(device);
        }
        /// <summary>
        /// Set the button state to on. This does not trigger the event that normally happens when you push the button
        /// </summary>
        /// <param name="on"></param>
        public void SetButton(bool on)
        {
            // This changes only the look. Neither ToolSelected nor AfterPointerUp is raised.
            this.IsOn = on;
            SetHighlight();
        }

        private void ToolButton_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            
        }
        /// <summary>
        /// This is called by the parent button
        /// </summary>
        /// <param name="w"></param>
        /// <param name="h"></param>
        public void SetButtonSize(int w, int h)
        {
            this.Height = h;
            // Icon and font scale with height. For example, h = 40 and ResizeFactor 0.55 give a 22
            // x 22 icon and a 12 pt font.
            this.ImageIcon.Width = h * ResizeFactor;
            this.ImageIcon.Height = h * ResizeFactor;
            //scale text to button height. May need re-adjusting later
            this.TextBlockMenuText.FontSize = h * 0.30;
        }

        private void ToolButton_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // Hover darkens the button whatever its state. MouseLeave restores the brush that
            // matches IsOn.
            this.Background = this._backgroundBrushDark;
           
        }

        private void ToolButton_OnMouseLeave(object sender, MouseEventArgs e)
        {
            SetBackground();
            SetHighlight();
        }
        public event PropertyChangedEventHandler PropertyChanged;

        

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
