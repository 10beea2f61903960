/*
 * Lets the user drag deviceImage on deviceCanvas. A left press records the start point and
 * captures the mouse. Movement past the system drag threshold adds a DragAndDropAdorner, and later
 * moves shift it by offsets. Release removes the adorner and then starts a WPF DragDrop operation.
 * The handlers share the _isDown and _isDragging flags, which move from press, to dragging, to
 * reset.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using System.Windows.Controls;

namespace Connection
{
    /// <summary>
    /// Interaction logic for Devices.xaml
    /// </summary>
    public partial class Devices : UserControl
    {
        public FrameworkElement PointContainer { get; set; }
        public Canvas CanvasContainer { get; set; }

        /// <summary>
        /// Pointer position at the press, in deviceCanvas coordinates. It is the origin for both
        /// the threshold test and the adorner offsets.
        /// </summary>
        private Point _startPoint;
        /// <summary>
        /// Canvas.Left of the element when the drag starts. The final position adds the adorner's
        /// offset to it.
        /// </summary>
        private double _originalLeft;
        private double _originalTop;

        private bool _isDown;
        private bool _isDragging;

        private UIElement _originalElement;
        private DragAndDropAdorner _overlayElement;
     
        public Devices()
        {
            InitializeComponent();
            this.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(deviceCanvas_PreviewMouseLeftButtonDown);
            this.PreviewMouseMove += new MouseEventHandler(deviceCanvas_PreviewMouseMove);
            this.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(deviceCanvas_PreviewMouseLeftButtonUp);

        }

        private void deviceCanvas_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_isDown)
            {
               
                // Passing true removes the adorner without moving the element, and it resets both
                // flags.
                DragFinished(true);
                e.Handled = true;

            }
            // Runs on every release, pressed or not, and starts a drag-and-drop operation with the
            // sender as the data and Copy as the allowed effect.
            DragDrop.DoDragDrop(this, sender, DragDropEffects.Copy);
        }
        private void DragFinished(bool cancelled)
        {
            // Releases the capture taken by deviceCanvas in the press handler.
            Mouse.Capture(null);
            if (_isDragging)
            {
                // The adorner is removed from the layer of the element it adorns, which is the
                // layer it was added to in DragStarted.
                AdornerLayer.GetAdornerLayer(_overlayElement.AdornedElement).Remove(_overlayElement);
                if (!cancelled)
                {
                    // Applies the dragged distance. For example, a Top of 40 with a TopOffset of
                    // 25 gives 65.
                    Canvas.SetTop(_originalElement, _originalTop + _overlayElement.TopOffset);
                    Canvas.SetLeft(_originalElement, _originalLeft + _overlayElement.LeftOffset);
                }
                _overlayElement = null;
            }
            _isDragging = false;
            _isDown = false;
        }
        private void deviceCanvas_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_isDown)
            {
                if (!_isDragging)
                {
                    Point position = e.GetPosition(deviceCanvas);

                    // A drag begins only when either axis moves farther than the system minimum.
                    // For example, with a threshold of 4, moving from X 10 to 15 (a change of 5)
                    // starts it, but moving to 13 does not.
                    if (Math.Abs(position.X - _startPoint.X) >
                               SystemParameters.MinimumHorizontalDragDistance ||
                        Math.Abs(e.GetPosition(deviceCanvas).Y - _startPoint.Y) >
                               SystemParameters.MinimumVerticalDragDistance)
                    {
                        DragStarted();
                    }
                }
                // Checked again so that the move which starts the drag also positions the adorner
                // at once.
                if (_isDragging)
                {
                    DragMoved();
                }
            }
        }
        private void DragStarted()
        {
            _isDragging = true;
            // Canvas.GetLeft returns NaN if the image has no Canvas.Left set, and that NaN then
            // carries into the final position.
            _originalLeft = Canvas.GetLeft(_originalElement);
            _originalTop = Canvas.GetTop(_originalElement);
            _overlayElement = new DragAndDropAdorner(_originalElement);
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(_originalElement);
            layer.Add(_overlayElement);
        }
        private void DragMoved()
        {
            // The offset is the current pointer position minus the press point. It updates the
            // adorner on each move while dragging.
            Point currentPosition = Mouse.GetPosition(this);
            _overlayElement.LeftOffset = currentPosition.X - _startPoint.X;
            _overlayElement.TopOffset = currentPosition.Y - _startPoint.Y;
        }

        private void deviceCanvas_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _isDown = true;
            _startPoint = e.GetPosition(deviceCanvas);
            // The dragged element is always deviceImage, wherever inside the control the press
            // lands.
            _originalElement = deviceImage;
            deviceCanvas.CaptureMouse();
            // Marking the event handled stops child elements from also processing the press.
            e.Handled = true;

        }

    }

}
