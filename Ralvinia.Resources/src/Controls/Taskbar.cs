/*
 * Adds no behaviour of its own; the static constructor only points WPF at this type's default
 * style, which defines its look.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ralvinia.Resources.Controls
{
    /// <summary>
    /// 任务条：一行任务，显示其 DataContext（任务）；默认样式把它设为拖拽源，也用作拖拽预览
    /// </summary>
    public class Taskbar : ContentControl
    {
        static Taskbar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Taskbar), new FrameworkPropertyMetadata(typeof(Taskbar)));
        }
    }
}
