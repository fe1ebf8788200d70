using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows;

namespace UpdateLib.Updater
{
    public class Downloader
    {
        readonly WebClient webClient = new WebClient();
        private string _msiPath;

        public void StartDownload()
        {
            UpdateUtils.EnsureCleanDownloadFolder();
            webClient.DownloadFileCompleted += WebClient_DownloadFileCompletedCopyUpdater;
            _msiPath = Path.Combine(UpdateUtils.UpdateFolderPath, "AnnotateSetup.msi");
            webClient.DownloadFileAsync(new Uri(UpdateUtils.DOWNLOADURL), _msiPath);
        }

        private void WebClient_DownloadFileCompletedCopyUpdater(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null || e.Cancelled) return;
            try
            {
                string installPath = UpdateUtils.GetInstallPath();
                CopyUpdater.Update(_msiPath, installPath);
                UpdateUtils.Finalize = true;
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
}
