using System.Diagnostics;

namespace Annotate
{
   public class UrlLauncher
   {
      private readonly string _url;

      public UrlLauncher(string url)
      {
         _url = url;
      }

      /// <summary>
      /// The shell opens the address in the user's default browser.
      /// </summary>
      public void OpenInBrowser()
      {
         Process.Start(new ProcessStartInfo(_url) {UseShellExecute = true});
      }
   }
}
