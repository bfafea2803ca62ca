/*
 * Wraps a templated text box and clear button around two bindable commands. The Enter handler
 * trims the input, and if anything is left it passes SearchCommand a three-string list whose last
 * two entries are both the fixed mode. The clear button empties the text and then runs
 * ClearCommand with that same mode. ClearAndClose only empties the text, so callers that use it
 * run no command.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ralvinia.Resources.Controls
{
    /// <summary>
    /// 搜索框：回车时以 [搜索文字, 搜索范围, 上次的搜索范围] 执行 SearchCommand；清除按钮和 ClearAndClose 清空搜索框，清除按钮再以搜索范围执行 ClearCommand
    /// </summary>
    [TemplatePart(Name = "PART_SearchText", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_ClearButton", Type = typeof(Button))]
    public class PelrovelSearchBox : Control
    {
        /// <summary>
        /// Sent as both the search scope and the previous scope in every search, and as the
        /// ClearCommand parameter; nothing here varies it.
        /// </summary>
        private const string CurrentSearchMode = "Current";
        private TextBox _searchText;

        public static readonly DependencyProperty SearchCommandProperty =
            DependencyProperty.Register("SearchCommand", typeof(ICommand), typeof(PelrovelSearchBox), new PropertyMetadata(null));

        public ICommand SearchCommand
        {
            get { return (ICommand)GetValue(SearchCommandProperty); }
            set { SetValue(SearchCommandProperty, value); }
        }

        public static readonly DependencyProperty ClearCommandProperty =
            DependencyProperty.Register("ClearCommand", typeof(ICommand), typeof(PelrovelSearchBox), new PropertyMetadata(null));

        public ICommand ClearCommand
        {
            get { return (ICommand)GetValue(ClearCommandProperty); }
            set { SetValue(ClearCommandProperty, value); }
        }

        static PelrovelSearchBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PelrovelSearchBox), new FrameworkPropertyMetadata(typeof(PelrovelSearchBox)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _searchText = GetTemplateChild("PART_SearchText") as TextBox;
            // Without PART_SearchText no search can start, and ClearAndClose does nothing.
            if (_searchText != null)
                _searchText.KeyDown += searchText_KeyDown;

            var btnClear = GetTemplateChild("PART_ClearButton") as Button;
            if (btnClear != null)
                btnClear.Click += (s, e) =>
                {
                    ClearAndClose();
                    if (ClearCommand != null)
                        ClearCommand.Execute(CurrentSearchMode);
                };
        }

        /// <summary>
        /// 清空搜索框
        /// </summary>
        public void ClearAndClose()
        {
            if (_searchText != null)
                _searchText.Text = string.Empty;
        }

        private void searchText_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Trimming before the empty check makes "   " count as empty, and in that case the
                // key is left unhandled.
                string searchString = _searchText.Text.Trim();
                if (string.IsNullOrEmpty(searchString))
                    return;

                if (SearchCommand != null)
                {
                    SearchCommand.Execute(new List<string> { searchString, CurrentSearchMode, CurrentSearchMode });
                }
                // The key is marked handled even when no SearchCommand is bound, and the search
                // text stays in the box afterwards.
                e.Handled = true;
            }
        }
    }
}
