/*
 * Supplies minimize, maximize/restore and close buttons that act on whatever window hosts the
 * control, found with Window.GetWindow at click time. Closing first raises ClosingWindow with a
 * fresh args object. The window closes only if Cancelled is still false after every handler has
 * run.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ralvinia.Resources.Controls
{
    /// <summary>
    /// Handlers share one args object and run in subscription order, so the value left by the last
    /// handler to set Cancelled decides.
    /// </summary>
    public delegate void ClosingWindowEventHandler(object sender, ClosingWindowEventHandlerArgs args);

    /// <summary>
    /// 关闭窗口前的事件参数：处理者置 Cancelled 为 true 则不关闭
    /// </summary>
    public class ClosingWindowEventHandlerArgs : EventArgs
    {
        public bool Cancelled { get; set; }
    }

    /// <summary>
    /// 窗口按钮：最小化、最大化/还原、关闭；关闭前引发 ClosingWindow
    /// </summary>
    [TemplatePart(Name = "PART_Min", Type = typeof(Button))]
    [TemplatePart(Name = "PART_Max", Type = typeof(Button))]
    [TemplatePart(Name = "PART_Close", Type = typeof(Button))]
    public class WindowCommands : Control
    {
        public event ClosingWindowEventHandler ClosingWindow;

        static WindowCommands()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WindowCommands), new FrameworkPropertyMetadata(typeof(WindowCommands)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            var btnMin = GetTemplateChild("PART_Min") as Button;
            if (btnMin != null) btnMin.Click += btnMin_Click;
            var btnMax = GetTemplateChild("PART_Max") as Button;
            if (btnMax != null) btnMax.Click += btnMax_Click;
            var btnClose = GetTemplateChild("PART_Close") as Button;
            // A missing button part is skipped, and that action is then unavailable.
            if (btnClose != null) btnClose.Click += btnClose_Click;
        }

        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            // GetWindow returns null when the control is not inside a window, and then nothing
            // happens.
            var window = Window.GetWindow(this);
            if (window != null) window.WindowState = WindowState.Minimized;
        }

        private void btnMax_Click(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);
            if (window != null)
                window.WindowState = window.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            var args = new ClosingWindowEventHandlerArgs();
            if (ClosingWindow != null) ClosingWindow(this, args);
            if (args.Cancelled) return;

            var window = Window.GetWindow(this);
            // The window's own Closing handlers can still cancel this; ClosingWindow runs before
            // them.
            if (window != null) window.Close();
        }
    }
}
