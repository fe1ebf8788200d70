using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Threading;
using UpdateLib.Updater;

namespace UpdateLib
{
    public static class UpdateCtrl
    {
        static UpdateCtrl()
        {
            ServicePointManager.SecurityProtocol =  SecurityProtocolType.Tls12;
        }
        public static void LaunchFinalize()
        {
            if (UpdateUtils.Finalize)
            {
                var finalize = Path.Combine(UpdateUtils.GetPathFromEnvironment(), "FinalizerG.exe");
                try
                {
                    Process.Start(new ProcessStartInfo { FileName = finalize });
                }
                catch (Exception e)
                {
                    // ignored
                }
            }
        }

        public static bool IsNewVersionAvailable()
        {
            return UpdateUtils.CanUpdate(UpdateUtils.GetCurrentVersion());
        }

        private static void UpdateUpdater()
        {
            var updaterPath = Path.Combine(UpdateUtils.UpdateFolderPath, UpdateUtils.ProgName, "FinalizerG.exe");
            if (!File.Exists(updaterPath))
            {
                return; 
            }
            var destinationPath = Path.Combine(UpdateUtils.GetInstallPath(), "FinalizerG.exe");
            try
            {
                File.Copy(updaterPath, destinationPath, true);
            }
            catch (Exception)
            {
                // ignored
            }
            UpdateUtils.EnsureCleanDownloadFolder();
        }

        public static void SilentUpdate()
        {
            try            {
                UpdateUpdater();
                if (!IsNewVersionAvailable()) return;
                var downloader = new Downloader();
                downloader.StartDownload();
            }
            catch (Exception e)
            {
                // ignored
            }
        }

      

        public static void ShowDialog(bool closeDialog = false)
        {
            var updateDialog = new UpdateProgress() { CloseDialog = closeDialog, WindowStartupLocation = WindowStartupLocation.CenterScreen };
            updateDialog.ShowDialog();
        }

        public static void ShowDialogAtStartup(Window owner)
        {
            var updateDialog = new UpdateProgress(false) { Owner = owner };
            updateDialog.ShowDialog();
        }
    }
}
