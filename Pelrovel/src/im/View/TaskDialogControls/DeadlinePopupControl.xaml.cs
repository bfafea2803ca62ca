/*
 * Code-behind for a deadline popup that loads its XAML layout and stops left-button presses on its
 * floating border from travelling further up the visual tree.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Pelrovel.im.View.BaseContentControl;
using Pelrovel.im.ViewModel;

namespace Pelrovel.im.View.TaskDialogControls
{
    /// <summary>
    /// DeadlinePopupControl.xaml 的交互逻辑
    /// </summary>
    public partial class DeadlinePopupControl : PelrovelUserControl
    {
        public DeadlinePopupControl()
        {
            this.InitializeComponent();
        }

        //太神奇，mouseDown无法捕获，只能充浮动的border冒泡上来捕获一下
        private void Border_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            // Marking the press handled keeps ancestors that listen without handledEventsToo from
            // receiving clicks made inside this border.
            e.Handled = true;
        }

        private void Border_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {

        }
    }
}
