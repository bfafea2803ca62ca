/*
 * Presents search results as an ItemsControl with a templated scroll viewer, an
 * IsGlobalSearchVisible flag and a back command. Applying the template stores the scroll viewer
 * and connects an optional back button so that its clicks run BackToParentCommand.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ralvinia.Resources.Controls
{
    [TemplatePart(Name = "PART_ScrollViewer", Type = typeof(ScrollViewer))]
    public class SearchView : ItemsControl
    {
        ScrollViewer sv;

        public static readonly DependencyProperty IsGlobalSearchVisibleProperty =
        DependencyProperty.Register("IsGlobalSearchVisible", typeof(bool), typeof(SearchView), new PropertyMetadata(null));


        /// <summary>
        /// 返回到表头操作的命令
        /// </summary>
        public static readonly DependencyProperty BackToParentCommandProperty =
           DependencyProperty.Register("BackToParentCommand", typeof(ICommand), typeof(SearchView), new PropertyMetadata(null));


        /// <summary>
        /// 返回到表头操作的命令
        /// </summary>
        public ICommand BackToParentCommand
        {
            get { return (ICommand)GetValue(BackToParentCommandProperty); }
            set { SetValue(BackToParentCommandProperty, value); }
        }

        public bool IsGlobalSearchVisible
        {
            get { return (bool)GetValue(IsGlobalSearchVisibleProperty); }
            set { SetValue(IsGlobalSearchVisibleProperty, value); }
        }

        static SearchView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SearchView), new FrameworkPropertyMetadata(typeof(SearchView)));
        }

        public override void OnApplyTemplate()
        {
            // The scroll viewer is found before base.OnApplyTemplate runs; if the part is missing,
            // sv stays null.
            sv = (ScrollViewer)this.Template.FindName("PART_ScrollViewer", this);
            base.OnApplyTemplate();

            var btnBackToInbox = this.GetTemplateChild("PART_BtnBackToInbox") as ImageButton;
            // As in ProjectView, the handler is attached only when an ImageButton named
            // PART_BtnBackToInbox exists in the template.
            if(btnBackToInbox != null) btnBackToInbox.Click += new RoutedEventHandler(btnBackToInbox_Click);
        }

        private void btnBackToInbox_Click(object sender, RoutedEventArgs e)
        {
            // Executes with a null parameter; nothing happens when no command is bound.
            if (BackToParentCommand != null) BackToParentCommand.Execute(null); 
        }
    }
}
