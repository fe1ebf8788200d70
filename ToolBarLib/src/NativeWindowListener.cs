using System;
using System.Windows.Forms;

namespace ToolBarLib
{
    /// <summary>
    /// Subclasses a native window and raises OnSetCursor for each WM_SETCURSOR it receives.
    /// </summary>
    public class NativeWindowListener : NativeWindow
    {
        private const int WM_SETCURSOR = 0x0020;

        public delegate void SetCursorEventHandler();

        public event SetCursorEventHandler OnSetCursor;

        public NativeWindowListener(IntPtr handle)
        {
            AssignHandle(handle);
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_SETCURSOR) OnSetCursor?.Invoke();
            base.WndProc(ref m);
        }
    }
}
