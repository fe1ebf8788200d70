using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SlidePlusCore.Utility;

namespace ToolBarLib
{
    /// <summary>
    /// An image button: shows the normal image, the activated one while pressed (or while on, as a toggle), and
    /// raises ToolSelected on press or release as ExecuteWhen says.
    /// </summary>
    public class ButtonItem : Image
    {
        private readonly ImageSource _normal, _activated;

        public ButtonItem(ImageSource normal, ImageSource activated, ToolType tool)
        {
            _normal = normal;
            _activated = activated;
            Tool = tool;
            Source = normal;
        }

        public event ToolSelectedEventHandler ToolSelected;
        public ToolType Tool { get; }
        public ExecuteWhenType ExecuteWhen { get; set; }

        public bool IsDisabled
        {
            get => !IsEnabled;
            set { IsEnabled = !value; Opacity = value ? 0.3 : 1.0; }
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            Source = ExecuteWhen == ExecuteWhenType.ToggleButton && Source == _activated ? _normal : _activated;
            if (ExecuteWhen != ExecuteWhenType.OnRelease) Select();
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            if (ExecuteWhen == ExecuteWhenType.ToggleButton) return;
            Source = _normal;
            if (ExecuteWhen == ExecuteWhenType.OnRelease) Select();
        }

        private void Select() => ToolSelected?.Invoke(this, new ToolSelectedEventArgs(Tool, User32.GetMouseEventSource()));
    }
}
