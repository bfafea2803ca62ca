using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace Ralvinia.Resources.Controls
{
    [TemplatePart(Name = "PART_TaskInfo", Type = typeof(TextBox))]
    public class CompletedBoxView : ItemsControl
    {
        /// <summary>
        /// 按下回车键触发的命令
        /// </summary>
        public static readonly DependencyProperty EnterCommandProperty = DependencyProperty.Register("EnterCommand", typeof(ICommand), typeof(CompletedBoxView), new PropertyMetadata(null));
        public ICommand EnterCommand
        {
            get { return (ICommand)GetValue(EnterCommandProperty); }
            set { SetValue(EnterCommandProperty, value); }
        }

        static CompletedBoxView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CompletedBoxView), new FrameworkPropertyMetadata(typeof(CompletedBoxView)));
        }

        /// <summary>
        /// Invoked whenever application code or internal processes (such as a rebuilding layout pass) call ApplyTemplate. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        ScrollViewer sv;

    }
}
