/*
 * Runs drag and drop for any element that carries a source or target advisor. The state of the
 * single drag in progress is kept in static fields shared by every element. A left press on a
 * source records it, and moving past the system drag distance starts the blocking DoDragDrop call.
 * While that call runs, the preview drag events pick the innermost target under the mouse, ask its
 * advisor whether the data fits, and show the advisor's preview in an adorner. A drop calls the
 * target advisor and can reorder an items list. Then FinishDrag runs on the source advisor and the
 * drag state is reset.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Ralvinia.Resources.Helpers.DragDrop
{
    /// <summary>
    /// 拖拽管理：附加属性 DragSourceAdvisor / DropTargetAdvisor 把元素变成拖拽源或放置目标，
    /// 拖拽中在 GetTopContainer() 的装饰层上显示目标给出的预览
    /// </summary>
    public static class DragDropManager
    {
        /// <summary>
        /// The source element and its advisor, held from mouse-down until DoDragDrop returns, and
        /// null otherwise.
        /// </summary>
        private static UIElement _draggedElt;
        private static IDragSourceAdvisor _sourceAdvisor;
        /// <summary>
        /// The mouse-down point relative to the source: the start point measures drag distance, and
        /// the offset point keeps the preview at the same grab point.
        /// </summary>
        private static Point _dragStartPoint;
        private static Point _offsetPoint;
        /// <summary>
        /// True only between a draggable press and either the start of the drag or a release.
        /// </summary>
        private static bool _isMouseDown;

        private static UIElement _currentTarget;
        /// <summary>
        /// Validity is asked once, when the target is entered, and cached here for later DragOver
        /// events and for the leave call.
        /// </summary>
        private static bool _isCurrentTargetValid;
        private static UIElement _topContainer;
        private static bool _applyMouseOffset;
        private static DropPreviewAdorner _overlayElt;

        public static readonly DependencyProperty DragSourceAdvisorProperty =
            DependencyProperty.RegisterAttached("DragSourceAdvisor", typeof(IDragSourceAdvisor), typeof(DragDropManager),
            new FrameworkPropertyMetadata(null, OnDragSourceAdvisorChanged));

        public static readonly DependencyProperty DropTargetAdvisorProperty =
            DependencyProperty.RegisterAttached("DropTargetAdvisor", typeof(IDropTargetAdvisor), typeof(DragDropManager),
            new FrameworkPropertyMetadata(null, OnDropTargetAdvisorChanged));

        public static IDragSourceAdvisor GetDragSourceAdvisor(DependencyObject d)
        {
            return (IDragSourceAdvisor)d.GetValue(DragSourceAdvisorProperty);
        }

        public static void SetDragSourceAdvisor(DependencyObject d, IDragSourceAdvisor value)
        {
            d.SetValue(DragSourceAdvisorProperty, value);
        }

        public static IDropTargetAdvisor GetDropTargetAdvisor(DependencyObject d)
        {
            return (IDropTargetAdvisor)d.GetValue(DropTargetAdvisorProperty);
        }

        public static void SetDropTargetAdvisor(DependencyObject d, IDropTargetAdvisor value)
        {
            d.SetValue(DropTargetAdvisorProperty, value);
        }

        private static void OnDragSourceAdvisorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sourceElt = d as UIElement;
            if (sourceElt == null) return;

            // Handlers are added only when an advisor replaces none and removed only on the
            // reverse. Swapping one advisor for another keeps the handlers, and they read the
            // current advisor on each event.
            if (e.OldValue == null && e.NewValue != null)
            {
                sourceElt.PreviewMouseLeftButtonDown += DragSource_PreviewMouseLeftButtonDown;
                sourceElt.PreviewMouseMove += DragSource_PreviewMouseMove;
                sourceElt.PreviewMouseLeftButtonUp += DragSource_PreviewMouseLeftButtonUp;
            }
            else if (e.OldValue != null && e.NewValue == null)
            {
                sourceElt.PreviewMouseLeftButtonDown -= DragSource_PreviewMouseLeftButtonDown;
                sourceElt.PreviewMouseMove -= DragSource_PreviewMouseMove;
                sourceElt.PreviewMouseLeftButtonUp -= DragSource_PreviewMouseLeftButtonUp;
            }
        }

        private static void OnDropTargetAdvisorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var targetElt = d as UIElement;
            if (targetElt == null) return;

            if (e.OldValue == null && e.NewValue != null)
            {
                targetElt.AllowDrop = true;
                // DragEnter shares the DragOver handler, so the entry logic runs on whichever of
                // the two arrives first.
                targetElt.PreviewDragEnter += DropTarget_PreviewDragOver;
                targetElt.PreviewDragOver += DropTarget_PreviewDragOver;
                targetElt.PreviewDragLeave += DropTarget_PreviewDragLeave;
                targetElt.PreviewDrop += DropTarget_PreviewDrop;
            }
            else if (e.OldValue != null && e.NewValue == null)
            {
                targetElt.AllowDrop = false;
                targetElt.PreviewDragEnter -= DropTarget_PreviewDragOver;
                targetElt.PreviewDragOver -= DropTarget_PreviewDragOver;
                targetElt.PreviewDragLeave -= DropTarget_PreviewDragLeave;
                targetElt.PreviewDrop -= DropTarget_PreviewDrop;
            }
        }

        #region 拖拽源

        private static void DragSource_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var sourceElt = sender as UIElement;
            var advisor = GetDragSourceAdvisor(sourceElt);
            // SourceUI is set before the draggable check, so the advisor can already use it when
            // it decides.
            advisor.SourceUI = sourceElt;
            if (!advisor.IsDraggable(sourceElt)) return;

            // 隧道事件由外向内，嵌套的拖拽源以最内层为准
            _sourceAdvisor = advisor;
            _draggedElt = sourceElt;
            _dragStartPoint = e.GetPosition(sourceElt);
            _offsetPoint = _dragStartPoint;
            _isMouseDown = true;
        }

        private static void DragSource_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Preview moves tunnel through every enclosing source, so only the recorded element
            // goes on.
            if (!_isMouseDown || sender != _draggedElt) return;
            // A release outside the element raises no mouse-up here, so a move with the button up
            // cancels the pending drag.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                _isMouseDown = false;
                return;
            }

            var pos = e.GetPosition(_draggedElt);
            // The drag waits while both offsets stay under the system minimums; with minimums of
            // 4, a move of (5, 0) starts it and (3, 3) does not.
            if (Math.Abs(pos.X - _dragStartPoint.X) < SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(pos.Y - _dragStartPoint.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;

            _isMouseDown = false;
            // Locals keep the source and its advisor for FinishDrag even if the static fields
            // change while DoDragDrop runs.
            var draggedElt = _draggedElt;
            var advisor = _sourceAdvisor;
            try
            {
                var data = advisor.GetDataObject(draggedElt);
                // DoDragDrop blocks until a drop or cancel, so FinishDrag receives the effect the
                // target chose, or None.
                var finalEffects = System.Windows.DragDrop.DoDragDrop(draggedElt, data, advisor.SupportedEffects);
                advisor.FinishDrag(draggedElt, finalEffects);
            }
            finally
            {
                // The preview and drag state are cleared even if an advisor throws.
                RemovePreviewAdorner();
                _currentTarget = null;
                _draggedElt = null;
                _sourceAdvisor = null;
            }
        }

        private static void DragSource_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing before the drag distance is reached abandons the pending drag.
            _isMouseDown = false;
            _draggedElt = null;
            _sourceAdvisor = null;
        }

        #endregion

        #region 放置目标

        /// <summary>
        /// 鼠标下最内层的放置目标；路由事件经过的外层目标不处理
        /// </summary>
        private static UIElement FindTarget(object originalSource)
        {
            var d = originalSource as DependencyObject;
            while (d != null)
            {
                if (d is UIElement && GetDropTargetAdvisor(d) != null) return (UIElement)d;
                // Content elements such as text runs are not visuals, so their parents come from
                // the logical tree; the walk returns null when no ancestor carries a target
                // advisor.
                d = (d is Visual || d is Visual3D) ? VisualTreeHelper.GetParent(d) : LogicalTreeHelper.GetParent(d);
            }
            return null;
        }

        private static void DropTarget_PreviewDragOver(object sender, DragEventArgs e)
        {
            var targetElt = sender as UIElement;
            // An enclosing target returns here without touching any state, and leaves the event to
            // the inner target further down the route.
            if (FindTarget(e.OriginalSource) != targetElt) return;

            var advisor = GetDropTargetAdvisor(targetElt);
            // A change of target leaves the previous one first, so at most one target holds a
            // preview and receives enter and leave calls.
            if (_currentTarget != targetElt)
            {
                LeaveCurrentTarget();
                _currentTarget = targetElt;
                advisor.TargetUI = targetElt;
                _isCurrentTargetValid = advisor.IsValidDataObject(e.Data);
                if (_isCurrentTargetValid)
                {
                    advisor.OnDropEnter(targetElt);
                    CreatePreviewAdorner(advisor, e.Data);
                }
            }

            if (_isCurrentTargetValid)
            {
                e.Effects = GetDropEffects(e);
                UpdatePreviewPosition(e);
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        private static void DropTarget_PreviewDragLeave(object sender, DragEventArgs e)
        {
            var targetElt = sender as UIElement;
            if (targetElt != _currentTarget) return;

            // 在目标内部的子元素间移动也会引发 DragLeave，鼠标仍在目标内时不算离开
            var pos = e.GetPosition(targetElt);
            // For a 200 by 40 target, a leave reported at (50, 10) is ignored, while one at (-1,
            // 10) or (50, 40) leaves the target.
            if (pos.X >= 0 && pos.Y >= 0 && pos.X < targetElt.RenderSize.Width && pos.Y < targetElt.RenderSize.Height)
                return;

            LeaveCurrentTarget();
        }

        private static void DropTarget_PreviewDrop(object sender, DragEventArgs e)
        {
            var targetElt = sender as UIElement;
            if (FindTarget(e.OriginalSource) != targetElt) return;

            // Clearing the current target first means no OnDropLeave call follows a drop.
            RemovePreviewAdorner();
            _currentTarget = null;

            var advisor = GetDropTargetAdvisor(targetElt);
            advisor.TargetUI = targetElt;
            // Validity is checked again at the drop instead of trusting the cached value.
            if (advisor.IsValidDataObject(e.Data))
            {
                // Advisors see OnDrop before the list is reordered and OnDropCompleted after it.
                advisor.OnDrop(targetElt);

                var itemsControl = targetElt as ItemsControl;
                if (itemsControl != null) MoveInsideList(itemsControl, e);

                advisor.OnDropCompleted(e.Data, targetElt);
                e.Effects = GetDropEffects(e);
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        private static DragDropEffects GetDropEffects(DragEventArgs e)
        {
            // Move wins whenever it is allowed: allowed Copy and Move gives Move, and allowed Copy
            // alone gives Copy.
            return (e.AllowedEffects & DragDropEffects.Move) == DragDropEffects.Move ? DragDropEffects.Move : e.AllowedEffects;
        }

        /// <summary>
        /// 放在列表中的某一项上：拖动的项若在该列表的 ItemsSource 中，就在其组内移到该项的位置
        /// </summary>
        private static void MoveInsideList(ItemsControl itemsControl, DragEventArgs e)
        {
            // Reordering needs an ItemsSource that implements IList and an item under the mouse,
            // so a drop on empty space in the list moves nothing.
            var list = itemsControl.ItemsSource as System.Collections.IList;
            var element = e.OriginalSource as DependencyObject;
            if (list == null || element == null) return;

            var container = ItemsControl.ContainerFromElement(itemsControl, element);
            if (container == null) return;

            var formats = e.Data.GetFormats();
            if (formats.Length == 0) return;

            // overItem is the data item whose container holds the drop point; the dragged item is
            // read with the first format the data reports.
            var overItem = itemsControl.ItemContainerGenerator.ItemFromContainer(container);
            ListReorder.MoveInsideGroup(list, e.Data.GetData(formats[0]), overItem);
        }

        private static void LeaveCurrentTarget()
        {
            if (_currentTarget == null) return;

            var advisor = GetDropTargetAdvisor(_currentTarget);
            // Only a target that accepted the data, and so received OnDropEnter, gets OnDropLeave.
            if (advisor != null && _isCurrentTargetValid) advisor.OnDropLeave(_currentTarget);
            RemovePreviewAdorner();
            _currentTarget = null;
        }

        #endregion

        #region 预览

        private static void CreatePreviewAdorner(IDropTargetAdvisor advisor, IDataObject data)
        {
            RemovePreviewAdorner();

            var topContainer = advisor.GetTopContainer();
            if (topContainer == null) return;
            var layer = AdornerLayer.GetAdornerLayer(topContainer);
            var feedback = advisor.GetVisualFeedback(data);
            // If the container, adorner layer or feedback is missing, the drag goes on with no
            // preview and UpdatePreviewPosition returns early.
            if (layer == null || feedback == null) return;

            _topContainer = topContainer;
            _applyMouseOffset = advisor.ApplyMouseOffset;
            _overlayElt = new DropPreviewAdorner(topContainer, feedback);
            layer.Add(_overlayElt);
        }

        private static void UpdatePreviewPosition(DragEventArgs e)
        {
            if (_overlayElt == null) return;

            var pos = e.GetPosition(_topContainer);
            // Subtracting the grab point keeps the preview where it was grabbed: grabbed at (30,
            // 8) with the mouse at (120, 50) in the container, SetPosition receives (90, 42).
            if (_applyMouseOffset)
            {
                pos.X -= _offsetPoint.X;
                pos.Y -= _offsetPoint.Y;
            }
            _overlayElt.SetPosition(pos.X, pos.Y);
        }

        private static void RemovePreviewAdorner()
        {
            if (_overlayElt == null) return;

            // Once added, the adorner's parent is its adorner layer, so it can be removed without
            // looking the layer up again.
            var layer = _overlayElt.Parent as AdornerLayer;
            if (layer != null) layer.Remove(_overlayElt);
            _overlayElt = null;
        }

        #endregion
    }
}
