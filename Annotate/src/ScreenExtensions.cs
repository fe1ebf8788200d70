using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DrawingLib;

namespace Annotate
{
    public static class ScreenExtensions
    {
        [DllImport("User32.dll")]
        static extern IntPtr MonitorFromPoint([In] System.Drawing.Point pt, [In] uint dwFlags);

        [DllImport("Shcore.dll")]
        static extern IntPtr GetDpiForMonitor([In] IntPtr hmonitor, [In] DpiType dpiType, out uint dpiX, out uint dpiY);

        public static System.Drawing.Rectangle GetActualBounds(this Screen screen)
        {
            var bounds = screen.Bounds;

            uint dpiX=0, dpiY=0;
            GetDpi(screen, DpiType.Effective, out dpiX, out dpiY);
             // Only the width is scaled, by dpiX/96: at dpiX 120 a width of 1600 becomes 2000.
             // Height stays as it is.
             bounds.Width = (int)(bounds.Width * (dpiX / 96f));
            return bounds;
        }

        public static void GetDpi(this Screen screen, DpiType dpiType,out uint dpiX, out uint dpiY)
        {
            // Probes a point one pixel inside the top-left corner. Flag 2 falls back to the
            // nearest monitor.
            GetDpiForMonitor(MonitorFromPoint(new System.Drawing.Point(screen.Bounds.Left + 1, screen.Bounds.Top + 1), 2), dpiType, out dpiX, out dpiY);
        }
    }
}
