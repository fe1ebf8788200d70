using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Resources;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media.Imaging;

namespace Annotate
{
    public static class ResourceExt
    {
        /// <summary>
        /// Returns null when the name is missing, when the resource is not a Bitmap, or when the
        /// lookup throws.
        /// </summary>
        public static Bitmap GetImageByName(string imageName)
        {
            Bitmap image = null;
            try
            {
                Assembly activeAssembly = Assembly.GetExecutingAssembly();
                ResourceManager rm = new ResourceManager(activeAssembly.GetName().Name + ".Properties.Resources",activeAssembly);
                image = (Bitmap)rm.GetObject(imageName);
            }
            catch (Exception ex)
            {
                return null;
            }

            return image;
        }

        public static BitmapSource ToBitmapSource(Image bitmap,bool isPng=false)
        {
            if(bitmap == null)
            {
                return null;
            }
            using (var memoryStream = new MemoryStream())
            {
                bitmap.Save(memoryStream,isPng?ImageFormat.Png:ImageFormat.Bmp);
                // Save leaves the stream at its end, so rewind it before the decoder reads it.
                memoryStream.Position = 0;

                // OnLoad decodes everything now, so the frame outlives the disposed stream.
                // Freezing lets other threads use it.
                var bitmapImage = BitmapFrame.Create(memoryStream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                bitmapImage.Freeze();
                return bitmapImage;
            }
        }

        public static BitmapSource GetBitmapSourceByName(string name,bool isPng=false)
        {
            using (Bitmap source = GetImageByName(name))
            using (Bitmap resized = source.ResizeProportional(108, 108, false))
                return ToBitmapSource(resized,isPng);
        }
    }
}
