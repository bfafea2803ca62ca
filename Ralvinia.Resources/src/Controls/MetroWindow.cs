/*
 * OnApplyTemplate is the single place that connects the window to its parts. Template parts are
 * fetched with GetTemplateChild, while the replacement title bar and the bottom bar are looked up
 * with FindName among the names declared in the window's own content. Each click part goes through
 * HookClick and Raise into the matching public event. All draggable bars share one mouse handler,
 * so dragging and double-clicking behave the same on each of them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ralvinia.Resources.Controls
{
    /// <summary>
    /// 窗口基类：模板里有标题栏（拖动窗口、双击最大化）和主菜单、同步按钮，点击时引发对应事件。
    /// 窗口内容自己命名了 PART_TitleBar 时，由它代替模板的标题栏；PART_TitleBar、PART_ButtomBar 都可拖动窗口
    /// </summary>
    [TemplatePart(Name = "PART_WindowTitleBar", Type = typeof(FrameworkElement))]
    public class MetroWindow : Window
    {
        /// <summary>
        /// Each event is raised with the clicked menu item or button as sender, together with its
        /// original click arguments.
        /// </summary>
        public event RoutedEventHandler OnClickLogoutMenuItem;
        public event RoutedEventHandler OnClickCloseMenuItem;
        public event RoutedEventHandler OnClickSettingMenuItem;
        public event RoutedEventHandler OnClickPlanMenuItem;
        public event RoutedEventHandler OnClickReviewMenuItem;
        public event RoutedEventHandler OnClickPerformanceMenuItem;
        public event RoutedEventHandler OnClickNewContextMenuItem;
        public event RoutedEventHandler OnClickNewTagMenuItem;
        public event RoutedEventHandler OnClickNewProjectMenuItem;
        public event RoutedEventHandler OnClickNewGoalMenuItem;
        public event RoutedEventHandler OnClickSyncButton;

        static MetroWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MetroWindow), new FrameworkPropertyMetadata(typeof(MetroWindow)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The lambdas read the event field at click time, so handlers added after the template
            // is applied are still called; a part missing from the template leaves its event
            // unraised.
            HookClick("PART_LogoutMenuItem", (s, e) => Raise(OnClickLogoutMenuItem, s, e));
            HookClick("PART_CloseMenuItem", (s, e) => Raise(OnClickCloseMenuItem, s, e));
            HookClick("PART_SettingMenuItem", (s, e) => Raise(OnClickSettingMenuItem, s, e));
            HookClick("PART_PlanMenuItem", (s, e) => Raise(OnClickPlanMenuItem, s, e));
            HookClick("PART_ReviewMenuItem", (s, e) => Raise(OnClickReviewMenuItem, s, e));
            HookClick("PART_NewContextMenuItem", (s, e) => Raise(OnClickNewContextMenuItem, s, e));
            HookClick("PART_NewTagMenuItem", (s, e) => Raise(OnClickNewTagMenuItem, s, e));
            HookClick("PART_NewProjectMenuItem", (s, e) => Raise(OnClickNewProjectMenuItem, s, e));
            HookClick("PART_NewGoalMenuItem", (s, e) => Raise(OnClickNewGoalMenuItem, s, e));
            HookClick("PART_SyncButton", (s, e) => Raise(OnClickSyncButton, s, e));

            var windowTitleBar = GetTemplateChild("PART_WindowTitleBar") as FrameworkElement;
            var titleBar = FindName("PART_TitleBar") as UIElement;
            if (titleBar != null)
            {
                titleBar.MouseLeftButtonDown += bar_MouseLeftButtonDown;
                // Collapsing the template's bar keeps only one title bar visible when the content
                // supplies its own.
                if (windowTitleBar != null) windowTitleBar.Visibility = Visibility.Collapsed;
            }
            else if (windowTitleBar != null)
            {
                windowTitleBar.MouseLeftButtonDown += bar_MouseLeftButtonDown;
            }

            var bottomBar = FindName("PART_ButtomBar") as UIElement;
            if (bottomBar != null)
                bottomBar.MouseLeftButtonDown += bar_MouseLeftButtonDown;
        }

        /// <summary>
        /// A part may be a MenuItem or a Button, so the name is cast both ways; MenuItem does not
        /// derive from Button, so at most one cast succeeds and the handler is attached once.
        /// </summary>
        private void HookClick(string partName, RoutedEventHandler handler)
        {
            var menuItem = GetTemplateChild(partName) as MenuItem;
            if (menuItem != null) menuItem.Click += handler;
            var button = GetTemplateChild(partName) as Button;
            if (button != null) button.Click += handler;
        }

        private static void Raise(RoutedEventHandler handler, object sender, RoutedEventArgs e)
        {
            if (handler != null) handler(sender, e);
        }

        private void bar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double click toggles between maximized and normal unless the window is not
            // resizable; a single press calls DragMove, which needs the left button held, as it is
            // in this handler.
            if (e.ClickCount == 2)
            {
                if (ResizeMode != ResizeMode.NoResize)
                    WindowState = WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
            }
            else
            {
                DragMove();
            }
        }
    }
}
