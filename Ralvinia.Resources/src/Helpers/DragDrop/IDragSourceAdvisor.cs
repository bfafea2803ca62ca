/*
 * Describes one drag source to the drag manager: SourceUI ties the advisor to its element, and
 * SupportedEffects gives the effects a drag from it allows.
 */
using System.Windows;

namespace Ralvinia.Resources.Helpers.DragDrop
{
    /// <summary>
    /// 拖拽源：DragDropManager 在按下鼠标时询问 IsDraggable，拖动时取 GetDataObject 开始拖拽，结束后调用 FinishDrag
    /// </summary>
    public interface IDragSourceAdvisor
    {
        UIElement SourceUI { get; set; }

        DragDropEffects SupportedEffects { get; }

        DataObject GetDataObject(UIElement draggedElt);

        void FinishDrag(UIElement draggedElt, DragDropEffects finalEffects);

        bool IsDraggable(UIElement dragElt);

        UIElement GetTopContainer();
    }
}
