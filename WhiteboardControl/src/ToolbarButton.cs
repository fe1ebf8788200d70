using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WhiteboardControl
{
    public enum DualStateButtonAction { None, PressedOn, PressedOff }

    public class ButtonActionEventArgs : EventArgs
    {
        public DualStateButtonAction Action { get; }
        public ButtonActionEventArgs(DualStateButtonAction action) { Action = action; }
    }

    /// <summary>
    /// A two-state toolbar button showing the picture named by OnImage (images/NAME.png in this
    /// library). A press toggles IsOn and reports the state it ended in. A Momentary button is on
    /// only while held: it reports PressedOn on the press and PressedOff on the release.
    /// </summary>
    public class ToolbarButton : Border
    {
        private static readonly Brush OnBrush = new SolidColorBrush(Color.FromRgb(0xD5, 0xD5, 0xD5));
        private readonly Image _image = new Image();
        private string _onImage;
        private bool _isOn;

        public event EventHandler<ButtonActionEventArgs> OnAction;
        public string Group { get; set; }
        public bool Momentary { get; set; }

        public ToolbarButton()
        {
            Background = Brushes.Transparent;
            Child = _image;
        }

        public static ImageSource Art(string name) =>
            new BitmapImage(new Uri("pack://application:,,,/WhiteboardControl;component/images/" + name + ".png"));

        public string OnImage
        {
            get => _onImage;
            set { _onImage = value; _image.Source = Art(value); }
        }

        public bool IsOn
        {
            get => _isOn;
            set { _isOn = value; Background = value ? OnBrush : Brushes.Transparent; }
        }

        public void SetSize(double w, double h)
        {
            Width = w;
            Height = h;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (Momentary) CaptureMouse();
            Press(Momentary || !IsOn);
            e.Handled = true;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (!Momentary || !IsOn) return;
            ReleaseMouseCapture();
            Press(false);
            e.Handled = true;
        }

        private void Press(bool on)
        {
            IsOn = on;
            OnAction?.Invoke(this, new ButtonActionEventArgs(on ? DualStateButtonAction.PressedOn : DualStateButtonAction.PressedOff));
        }
    }
}
