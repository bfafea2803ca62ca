/*
 * Describes one drop target: IsValidDataObject decides whether dragged data is accepted, and
 * GetVisualFeedback supplies the element a preview such as DropPreviewAdorner shows.
 */
using System.Windows;

namespace Ralvinia.Resources.Helpers.DragDrop
{
    /// <summary>
    /// 放置目标：DragDropManager 在拖入、拖出和放下时调用，放下后以目标元素调用 OnDropCompleted
    /// </summary>
    public interface IDropTargetAdvisor
    {
        UIElement TargetUI { get; set; }

        bool ApplyMouseOffset { get; }

        bool IsValidDataObject(IDataObject obj);

        void OnDropCompleted(IDataObject obj, object param);

        UIElement GetVisualFeedback(IDataObject obj);

        UIElement GetTopContainer();

        void OnDropEnter(object sender);

        void OnDropLeave(object sender);

        void OnDrop(object sender);
    }
}
