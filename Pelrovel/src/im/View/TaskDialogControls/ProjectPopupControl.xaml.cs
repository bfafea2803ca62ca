/*
 * Code-behind for a project popup that loads its XAML layout and lets callers scroll a chosen item
 * into view.
 */
using System.Windows;
using System.Windows.Controls;
using Pelrovel.im.View.BaseContentControl;

namespace Pelrovel.im.View.TaskDialogControls
{
    /// <summary>
    /// ProjectPopupControl.xaml 的交互逻辑
    /// </summary>
    public partial class ProjectPopupControl : PelrovelUserControl
    {
        public ProjectPopupControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Passes obj straight to the XAML-named projects element's ScrollIntoView, so the caller
        /// decides which item becomes visible.
        /// </summary>
        public void ScrollIntoView(object obj)
        {
            projects.ScrollIntoView(obj);
        }
    }
}
