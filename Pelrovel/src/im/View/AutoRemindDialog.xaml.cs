using System.Windows;
using Pelrovel.im.View.BaseContentControl;

namespace Pelrovel.im.View
{
    /// <summary>
    /// Shows a task's reminder (AutoReminderViewModel) when its time comes.
    /// </summary>
    public partial class AutoRemindDialog : PelrovelWindow
    {
        public AutoRemindDialog()
        {
            InitializeComponent();
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
