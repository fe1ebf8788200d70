using System.Reflection;
using System.Windows;
using UpdateLib.Updater;

namespace Annotate
{
   public partial class App : Application
   {
      /// <summary>
      /// The splash shows until the overlay and the toolbar are up. They are built once the splash
      /// has rendered, after its Loaded handler has started its timer. The toolbar's Owner must be
      /// the overlay: ToolbarWindow.Window_Loaded reads it as its MainWindow.
      /// </summary>
      protected override void OnStartup(StartupEventArgs e)
      {
         base.OnStartup(e);

         // Update checks compare this program's version, not UpdateLib's.
         UpdateUtils.MainAssembly = Assembly.GetExecutingAssembly();

         var splash = new SplashScreen();
         splash.ContentRendered += (s, a) =>
         {
            var main = new MainWindow();
            MainWindow = main;
            main.Show();

            new ToolbarWindow {Owner = main}.Show();
            splash.Close();
         };
         splash.Show();
      }
   }
}
