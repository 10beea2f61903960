/*
 * Implements a WPF control for a transmitter that users drag onto converter controls. It uses the
 * same press, move and release tracking as the converter, on deviceCanvas with a
 * DragAndDropAdorner. Every left-button release starts a Copy DoDragDrop that carries this control
 * as data. A converter's Drop handler reads it back by the Transmitters type and treats its Tag as
 * the device category. The resource provider is resolved from Container on Loaded and again in
 * SetNameAndImage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ProLink.Core;
using Unity;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Documents;
using System.Resources;

namespace Connection
{
    public partial class Transmitters : UserControl
    {
        /// <summary>
        /// Used by SetNameAndImage; while it is null, the title and image stay unset.
        /// </summary>
        private IResourceProvider _resourceProvider;

        /// <summary>
        /// Pointer position on deviceCanvas at mouse down; it is the origin for the drag threshold
        /// and the adorner offsets.
        /// </summary>
        private Point _startPoint;
        private double _originalLeft;
        private double _originalTop;
        private bool _isDown;
        private bool _isDragging;
        /// <summary>
        /// Template image found on mouse down; it keeps its previous value when the template parts
        /// are missing.
        /// </summary>
        private UIElement _originalElement;
        /// <summary>
        /// Exists only while a drag is in progress, and DragFinished clears it.
        /// </summary>
        private DragAndDropAdorner _overlayElement;

        public FrameworkElement PointContainer { get; set; }

        public Canvas CanvasContainer { get; set; }

        public IUnityContainer Container { get; set; }

        public Transmitters() : base()
        {
            InitializeComponent();
            this.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(deviceCanvas_PreviewMouseLeftButtonDown);
            this.PreviewMouseMove += new MouseEventHandler(deviceCanvas_PreviewMouseMove);
            this.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(deviceCanvas_PreviewMouseLeftButtonUp);
            // Loaded resolves the provider once the control is in the tree, so Container must be
            // assigned before then.
            this.Loaded += new RoutedEventHandler(Transmitters_Loaded);
        }

        /// <summary>
        /// Resolves the resource provider once the control is loaded.
        /// </summary>
        /// <param name="sender">The event sender object.</param>
        /// <param name="e">The event parameters.</param>
        private void Transmitters_Loaded(object sender, RoutedEventArgs e)
        {
            if (Container != null)
            {
                _resourceProvider = Container.Resolve<IResourceProvider>();
            }
        }

        // Handler for the mouse left button release event.
        private void deviceCanvas_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_isDown)
            {
                DragFinished(true);
                e.Handled = true;
            }

            // Runs on every left-button release, even a plain click. It does not return until the
            // drag ends, and the sender (this control) is the data that a converter's Drop handler
            // reads back.
            System.Windows.DragDrop.DoDragDrop((DependencyObject)this, (sender), DragDropEffects.Copy);
        }

        // Completes the drag and drop operation.
        private void DragFinished(bool cancelled)
        {
            // Releases the capture that mouse down took on deviceCanvas.
            Mouse.Capture(null);
            if (_isDragging)
            {
                AdornerLayer.GetAdornerLayer(_overlayElement.AdornedElement).Remove(_overlayElement);

                if (!cancelled)
                {
                    // Reached only with cancelled false, which the single caller here never
                    // passes. Example: original Top 20 plus TopOffset 15 gives 35.
                    Canvas.SetTop(_originalElement, _originalTop + _overlayElement.TopOffset);
                    Canvas.SetLeft(_originalElement, _originalLeft + _overlayElement.LeftOffset);
                }
                _overlayElement = null;
            }
            // Both flags are reset even when no drag began, so the next press starts fresh.
            _isDragging = false;
            _isDown = false;
        }

        // Handler for the mouse move event. If the mouse moves far enough away
        // from the initial mouse down position, we assume a drag & drop is in progress.
        private void deviceCanvas_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_isDown)
            {
                if (!_isDragging)
                {
                    Point position = e.GetPosition(deviceCanvas);
                    // A drag starts when either axis passes the system minimum drag distance.
                    if (Math.Abs(position.X - _startPoint.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(e.GetPosition(deviceCanvas).Y - _startPoint.Y) > SystemParameters.MinimumVerticalDragDistance)
                        DragStarted();
                }

                // Also runs on the move that started the drag, so the adorner is placed
                // immediately.
                if (_isDragging)
                    DragMoved();
            }
        }

        // Initiates the drag and drop operation.
        private void DragStarted()
        {
            _isDragging = true;
            // Captured before the adorner is added, as the base for any later repositioning.
            _originalLeft = Canvas.GetLeft(_originalElement);
            _originalTop = Canvas.GetTop(_originalElement);
            this._overlayElement = new DragAndDropAdorner(_originalElement);
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(_originalElement);
            adornerLayer.Add(_overlayElement);
        }

        // Updates the location of the adorner during a drag and drop operation.
        private void DragMoved()
        {
            // Offsets are the pointer's distance from the start point. Example: start (5,5) and
            // current (25,0) give LeftOffset 20 and TopOffset -5.
            Point currentPosition = Mouse.GetPosition(this);
            _overlayElement.LeftOffset = currentPosition.X - _startPoint.X;
            _overlayElement.TopOffset = currentPosition.Y - _startPoint.Y;
        }

        // Handler for the mouse left button down event. Records the
        // state necessary to perform a drag and drop operation.
        private void deviceCanvas_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The image is taken only when both stkPanel and tplImage exist in GuidedDevice's
            // template.
            var stkpanel = this.GuidedDevice.Template.FindName("stkPanel", this.GuidedDevice) as StackPanel;
            if (stkpanel != null)
            {
                var image = this.GuidedDevice.Template.FindName("tplImage", this.GuidedDevice) as Image;
                if (image != null)
                {
                    _originalElement = image;
                }
            }
            _isDown = true;
            _startPoint = e.GetPosition(deviceCanvas);
            // Capturing on deviceCanvas keeps move and release events arriving outside its bounds.
            deviceCanvas.CaptureMouse();
            e.Handled = true;
        }

        /// <summary>
        /// devicename is a resource key. Resolving here covers calls made before Loaded has run.
        /// </summary>
        public void SetNameAndImage(string devicename, string filepath)
        {
            #region Set Name and image of the Transmitter
            if (Container != null)
            {
                _resourceProvider = Container.Resolve<IResourceProvider>();
            }

            if (_resourceProvider != null)
            {
                GuidedDevice.Title = _resourceProvider.GetString(devicename);
                GuidedDevice.ImageSource = filepath;
                GuidedDevice.Status = string.Empty;
            }
            #endregion
        }
    }
}
