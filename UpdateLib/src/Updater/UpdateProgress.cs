using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows;
using System.Diagnostics;
using System.Windows.Threading;

namespace UpdateLib.Updater
{
    /// <summary>
    /// Interaction logic for UpdateProgress.xaml
    /// </summary>
    public partial class UpdateProgress
    {
        readonly WebClient webClient = new WebClient();
        readonly DispatcherTimer nextStepDTimer = new DispatcherTimer();
        private string _currentVersion;
        private readonly bool _showSearch;
        public UpdateProgress(bool showSearch = true)
        {
            _showSearch = showSearch;
            InitializeComponent();
        }

        public bool CloseDialog { get; set; }

        public void StartDownload()
        {
            webClient.DownloadProgressChanged += WebClient_DownloadProgressChanged;
            webClient.DownloadFileCompleted += WebClient_DownloadFileCompleted;
            webClient.DownloadFileAsync(new Uri(UpdateUtils.DOWNLOADURL), Path.Combine(UpdateUtils.UpdateFolderPath, "AnnotateSetup.msi"));
        }

        private void WebClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null || e.Cancelled)
            {
                GridDownload.Visibility = Visibility.Hidden;
                GridVersionCheck.Visibility = Visibility.Visible;
                StackPanelUpdateButtons.Visibility = Visibility.Hidden;
                CurrentVersion.Text = "Cannot connect to the update server.";
                StackPanelOk.Visibility = Visibility.Visible;
                return;
            }
            var info = new ProcessStartInfo(Path.Combine(UpdateUtils.UpdateFolderPath, "AnnotateSetup.msi")) { UseShellExecute = true };
            var p = new Process { StartInfo = info };
            p.Start();
            if (CloseDialog)
            {
                Close();
                return;
            }
            try
            {
                Application.Current?.Shutdown(0);
            }
            catch (NullReferenceException e1)
            {
                // ignored
            }
        }

        private void WebClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            ProgressBarDownload.Value = e.ProgressPercentage;
            RunPercentage.Text = string.Format("{0}%", e.ProgressPercentage);
        }

        private void UpdateProgress_OnLoaded(object sender, RoutedEventArgs e)
        {
            UpdateUtils.EnsureCleanDownloadFolder();
            if (!_showSearch)
            {
                Spinner.Visibility = Visibility.Hidden;
            }
            ProgressBarDownload.Value = 0;
            TextBlockChecking.Visibility = Visibility.Visible;
            CurrentVersion.Visibility = Visibility.Hidden;
        }

        private void CheckVersion()
        {
            try
            {
                nextStepDTimer.Interval = _showSearch ? TimeSpan.FromSeconds(3) : TimeSpan.FromSeconds(0.001);
                nextStepDTimer.Tick += NextStepDTimer_Tick;
                _currentVersion = GetCurrentVersion();
                nextStepDTimer.Start();
            }
            catch (Exception e)
            {
                CurrentVersion.Text = "Cannot connect to the update server.";
                CurrentVersion.Visibility = Visibility.Visible;
                TextBlockChecking.Visibility = Visibility.Hidden;
                StackPanelOk.Visibility = Visibility.Visible;
            }
        }

        private void NextStepDTimer_Tick(object sender, EventArgs e)
        {
            TextBlockChecking.Visibility = Visibility.Hidden;
            nextStepDTimer.Stop();
            if (UpdateUtils.CanUpdate(_currentVersion))
            {
                CurrentVersion.Text = "A new version " + _currentVersion + " is available. Do you want to update Annotate?  ";
                StackPanelUpdateButtons.Visibility = Visibility.Visible;
            }
            else
            {
                StackPanelOk.Visibility = Visibility.Visible;
            }
            CurrentVersion.Visibility = Visibility.Visible;
        }

        private string GetCurrentVersion()
        {
            // UpdateUtils gives "0.0" when the server cannot be reached.
            var version = UpdateUtils.GetCurrentVersion();
            if (version == "0.0") throw new WebException("Cannot connect to the update server.");
            return version;
        }

        private void ButtonUpdate_OnClick(object sender, RoutedEventArgs e)
        {
            GridVersionCheck.Visibility = Visibility.Hidden;
            GridDownload.Visibility = Visibility.Visible;
            StartDownload();
        }

        private void ButtonOk_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ButtonIgnore_OnClick(object sender, RoutedEventArgs e)
        {
            UpdateUtils.AddVersionToIgnoreList(_currentVersion);
            Close();
        }

        private void ButtonNotNow_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void UpdateProgress_OnContentRendered(object sender, EventArgs e)
        {
            CheckVersion();
        }
    }
}
