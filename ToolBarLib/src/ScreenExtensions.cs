using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DrawingLib;

namespace ToolBarLib {
	public static class ScreenExtensions {
		public static void GetDpi(this Screen screen, DpiType dpiType, out uint dpiX, out uint dpiY) {
			// Samples a point one pixel inside the screen's top-left corner. Flag 2 falls back to
			// the nearest monitor if no monitor holds that point.
			GetDpiForMonitor(MonitorFromPoint(new Point(screen.Bounds.Left + 1, screen.Bounds.Top + 1), 2u), dpiType, out dpiX, out dpiY);
		}

		[DllImport("User32.dll")]
		private static extern nint MonitorFromPoint([In] System.Drawing.Point pt, [In] uint dwFlags);

		[DllImport("Shcore.dll")]
		private static extern nint GetDpiForMonitor([In] nint hmonitor, [In] DpiType dpiType, out uint dpiX, out uint dpiY);
	}
}
