using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ToolBarLib.Utils
{
    public static class ImageExt
    {
        /// <summary>
        /// A new bitmap of the image drawn at width x height, or, when preserveAspectRatio is set, at the largest size
        /// with the image's proportions that fits in width x height.
        /// </summary>
        public static Image Resize(Image image, int width, int height, bool preserveAspectRatio)
        {
            if (preserveAspectRatio)
            {
                var scale = Math.Min((double)width / image.Width, (double)height / image.Height);
                width = (int)(image.Width * scale);
                height = (int)(image.Height * scale);
            }

            var result = new Bitmap(width, height);
            using (var g = Graphics.FromImage(result))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(image, 0, 0, width, height);
            }
            return result;
        }
    }
}
