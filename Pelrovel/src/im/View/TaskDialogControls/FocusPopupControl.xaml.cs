/*
 * Code-behind for a popup that fills its border with a StartTimeCalenderControl the first time the
 * border loads.
 */
using System.Windows;
using System.Windows.Controls;
using Pelrovel.im.View.BaseContentControl;
using Pelrovel.im.ViewModel;

namespace Pelrovel.im.View.TaskDialogControls
{
    /// <summary>
    /// FocusPopupControl.xaml 的交互逻辑
    /// </summary>
    public partial class FocusPopupControl : PelrovelUserControl
    {
        public FocusPopupControl()
        {
            this.InitializeComponent();
        }

        private void Border_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the element re-enters the tree, so the calendar is built
            // once; its DataContext is copied at creation and not updated afterwards.
            if (null == border.Child)
            {
                var control = new StartTimeCalenderControl();
                control.DataContext = DataContext;
                border.Child = control;
            }
        }
    }
}
