using System;
using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;
using Annotate;
using Newtonsoft.Json;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using QRCoder;

namespace QrShareLib.QRCode
{
   /// <summary>
   /// The web service's answer to an upload: result is "ok" on success, and url is the path of the
   /// stored file on the share host.
   /// </summary>
   public class UploadResult
   {
      public string result;
      public string url;
   }

   public static class PdfUploader
   {
      /// <summary>
      /// Writes the image on one page of its own size beside path, with the extension .pdf, and
      /// returns the PDF's path.
      /// </summary>
      public static string ImageToPdf(string path, Image image)
      {
         var pdfPath = Path.ChangeExtension(path, ".pdf");

         using (var stream = new MemoryStream())
         using (var document = new PdfDocument())
         {
            image.Save(stream, ImageFormat.Png);
            stream.Position = 0;

            using (var xImage = XImage.FromStream(stream))
            {
               var page = document.AddPage();
               page.Width = XUnit.FromPoint(xImage.PointWidth);
               page.Height = XUnit.FromPoint(xImage.PointHeight);

               using (var graphics = XGraphics.FromPdfPage(page))
               {
                  graphics.DrawImage(xImage, 0, 0, xImage.PointWidth, xImage.PointHeight);
               }
            }

            document.Save(pdfPath);
         }

         return pdfPath;
      }

      /// <summary>
      /// The owner window plays no part in the upload itself, which PostFile does.
      /// </summary>
      public static UploadResult UploadFile(string pdfPath, Window owner)
      {
         return PostFile(pdfPath);
      }

      /// <summary>
      /// Posts the file to the web service named by baseUrl in appSettings (it must end with a
      /// slash). A request that fails gives the error's message as the result.
      /// </summary>
      public static UploadResult PostFile(string pdfPath)
      {
         try
         {
            using (var client = new WebClient())
            {
               var answer = client.UploadFile(ConfigurationManager.AppSettings["baseUrl"] + "api/Annotate/UploadFile?filename=" +
                                              Uri.EscapeDataString(Path.GetFileName(pdfPath)), pdfPath);

               return JsonConvert.DeserializeObject<UploadResult>(Encoding.UTF8.GetString(answer)) ?? new UploadResult();
            }
         }
         catch (Exception e)
         {
            return new UploadResult {result = e.Message};
         }
      }

      public static BitmapSource GenerateQrCode(string url)
      {
         using (var generator = new QRCodeGenerator())
         using (var data = generator.CreateQrCode(url, QRCodeGenerator.ECCLevel.Q))
         using (var code = new QRCoder.QRCode(data))
         using (var bitmap = code.GetGraphic(10))
         {
            return ResourceExt.ToBitmapSource(bitmap, true);
         }
      }
   }
}
