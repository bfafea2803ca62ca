/*
 * Code-behind for the start-time calendar hosted by FocusPopupControl; it loads its XAML layout
 * and keeps left-button presses on its panel from bubbling further.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Pelrovel.im.View.BaseContentControl;
using Pelrovel.im.ViewModel;

namespace Pelrovel.im.View.TaskDialogControls
{
    /// <summary>
    /// StartTimeCalenderControl.xaml 的交互逻辑
    /// </summary>
    public partial class StartTimeCalenderControl : PelrovelUserControl
    {
        private int index;

        public StartTimeCalenderControl()
        {
            this.InitializeComponent();
        }

        private void StackPanel_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            // Handling the press stops it here, so the hosting border and other ancestors do not
            // react to clicks inside the calendar.
            e.Handled = true;
        }
    }
}
