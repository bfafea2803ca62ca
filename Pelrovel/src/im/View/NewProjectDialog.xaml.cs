using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using Pelrovel.DataAccess;
using Pelrovel.im.View.BaseContentControl;

namespace Pelrovel.im.View
{
    /// <summary>
    /// New or edited project on NewProjectViewModel. One instance is kept and hidden between uses;
    /// it hides once the view model has sent the saved project.
    /// </summary>
    public partial class NewProjectDialog : PelrovelWindow
    {
        private static NewProjectDialog projectDialog;
        public static NewProjectDialog ProjectDialog
        {
            get
            {
                if (projectDialog == null)
                    projectDialog = new NewProjectDialog();
                return projectDialog;
            }
        }

        protected NewProjectDialog()
        {
            InitializeComponent();

            Messenger.Default.Register<Task>(this, (task) =>
            {
                if (task.DataType == "project")
                    Visibility = Visibility.Collapsed;
            });
        }

        // The one instance is hidden, not closed, so that it can be shown again.
        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            Visibility = Visibility.Collapsed;
        }

        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Collapsed;
        }

        private void this_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Visibility = Visibility.Collapsed;
            }
        }
    }
}
