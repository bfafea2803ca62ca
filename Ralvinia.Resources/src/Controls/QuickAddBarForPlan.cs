/*
 * Provides a one-line box for adding tasks, built as a templated ItemsControl whose template
 * supplies a hover grid, a border and a text box. OnApplyTemplate hooks the grid's mouse enter and
 * leave events to swap the border's colors, and hooks the text box's key and text events.
 * PreviewKeyDown copies the current text into preTaskDetail before KeyDown runs. On Return,
 * KeyDown compares that copy with the current text, then clears the box and passes the text to
 * AddTaskCommand. TextChanged works out the word that ends at the caret.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Ralvinia.Resources.Controls
{
    [TemplatePart(Name = "PART_QuickAddBarForPlan", Type = typeof(UIElement))]
    public class QuickAddBarForPlan : ItemsControl
    {
        public static readonly DependencyProperty WaterMarkProperty = DependencyProperty.Register(
         "WaterMark", typeof(string), typeof(QuickAddBarForPlan),
         new PropertyMetadata(null));

        public static readonly DependencyProperty TaskInfoProperty
            = DependencyProperty.Register("TaskInfo", typeof(string), typeof(QuickAddBarForPlan), new PropertyMetadata(null));

        /// <summary>
        /// The host binds this command. It receives the entered text as its parameter and is
        /// skipped when null.
        /// </summary>
        public static readonly DependencyProperty AddTaskCommandProperty =
            DependencyProperty.Register("AddTaskCommand", typeof(System.Windows.Input.ICommand), typeof(QuickAddBarForPlan), new PropertyMetadata(null));


        /// <summary>
        /// Name of the template part that is looked up as the input text box.
        /// </summary>
        private const string PART_TaskInfo = "PART_TaskInfo";

        private TextBox contentTb;
        /// <summary>
        /// When true, the next TextChanged returns early and resets the flag to false.
        /// </summary>
        private bool _isEnter = false;
        private bool _isStartOnOpen = false;
        private bool _isCreatingNewItem = false;
        private string _newItemName;
        private DateTime _startAt;
        private string _projectName;
        private string _contextName;
        private string _taskTitle;
        private int _priority = 0;
        private string _priorityString;
        private int _boxType;
        private List<string> _tagList;

        public string TaskInfo
        {
            get { return (string)GetValue(TaskInfoProperty); }
            set { SetValue(TaskInfoProperty, value); }
        }

        public System.Windows.Input.ICommand AddTaskCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(AddTaskCommandProperty); }
            set { SetValue(AddTaskCommandProperty, value); }
        }

        public string WaterMark
        {
            get { return (string)GetValue(WaterMarkProperty); }
            set { SetValue(WaterMarkProperty, value); }
        }

        /// <summary>
        /// Points the default style key at this type, so the theme style keyed by
        /// QuickAddBarForPlan supplies the template.
        /// </summary>
        static QuickAddBarForPlan()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuickAddBarForPlan), new FrameworkPropertyMetadata(typeof(QuickAddBarForPlan)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Missing template parts are skipped: a template without the grid loses only the hover
            // colors, and one without the text box loses only text handling.
            var mainLayer = GetTemplateChild("gdMainLayer") as Grid;
            if (mainLayer != null)
            {
                mainLayer.MouseEnter += new MouseEventHandler(gdMainLayer_MouseEnter);
                mainLayer.MouseLeave += new MouseEventHandler(gdMainLayer_MouseLeave);
            }
                        contentTb = GetTemplateChild(PART_TaskInfo) as TextBox;
            if (contentTb != null)
            {
                contentTb.KeyDown += new KeyEventHandler(txtTaskInfo_KeyDown);
                contentTb.PreviewKeyDown += new KeyEventHandler(txtTaskInfo_PreviewKeyDown);
                contentTb.TextChanged += new TextChangedEventHandler(txtTaskInfo_TextChanged);
            }
        }

        /// <summary>
        /// Restores the resting colors of the template's "border" element when the pointer leaves.
        /// It does nothing if the template has no such Border.
        /// </summary>
        private void gdMainLayer_MouseLeave(object sender, MouseEventArgs e)
        {
            object taskDetailView = this.DataContext;

            Border border = GetTemplateChild("border") as Border;
            if (border != null)
            {
                BrushConverter bc = new BrushConverter();
                Brush border_background = (Brush)bc.ConvertFrom("#fafaf9");
                border.Background = border_background;
                border.BorderBrush = (Brush)bc.ConvertFrom("#FFE0E0E0");
            }
        }
        /// <summary>
        /// Applies the hover colors to the same Border, and gdMainLayer_MouseLeave undoes them.
        /// </summary>
        private void gdMainLayer_MouseEnter(object sender, MouseEventArgs e)
        {
            Border border = GetTemplateChild("border") as Border;
            if (border != null)
            {
                BrushConverter bc = new BrushConverter();
                Brush border_background = (Brush)bc.ConvertFrom("#edf6ff");
                border.Background = border_background;
                border.BorderBrush = (Brush)Brushes.LightBlue;
            }
        }
        #region 事件

        private void txtTaskInfo_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (e.Key == Key.Return)
            {
                // preTaskDetail was taken by PreviewKeyDown for this same keystroke. The text is
                // therefore submitted only when it is non-empty and unchanged since that moment.
                // Whitespace-only text still passes.
                if (preTaskDetail != "" && preTaskDetail == contentTb.Text)
                {
                    string taskInfo = contentTb.Text;
                    // The box is cleared before the command runs. The TextChanged this raises sees
                    // text with no space and a caret of 0, so its substring is empty.
                    contentTb.Text = string.Empty;
                    if (AddTaskCommand != null) AddTaskCommand.Execute(taskInfo);
                }
                // Return is marked handled whether or not anything was submitted.
                e.Handled = true;
            }
        }
        /// <summary>
        /// Copy of the text box content, written on every PreviewKeyDown and read by KeyDown.
        /// </summary>
        private string preTaskDetail = "";
        private void txtTaskInfo_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;

            if (tb == null) return;
            if (_isEnter)
            {
                _isEnter = false;
                return;
            }

            int startIndex;
            #region 获取查询字符串的起始位置
            // With a space in the text, the word starts at the last space before the caret. With a
            // caret at 0 the start is -1 and the handler stops. With no space at all, the word
            // starts at index 0.
            if (tb.Text.Contains(" "))
            {
                startIndex = tb.CaretIndex < 1 ? -1 : tb.Text.LastIndexOf(' ', tb.CaretIndex - 1);
            }
            else
            {
                startIndex = 0;
            }
            if (startIndex == -1)
            {
                return;
            }
            #endregion
            #region 获取起始位置后的查询字符串

            // For text "buy milk" with the caret at 8, LastIndexOf(' ', 7) is 3, so this is
            // Substring(3, 5), which gives " milk" with its leading space included.
            string filterWord = tb.Text.Substring(startIndex, tb.CaretIndex - startIndex);
            #endregion

        }

        /// <summary>
        /// Runs before KeyDown for every key, including Return, so KeyDown compares against the
        /// text as it was when this key went down.
        /// </summary>
        private void txtTaskInfo_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            preTaskDetail = contentTb.Text;
        }

        #endregion
    }
}
