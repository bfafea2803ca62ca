/*
 * Code-behind for the ReminderCalender class, which ReminderPopupControl builds on demand; it only
 * loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using Pelrovel.im.View.BaseContentControl;
using Pelrovel.im.ViewModel;

namespace Pelrovel.im.View.TaskDialogControls
{
    /// <summary>
    /// ReminderCalender.xaml 的交互逻辑
    /// </summary>
    public partial class ReminderCalender : PelrovelUserControl
    {
        public ReminderCalender()
        {
            this.InitializeComponent();
        }
    }
}
