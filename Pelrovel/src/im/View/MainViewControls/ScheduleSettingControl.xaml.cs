/*
 * Its cancel button clears the shared main view model's dragging flag and its schedule-setting
 * view model, and a key filter lets a date-time input take only digits and editing keys.
 */
using System.Windows;
using System.Windows.Input;
using Pelrovel.im.ViewModel;

namespace Pelrovel.im.View.MainViewControls
{
    /// <summary>
    /// Interaction logic for ScheduleSettingControl.xaml
    /// </summary>
    public partial class ScheduleSettingControl
    {
        public ScheduleSettingControl()
        {
            InitializeComponent();
        }

        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            ViewModelLocator.MainStatic.IsDraggingToSchedule = false;
            ViewModelLocator.MainStatic.ScheduleSettingVm = null;
        }

        private void dateTime_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // For example, Key.A is swallowed, while D5, NumPad5, Back and the arrow keys pass
            // through.
            if ((e.Key < Key.D0 || e.Key > Key.D9) && (e.Key < Key.NumPad0 || e.Key > Key.NumPad9))
            {
                if (e.Key != Key.Back && e.Key != Key.Delete && e.Key != Key.Tab &&
                    e.Key != Key.Left && e.Key != Key.Right && e.Key != Key.Up && e.Key != Key.Down)
                {
                    e.Handled = true;
                }
            }
        }

    }

}
