/*
 * The bar DragDropHelper shows over the item the mouse is on while dragging within a list: drawn
 * along the item's leading edge when the mouse is in its first half, else along its trailing edge.
 * For a vertical list the bar is horizontal, for a horizontal list it is vertical.
 */
namespace Pelrovel.im.ViewModel.DragDrop {
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Media;

    public class InsertionAdorner : Adorner {
        private static readonly Pen pen = CreatePen();
        private bool isSeparatorHorizontal;
        private AdornerLayer adornerLayer;

        public bool IsInFirstHalf { get; set; }

        public InsertionAdorner(bool isSeparatorHorizontal, bool isInFirstHalf, UIElement adornedElement, AdornerLayer adornerLayer)
            : base(adornedElement) {
            this.isSeparatorHorizontal = isSeparatorHorizontal;
            this.IsInFirstHalf = isInFirstHalf;
            this.adornerLayer = adornerLayer;
            this.IsHitTestVisible = false;
            this.adornerLayer.Add(this);
        }

        public void Detach() {
            this.adornerLayer.Remove(this);
        }

        protected override void OnRender(DrawingContext drawingContext) {
            double width = this.AdornedElement.RenderSize.Width;
            double height = this.AdornedElement.RenderSize.Height;
            Point startPoint;
            Point endPoint;
            if (this.isSeparatorHorizontal) {
                double y = this.IsInFirstHalf ? 0 : height;
                startPoint = new Point(0, y);
                endPoint = new Point(width, y);
            }
            else {
                double x = this.IsInFirstHalf ? 0 : width;
                startPoint = new Point(x, 0);
                endPoint = new Point(x, height);
            }
            drawingContext.DrawLine(pen, startPoint, endPoint);
        }

        private static Pen CreatePen() {
            Pen result = new Pen(Brushes.Gray, 2);
            result.Freeze();
            return result;
        }
    }
}
