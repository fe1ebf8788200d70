using SlidePlusCore.Utility;

namespace ToolBarLib
{
    public enum ToolType { none, cancel, source, zoomout, zoomin, fit, capture, maxactivity }

    /// <summary>OnRelease is the default: such buttons act on release and spring back off.</summary>
    public enum ExecuteWhenType { OnRelease, OnPress, ToggleButton }

    public enum BackgroundState { Color, Texture, Duplicate }

    public enum ShiftLocation { Top, Bottom }

    public delegate void ToolSelectedEventHandler(object sender, ToolSelectedEventArgs args);

    public class ToolSelectedEventArgs : System.EventArgs
    {
        public ToolSelectedEventArgs(ToolType tool, User32.UserInputDevice device) { Tool = tool; Device = device; }

        public ToolType Tool { get; }
        public User32.UserInputDevice Device { get; }
    }
}

namespace ToolBarLib.Annotations
{
    /// <summary>Marks a method that raises PropertyChanged for the calling member.</summary>
    [System.AttributeUsage(System.AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : System.Attribute { }
}
