using System;
using System.IO;
using System.Windows.Forms;
using Screen = System.Windows.Forms.Screen;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Image = System.Drawing.Image;
using Graphics = System.Drawing.Graphics;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Drawing.Imaging;
using Rectangle = System.Drawing.Rectangle;
using System.Windows;

namespace Annotate
{
    public static class ScreenShot
    {
        static string _prefix = "Annotate";

        /// <summary>
        /// The name carries local time to the second, so two calls in the same second give the same
        /// path.
        /// </summary>
        public static string MakePath()
        {
            var desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            var now = DateTime.Now;
            string time = now.ToString("yyyyMMddHHmmss");
            return Path.Combine(desktopPath, _prefix + " " + time + ".png");
        }

        public static string MakeQRPath()
        {
            var tempPath = Path.GetTempPath();
            var now = DateTime.Now;
            string time = now.ToString("yyyyMMddHHmmss");
            return Path.Combine(tempPath, _prefix + " " + time + ".png");
        }

       public static bool ScreenShotOfAllMonitors(string path)
        {
            int minLeft = SystemInformation.VirtualScreen.Left;
            int minTop = SystemInformation.VirtualScreen.Top;
            int maxWidth = SystemInformation.VirtualScreen.Width;
            int maxHeight = SystemInformation.VirtualScreen.Height;
            using (var bitmap = new Bitmap(maxWidth, maxHeight))
            {
                using (var g = Graphics.FromImage(bitmap))
                {
                    // The virtual screen can start at negative coordinates when a monitor sits
                    // left of or above the primary. A monitor at -1920 lands at x 0 in the bitmap.
                    g.CopyFromScreen(minLeft, minTop, 0, 0, bitmap.Size);
                }
                try
                {
                    // Only save failures become false; errors during capture still throw.
                    bitmap.Save(path, ImageFormat.Png);
                }
                catch (Exception e) {
                    return false;
                }
                return true;
            }
        }
    }
}
