/*
 * The picture of the dragged task that follows the mouse during a drag started by DragDropHelper:
 * the data shown through the drag template, half transparent, on the adorner layer it is given.
 */
namespace Pelrovel.im.ViewModel.DragDrop {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;

    public class DraggedAdorner : Adorner {
        private ContentPresenter contentPresenter;
        private AdornerLayer adornerLayer;
        private double left;
        private double top;

        public DraggedAdorner(object dragDropData, DataTemplate dragDropTemplate, UIElement adornedElement, AdornerLayer adornerLayer)
            : base(adornedElement) {
            this.adornerLayer = adornerLayer;
            this.contentPresenter = new ContentPresenter();
            this.contentPresenter.Content = dragDropData;
            this.contentPresenter.ContentTemplate = dragDropTemplate;
            this.contentPresenter.Opacity = 0.7;
            this.AddVisualChild(this.contentPresenter);
            this.IsHitTestVisible = false;
            this.adornerLayer.Add(this);
        }

        /// <summary>
        /// Moves the adorner's top-left corner to (left, top), counted from the adorned element's
        /// top-left corner.
        /// </summary>
        public void SetPosition(double left, double top) {
            this.left = left;
            this.top = top;
            if (this.adornerLayer != null) {
                this.adornerLayer.Update(this.AdornedElement);
            }
        }

        public void Detach() {
            this.adornerLayer.Remove(this);
        }

        protected override Size MeasureOverride(Size constraint) {
            this.contentPresenter.Measure(constraint);
            return this.contentPresenter.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize) {
            this.contentPresenter.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override Visual GetVisualChild(int index) {
            return this.contentPresenter;
        }

        protected override int VisualChildrenCount {
            get { return 1; }
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform) {
            GeneralTransformGroup result = new GeneralTransformGroup();
            result.Children.Add(base.GetDesiredTransform(transform));
            result.Children.Add(new TranslateTransform(this.left, this.top));
            return result;
        }
    }
}
