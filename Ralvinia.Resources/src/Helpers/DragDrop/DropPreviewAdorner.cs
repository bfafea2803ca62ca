/*
 * Draws a drop target's feedback element at 70% opacity on the adorner layer and shifts it by an
 * offset set from outside. SetPosition stores the offset and asks the parent AdornerLayer to
 * update, so WPF calls GetDesiredTransform again. The presenter is always arranged at its own
 * origin, so only that transform decides where the preview appears.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Ralvinia.Resources.Helpers.DragDrop
{
    /// <summary>
    /// 拖拽预览：在装饰层上半透明地显示放置目标给出的元素，跟随鼠标移动
    /// </summary>
    internal class DropPreviewAdorner : Adorner
    {
        private readonly ContentPresenter _presenter;
        private double _left;
        private double _top;

        public DropPreviewAdorner(UIElement adornedElt, UIElement feedbackUI)
            : base(adornedElt)
        {
            _presenter = new ContentPresenter { Content = feedbackUI, Opacity = 0.7 };
            // Keeps the preview out of hit testing, so the element under the cursor, not the
            // preview, gets the mouse and drag events.
            IsHitTestVisible = false;
            AddVisualChild(_presenter);
        }

        public void SetPosition(double left, double top)
        {
            _left = left;
            _top = top;
            var layer = Parent as AdornerLayer;
            // Parent is null until the adorner is added to a layer; the offset is then only stored
            // and is used at the layer's next update.
            if (layer != null) layer.Update(AdornedElement);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _presenter.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return _presenter.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _presenter.Arrange(new Rect(_presenter.DesiredSize));
            return finalSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            return _presenter;
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            var result = new GeneralTransformGroup();
            result.Children.Add(base.GetDesiredTransform(transform));
            // This translation comes after the base transform, in layer coordinates: left 10 and
            // top 5 draw the preview 10 right of and 5 below where the base transform alone would.
            result.Children.Add(new TranslateTransform(_left, _top));
            return result;
        }
    }
}
