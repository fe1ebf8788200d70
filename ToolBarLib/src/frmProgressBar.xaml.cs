using System;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using ToolBarLib.utils;

namespace ToolBarLib
{
    public partial class frmProgressBar : Window
    {
        string _filePath = string.Empty;
        public frmProgressBar(string filePath)
        {
            InitializeComponent();
            _filePath = filePath;
        }

        /// <summary>
        /// True when the upload succeeded; false when it failed or was cancelled.
        /// </summary>
        public bool? ShowView()
        {
            // The upload is started first because ShowDialog blocks until the completion handler
            // closes the window.
            UploadData();
            return ShowDialog();
        }

        private void UploadData()
        {
            StorageFile storageFile = new StorageFile { Name = System.IO.Path.GetFileName(_filePath), OpenReadStream = File.OpenRead(_filePath) };
            storageFile.OpenReadStream.Dispose();
            WebClient myWebClient = new WebClient();

            // baseUrl is joined to the path with no separator, so it must end with a slash.
            myWebClient.UploadFileAsync(new Uri(System.Configuration.ConfigurationManager.AppSettings["baseUrl"] + "api/Annotate/UploadFile?filename=" + Uri.EscapeDataString(storageFile.Name)), _filePath);
            myWebClient.UploadProgressChanged += new UploadProgressChangedEventHandler(WebClient_UploadProgressChanged);
            myWebClient.UploadFileCompleted += new UploadFileCompletedEventHandler(WebClient_UploadFileCompleted);
        }        

        private void WebClient_UploadFileCompleted(object sender, UploadFileCompletedEventArgs e)
        {
            // Setting the dialog result closes the window and tells ShowView how the upload ended.
            this.Dispatcher.Invoke(() => DialogResult = e.Error == null && !e.Cancelled);
        }

        void WebClient_UploadProgressChanged(Object sender, UploadProgressChangedEventArgs e)
        {
            // ProgressPercentage runs from 0 to 100, matching the bar's Minimum and Maximum.
            this.Dispatcher.Invoke(() => pg1.Value = e.ProgressPercentage);
        }
    }
}
