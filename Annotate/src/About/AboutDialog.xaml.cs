using System.Reflection;
using System.Windows;

namespace Annotate.About
{
   /// <summary>
   /// The program's name and version. OK is the cancel button too, so it closes the dialog.
   /// </summary>
   public partial class AboutDialog : Window
   {
      public AboutDialog()
      {
         InitializeComponent();
         TextBlockVersion.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version;
      }
   }
}
