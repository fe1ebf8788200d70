using System;
using System.Runtime.InteropServices;
using System.Windows;
using Drawing = System.Drawing;
using WinForms = System.Windows.Forms;

namespace DrawingLib
{
    public static class ScreenExtensions
    {
        [DllImport("User32.dll")]
        private static extern IntPtr MonitorFromPoint([In] Drawing.Point pt, [In] uint dwFlags);

        [DllImport("Shcore.dll")]
        private static extern IntPtr GetDpiForMonitor([In] IntPtr hmonitor, [In] DpiType dpiType, out uint dpiX, out uint dpiY);

        public static WinForms.Screen GetScreenAt(this Point p)
        {
            // The WPF coordinates are truncated toward zero, so 10.9 becomes 10 and -0.5 becomes
            // 0.
            return WinForms.Screen.FromPoint(new Drawing.Point((int)p.X, (int)p.Y));
        }

        /// <summary>
        /// The DPI comes from the monitor that holds the screen's top-left corner; the HRESULT is
        /// dropped, so dpiX and dpiY are reliable only when the call succeeds.
        /// </summary>
        public static void GetDpi(this WinForms.Screen screen, DpiType dpiType, out uint dpiX, out uint dpiY)
        {
            var pnt = new Drawing.Point(screen.Bounds.Left + 1, screen.Bounds.Top + 1);
            // Flag 2 picks the nearest monitor, so the point one pixel inside the bounds always
            // resolves to a handle, even at an edge.
            var mon = MonitorFromPoint(pnt, 2/*MONITOR_DEFAULTTONEAREST*/);
            GetDpiForMonitor(mon, dpiType, out dpiX, out dpiY);
        }
    }

    /// <summary>
    /// The values are passed straight to GetDpiForMonitor, so they must keep these numbers.
    /// </summary>
    public enum DpiType
    {
        Effective = 0,
        Angular = 1,
        Raw = 2,
    }
}
