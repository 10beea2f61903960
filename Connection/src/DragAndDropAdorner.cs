/*
 * Shows a see-through copy of a UI element on top of it in the adorner layer, with an outline
 * around the element, and lets callers shift that copy by an offset. The constructor builds one
 * rectangle painted with a brush of the element. The layout and visual-child overrides measure,
 * arrange and expose that rectangle as the adorner's only child. Setting LeftOffset or TopOffset
 * stores the value and asks the parent adorner layer to update. GetDesiredTransform then adds that
 * offset after the layer's own placement.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace Connection
{
    public class DragAndDropAdorner : Adorner
    {
        /// <summary>
        /// The single visual child. Its width and height are copied from the element's RenderSize
        /// once, at construction, and are not changed afterwards if the element resizes.
        /// </summary>
        private Rectangle _child = null;
        /// <summary>
        /// Both offsets start at 0, so the copy first sits exactly over the adorned element until a
        /// caller moves it.
        /// </summary>
        private double _leftOffset = 0;
        private double _topOffset = 0;

        public DragAndDropAdorner(UIElement adornedElement) : base(adornedElement)
        {
            // A VisualBrush paints the element's current appearance, so the rectangle shows a live
            // image of the element, not a snapshot.
            VisualBrush brush = new VisualBrush(adornedElement);
            _child = new Rectangle();
            _child.Width = adornedElement.RenderSize.Width;
            _child.Height = adornedElement.RenderSize.Height;
            DoubleAnimation da = new DoubleAnimation(0.3, 1.0, new Duration(TimeSpan.FromSeconds(1)));
            da.AutoReverse = true;
            da.RepeatBehavior = RepeatBehavior.Forever;
            // At 0.7 opacity the element underneath stays partly visible through the copy.
            _child.Opacity = 0.7; 
            _child.Fill = brush;
            // AddVisualChild joins the rectangle to the visual tree. GetVisualChild and
            // VisualChildrenCount must report it too, or it will not be rendered.
            AddVisualChild(_child);
        }
        protected override void OnRender(DrawingContext drawingContext)
        {
            // Adorner coordinates are relative to the adorned element, so a rect at the origin
            // with the element's desired size covers the element itself.
            Rect adornedElementRect = new Rect(this.AdornedElement.DesiredSize);

            // Some arbitrary drawing implements.
            SolidColorBrush renderBrush = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
            renderBrush.Opacity = 0.2;

            Pen renderPen = new Pen(new SolidColorBrush(System.Windows.Media.Colors.Black), 0.6);
            
            // The fill is transparent, so only the 0.6-wide black border is visible around the
            // element's desired size.
            drawingContext.DrawRectangle(renderBrush, renderPen, adornedElementRect);
        }
       
        #region Public Properties

        public double LeftOffset
        {
            get { return _leftOffset; }
            // Each set triggers a layer update at once; for example, LeftOffset = 40 moves the
            // copy 40 units to the right on the next update.
            set { _leftOffset = value; UpdatePosition(); }
        }

        public double TopOffset
        {
            get { return _topOffset; }
            set { _topOffset = value; UpdatePosition(); }
        }

        #endregion

        #region Protected Overrides

        /// <summary>
        /// The rectangle has a fixed Width and Height, so its desired size is those values whenever
        /// the constraint allows them.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            _child.Measure(constraint);
            return _child.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The rectangle fills the whole arranged area at the origin; moving it is left to the
            // transform, not to arrange.
            _child.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            // The index is ignored because there is exactly one child.
            return _child;
        }

        protected override int VisualChildrenCount
        {
            get
            {
                return 1;
            }
        }

        #endregion

        #region Private Method

        private void UpdatePosition()
        {
            // Parent is an AdornerLayer only after the adorner has been added to one; before that
            // the offset is only stored.
            AdornerLayer adornerLayer = this.Parent as AdornerLayer;
            if (adornerLayer != null)
            {
                adornerLayer.Update(AdornedElement);
            }
        }

        /// <summary>
        /// The base transform places the adorner over the element, and the translation is added
        /// after it. For example, with a base placement at (100, 50) and offsets (10, -5), the copy
        /// appears at (110, 45).
        /// </summary>
        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            GeneralTransformGroup result = new GeneralTransformGroup();

            result.Children.Add(base.GetDesiredTransform(transform));

            result.Children.Add(new TranslateTransform(_leftOffset, _topOffset));

            return result;
        }

        #endregion
    }
}
