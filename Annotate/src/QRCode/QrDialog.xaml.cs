using System.Windows;
using System.Windows.Media.Imaging;

namespace Annotate.QRCode
{
   /// <summary>
   /// Shows the QR code of an uploaded screenshot and its address, which can be selected and copied.
   /// </summary>
   public partial class QrDialog : Window
   {
      public QrDialog()
      {
         InitializeComponent();
      }

      public void LoadImage(BitmapSource image)
      {
         ImageQr.Source = image;
      }

      public void SetUrl(string url)
      {
         TextBoxUrl.Text = url;
      }
   }
}
