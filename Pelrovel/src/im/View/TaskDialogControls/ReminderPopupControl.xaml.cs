/*
 * Code-behind for a reminder popup that builds a ReminderCalender when its calendar popup opens
 * and discards it when the popup closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Pelrovel.im.View.BaseContentControl;

namespace Pelrovel.im.View.TaskDialogControls
{
    /// <summary>
    /// ReminderPopupControl.xaml 的交互逻辑
    /// </summary>
    public partial class ReminderPopupControl : PelrovelUserControl
    {
        public ReminderPopupControl()
        {
            this.InitializeComponent();
        }

        private void absoluteReminderSettingCal_Opened(object sender, EventArgs e)
        {
            // The calendar takes this control's current DataContext, so each opening binds to
            // whatever the view model is at that moment.
            if (null == absoluteReminderSettingCal.Child)
            {
                var calender = new ReminderCalender();
                calender.DataContext = DataContext;
                absoluteReminderSettingCal.Child = calender;
            }
        }

        private void absoluteReminderSettingCal_Closed(object sender, EventArgs e)
        {
            // Clearing the child means the next Opened event finds it null and creates a fresh
            // calendar.
            absoluteReminderSettingCal.Child = null;
        }
    }
}
