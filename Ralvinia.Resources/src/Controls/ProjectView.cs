/*
 * Hosts a templated project list bound through DataSource and exposes commands for completing and
 * for going back to the parent view. After the template is applied, it keeps the named scroll
 * viewer for wheel scrolling. It also routes clicks of an optional back button to
 * BackToParentCommand.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ralvinia.Resources.Controls
{
    [TemplatePart(Name = "PART_ScrollViewer", Type = typeof(ScrollViewer))]
    public class ProjectView : ContentControl
    {
        /// <summary>
        /// 项目主视图
        /// </summary>
        ScrollViewer sv;

        /// <summary>
        /// 返回到表头操作的命令
        /// </summary>
        public static readonly DependencyProperty BackToParentCommandProperty =
              DependencyProperty.Register("BackToParentCommand", typeof(ICommand), typeof(ProjectView), new PropertyMetadata(null));

        /// <summary>
        /// 项目列表的数据源
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty =
       DependencyProperty.Register("DataSource", typeof(ObservableCollection<Object>), typeof(ProjectView), new PropertyMetadata(null));

        public static readonly DependencyProperty CompleteCommandProperty =
              DependencyProperty.Register("CompleteCommand", typeof(ICommand), typeof(ProjectView), new UIPropertyMetadata(null));

        static ProjectView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ProjectView), new FrameworkPropertyMetadata(typeof(ProjectView)));
        }
         
        public ICommand CompleteCommand
        {
            get { return (ICommand)GetValue(CompleteCommandProperty); }
            set { SetValue(CompleteCommandProperty, value); }
        }

        /// <summary>
        /// 项目视图的数据源
        /// </summary>
        public ObservableCollection<Object> DataSource
        {
            get { return (ObservableCollection<Object>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }
      
        /// <summary>
        /// 返回到表头操作的命令
        /// </summary>
        public ICommand BackToParentCommand
        {
            get { return (ICommand)GetValue(BackToParentCommandProperty); }
            set { SetValue(BackToParentCommandProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // FindName returns null when the template has no such part, and the cast throws if the
            // named element is not a ScrollViewer.
            sv = (ScrollViewer)this.Template.FindName("PART_ScrollViewer", this);
            // The back button is not declared as a template part, so the handler is attached only
            // when the template supplies an ImageButton with that name.
            var btnBackToInbox = this.GetTemplateChild("PART_BtnBackToInbox") as ImageButton;
            if(btnBackToInbox != null) btnBackToInbox.Click += new RoutedEventHandler(btnBackToInbox_Click);
             
        }

        private void btnBackToInbox_Click(object sender, RoutedEventArgs e)
        {
            // The command runs with a null parameter and is skipped when none is bound.
            if (BackToParentCommand != null) BackToParentCommand.Execute(null); 
        }

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            // Each wheel notch scrolls by a third of its delta with the sign reversed. A Delta of
            // 120 gives 120 * -1 / 3 = -40, scrolling 40 units up, and -120 gives +40, scrolling
            // down. Integer division drops any remainder.
            sv.ScrollToVerticalOffset(sv.VerticalOffset + e.Delta * -1 / 3);
            e.Handled = true;
            base.OnPreviewMouseWheel(e);
        }
    }
}
