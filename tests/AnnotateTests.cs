using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Annotate;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;
using QrShareLib.QRCode;
using Xunit;

namespace Tests
{
   public class ScreenShotTests
   {
      [Fact]
      public void MakePathAndMakeQRPathNameTheFileByTheTime()
      {
         var path = ScreenShot.MakePath();
         Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), Path.GetDirectoryName(path));
         Assert.Matches(new Regex(@"^Annotate \d{14}\.png$"), Path.GetFileName(path));

         var qrPath = ScreenShot.MakeQRPath();
         Assert.Equal(Path.GetFullPath(Path.GetTempPath()).TrimEnd(Path.DirectorySeparatorChar), Path.GetDirectoryName(qrPath));
         Assert.Matches(new Regex(@"^Annotate \d{14}\.png$"), Path.GetFileName(qrPath));
      }

      [Fact]
      public void ScreenShotOfAllMonitorsWritesAPngTheSizeOfTheVirtualScreen()
      {
         var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
         try
         {
            Assert.True(ScreenShot.ScreenShotOfAllMonitors(path));
            using (var image = Image.FromFile(path))
            {
               Assert.Equal(ImageFormat.Png.Guid, image.RawFormat.Guid);
               Assert.Equal(SystemInformation.VirtualScreen.Size, image.Size);
            }
         }
         finally
         {
            File.Delete(path);
         }
      }

      [Fact]
      public void ScreenShotOfAllMonitorsIsFalseWhenTheFileCannotBeWritten()
      {
         var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "missing", "shot.png");
         Assert.False(ScreenShot.ScreenShotOfAllMonitors(path));
      }
   }

   [Collection("stand-in server")]
   public class PdfUploaderTests : IDisposable
   {
      private readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

      public PdfUploaderTests()
      {
         Directory.CreateDirectory(_dir);
      }

      public void Dispose()
      {
         Directory.Delete(_dir, true);
      }

      private string MakePdf()
      {
         using (var bitmap = new Bitmap(96, 48))
         {
            return PdfUploader.ImageToPdf(Path.Combine(_dir, "shot one.png"), bitmap);
         }
      }

      [Fact]
      public void ImageToPdfGivesOnePageHoldingTheImage()
      {
         var pdf = MakePdf();
         Assert.Equal(Path.Combine(_dir, "shot one.pdf"), pdf);

         using (var document = PdfReader.Open(pdf, PdfDocumentOpenMode.Import))
         {
            Assert.Equal(1, document.PageCount);
            var page = document.Pages[0];
            Assert.Equal(2, page.Width.Point / page.Height.Point, 3);
            var xObjects = page.Resources.Elements.GetDictionary("/XObject");
            Assert.Single(xObjects.Elements.Keys);
            var image = (PdfDictionary) ((PdfReference) xObjects.Elements.Values.First()).Value;
            Assert.Equal("/Image", image.Elements.GetName("/Subtype"));
            Assert.Equal(96, image.Elements.GetInteger("/Width"));
            Assert.Equal(48, image.Elements.GetInteger("/Height"));
         }
      }

      [Fact]
      public void UploadFileStoresThePdfAtTheAnsweredUrl()
      {
         var pdf = MakePdf();
         using (StandIn.Start())
         {
            var answer = PdfUploader.PostFile(pdf);

            Assert.Equal("ok", answer.result);
            Assert.StartsWith("/", answer.url);
            using (var client = new WebClient())
            {
               Assert.Equal(File.ReadAllBytes(pdf), client.DownloadData($"http://127.0.0.1:{StandIn.Port}" + answer.url));
            }
         }
      }

      [Fact]
      public void UploadFileWithNothingListeningIsNotOk()
      {
         var answer = PdfUploader.PostFile(MakePdf());
         Assert.NotEqual("ok", answer.result);
      }
   }
}
