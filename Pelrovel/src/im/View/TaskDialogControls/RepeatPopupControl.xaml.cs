/*
 * Code-behind for a repeat popup whose cycle text box accepts only a whole number from 1 to 999.
 * Key down blocks keys other than digits and editing or navigation keys, key up checks the
 * resulting text and resets it to 1 when it is invalid, and gaining focus selects all the text so
 * typing replaces it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Pelrovel.im.View.BaseContentControl;
using Pelrovel.im.ViewModel;

namespace Pelrovel.im.View.TaskDialogControls
{
    /// <summary>
    /// RepeatPopupControl.xaml 的交互逻辑
    /// </summary>
    public partial class RepeatPopupControl : PelrovelUserControl
    {
        public RepeatPopupControl()
        {
            this.InitializeComponent();
        }

        private void RepeatCycleTb_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            //处理非数字输入
            int removeValue;
            // Failing to parse or landing outside 1–999 resets to "1" with all text selected; for
            // example typing 1000 or erasing every digit both leave "1", while 42 is kept.
            if (int.TryParse(RepeatCycleTb.Text, out removeValue))
            {
                if (removeValue < 1 || removeValue > 999)
                {
                    RepeatCycleTb.Text = "1";
                    RepeatCycleTb.SelectAll();
                    return;
                }
            }
            else
            {
                RepeatCycleTb.Text = "1";
                RepeatCycleTb.SelectAll();
                return;
            }
        }

        private void RepeatCycleTb_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // With either Ctrl key held every key passes through, so shortcuts such as paste are
            // allowed and the key-up check then cleans up any non-numeric text.
            if (System.Windows.Input.Keyboard.IsKeyDown(Key.RightCtrl) || System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                return;
            }

            // Allowed keys: top-row and numpad digits, Back, Delete, Escape, Enter, Home, End,
            // Left, Right, Tab and F1–F24.
            if ((e.Key >= Key.D0 && e.Key <= Key.D9)
                || e.Key == Key.Back || e.Key == Key.Delete || e.Key == Key.Escape || e.Key == Key.Enter
                || e.Key == Key.Home || e.Key == Key.End || e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Tab
                || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || (e.Key >= Key.F1 && e.Key <= Key.F24))
            {
                return;
            }
            // Any other key is swallowed here, so it never reaches the text box.
            e.Handled = true;
        }

        private void RepeatCycleTb_GotFocus(object sender, RoutedEventArgs e)
        {
            // Selecting all on focus lets the first keystroke replace the current value instead of
            // being appended to it.
            RepeatCycleTb.Focus();
            RepeatCycleTb.SelectAll();
            e.Handled = true;
        }
    }
}
