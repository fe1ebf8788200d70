using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using PieInTheSky;

namespace Annotate
{
   public static class Extensions
   {
      /// <summary>
      /// The item's Tag as text, e.g. the colour name "Red"; null when there is no Tag.
      /// </summary>
      public static string TagToString(this PieMenuItem item)
      {
         return item.Tag?.ToString();
      }

      /// <summary>
      /// Scales the bitmap to fit inside width x height, keeping its aspect ratio. Unless enlarge
      /// is true, a bitmap that already fits keeps its size.
      /// </summary>
      public static Bitmap ResizeProportional(this Bitmap bitmap, int width, int height, bool enlarge)
      {
         var scale = Math.Min((double) width / bitmap.Width, (double) height / bitmap.Height);

         if (scale > 1 && !enlarge)
         {
            scale = 1;
         }

         var result = new Bitmap(Math.Max(1, (int) (bitmap.Width * scale)), Math.Max(1, (int) (bitmap.Height * scale)));

         using (var g = Graphics.FromImage(result))
         {
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.DrawImage(bitmap, 0, 0, result.Width, result.Height);
         }

         return result;
      }
   }
}
