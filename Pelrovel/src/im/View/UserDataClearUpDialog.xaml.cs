/*
 * Shows a dialog that either uploads all user data before closing or closes right away. OK starts
 * a BackgroundWorker that runs the upload off the UI thread; when it completes, the dialog closes
 * with DialogResult true. Log-off closes with true without uploading, and Close closes with false.
 */
using System.Windows;
using System.Windows.Input;
using Pelrovel.Business;
using Pelrovel.im.View.BaseContentControl;
using NLog;
using System;
using System.ComponentModel;

namespace Pelrovel.im.View
{
    /// <summary>
    /// UserDataClearUpDialog.xaml 的交互逻辑
    /// </summary>
    public partial class UserDataClearUpDialog : PelrovelWindow
    {
        bool isUploading = false;
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private BackgroundWorker uploadWorker;
        public UserDataClearUpDialog()
        {
            InitializeComponent();          
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //窗口拖动
            DragMove();
        }

        private void btnLogOff_Click(object sender, RoutedEventArgs e)
        {
            CloseWindow(true);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            CloseWindow(false);     
        }

        /// <summary>
        /// The close button is hidden and the other two buttons disabled so the dialog cannot be
        /// closed or restarted mid-upload.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            tbContent.Text = FindResource("SyncLoadingMsg").ToString();           
            btnOK.IsEnabled = false;
            btnLogOff.IsEnabled = false;
            btnClose.Visibility = System.Windows.Visibility.Hidden;

            uploadWorker = new BackgroundWorker();
            uploadWorker.DoWork +=  new DoWorkEventHandler(uploadWorker_DoWork);
            uploadWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(uploadWorker_RunWorkerCompleted);
            uploadWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on a worker thread, so it must not touch controls. Upload errors are logged and
        /// saved as agent exceptions rather than rethrown, so completion always follows.
        /// </summary>
        void uploadWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try {
                Api.GetApi().UploadAll();           
            }catch(Exception ex){
                UserDataClearUpDialog.logger.Info("Upload Error is {0}",ex.Message);
                Business.Service.SaveNewAgentException(ex);
            }
           
        }

        /// <summary>
        /// Closes with true whether or not the upload succeeded.
        /// </summary>
        void uploadWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            CloseWindow(true);                      
        }

        /// <summary>
        /// Setting DialogResult is only valid when the window was opened with ShowDialog.
        /// </summary>
        private void CloseWindow(bool? dialogResult)
        {
            this.DialogResult = dialogResult;            
            this.Close();
        }   
    }
}
