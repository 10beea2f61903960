/*
 * Implements a WPF control for a communication converter that accepts dragged transmitters and can
 * then be dragged itself. A left-button press records the template image and a start point on
 * converterCanvas, and captures the mouse. Moving past the system minimum drag distance shows a
 * DragAndDropAdorner that follows the pointer. Release removes the adorner without moving the
 * image. On Drop, the transmitter's Tag is checked against the "converterMapSection"
 * configuration. A match connects the two through UIHelper, makes this control a drag source and
 * raises Dropped. The control's own Dropped handler then copies converter type, class and category
 * into guidedConnectionWizardViewModel. configuration, UIHelper and the view model must be
 * assigned before a drop.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using log4net;
using Unity;
using ProLink.Core;
using ProLink.Core.Configuration;
using Section = ProLink.Core.Configuration.Section;

namespace Connection
{
    public partial class CommunicationConverters : UserControl
    {
        /// <summary>
        /// Used only by the Dropped handler to log an exception thrown while updating the view
        /// model.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(CommunicationConverters));

        #region Private members
        /// <summary>
        /// Resolved from Container in SetConverterNameandImage; while it is null, the title and
        /// image are not applied.
        /// </summary>
        private IResourceProvider _resourceProvider;
        /// <summary>
        /// Pointer position on converterCanvas at mouse down; it is the origin for both the
        /// drag-distance test and the adorner offsets.
        /// </summary>
        private Point _startPoint;
        /// <summary>
        /// Canvas position of the dragged image captured in DragStarted; it is written back only
        /// when DragFinished runs with cancelled false.
        /// </summary>
        private double _originalLeft;
        private double _originalTop;
        /// <summary>
        /// _isDown spans a press to its release; _isDragging becomes true only after the pointer
        /// passes the drag threshold.
        /// </summary>
        private bool _isDown;
        private bool _isDragging;
        /// <summary>
        /// Template image found on mouse down; it keeps its previous value when the template parts
        /// are not found.
        /// </summary>
        private UIElement _originalElement;
        /// <summary>
        /// Exists only while _isDragging is true; DragFinished removes it and clears it.
        /// </summary>
        private DragAndDropAdorner _overlayElement;

        #endregion


        #region Properties
        /// <summary>
        /// Filled from the dropped transmitter's Tag and copied into the view model by the Dropped
        /// handler.
        /// </summary>
        private string _TransmitterClass = string.Empty;
        public string TransmitterClass
        {
            get { return _TransmitterClass; }
            set { _TransmitterClass = value; }
        }

        /// <summary>
        /// Name of the most recently dropped matching transmitter.
        /// </summary>
        private string _TransmitterControlName = string.Empty;
        public string TransmitterControlName
        {
            get { return _TransmitterControlName; }
            set { _TransmitterControlName = value; }
        }

        /// <summary>
        /// Key used by IsConverMatch to find converter definitions; it is set through
        /// SetConverterNameandImage.
        /// </summary>
        string _ConverterType = string.Empty;
        public string ConverterType
        {
            get { return _ConverterType; }
            set { _ConverterType = value; }
        }

        string _ConverterCategory = string.Empty;
        public string ConverterCategory
        {
            get { return _ConverterCategory; }
            set { _ConverterCategory = value; }
        }

        bool _IsHotSpot;
        public bool IsHotSpot
        {
            get { return this._IsHotSpot; }
            set { this._IsHotSpot = value; }
        }

        /// <summary>
        /// Set to true by the Dropped handler; nothing in this class sets it back to false.
        /// </summary>
        bool _isConnected = false;
        public bool IsConnected
        {
            get { return this._isConnected; }
            set { _isConnected = value; }
        }

        /// <summary>
        /// Becomes true after a matching transmitter is dropped, and from then on every left-button
        /// release starts a drag of this control.
        /// </summary>
        bool _IsActiveDragSource = false;
        public bool IsActiveDragSource
        {
            get { return this._IsActiveDragSource; }
            set { this._IsActiveDragSource = value; }
        }
               
        /// <summary>
        /// Raised by the Drop handler with this control as sender after a successful connection.
        /// </summary>
        public event EventHandler Dropped;

        public FrameworkElement PointContainer { get; set; }

        public Canvas CanvasContainer { get; set; }

        /// <summary>
        /// Needed for any matching drop, because the Drop handler calls Connect on it without a
        /// null check.
        /// </summary>
        public UIHelperForGuidedConnection UIHelper { get; set; }

        public IUnityContainer Container { get; set; }

        /// <summary>
        /// Receives converter details in the Dropped handler; if it is null, the resulting
        /// exception is caught and logged there.
        /// </summary>
        public GuidedConnectionViewModel guidedConnectionWizardViewModel { get; set; }
        #endregion


        public CommunicationConverters()
        {
            InitializeComponent();

            // Preview (tunnelling) events reach this control before its children, and the handlers
            // mark them handled.
            this.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(deviceCanvas_PreviewMouseLeftButtonDown);
            this.PreviewMouseMove += new MouseEventHandler(deviceCanvas_PreviewMouseMove);
            this.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(deviceCanvas_PreviewMouseLeftButtonUp);

            this.Drop += new DragEventHandler(CommunicationConverters_Drop);
            // Subscribing the control's own handler means Dropped always has at least one
            // subscriber when the Drop handler invokes it.
            this.Dropped += new EventHandler(CommunicationConverters_Dropped);

        }

        private void CommunicationConverters_Dropped(object sender, EventArgs e)
        {

            // Dropped is raised with this control as sender, so fromConverter is normally this
            // instance.
            CommunicationConverters fromConverter = sender as CommunicationConverters;
            if (fromConverter != null)
            {
                try
                {
                    // Set the Converter properties
                    guidedConnectionWizardViewModel.Converter = fromConverter.ConverterType.ToString();
                    guidedConnectionWizardViewModel.TransmitterClass = fromConverter.TransmitterClass;
                    guidedConnectionWizardViewModel.ConverterCategory = fromConverter.ConverterCategory.ToString();

                    // IsConnected is set only when the view model holds a converter value after
                    // the assignment above.
                    if (guidedConnectionWizardViewModel.Converter != null)
                    {
                        this.IsConnected = true;
                    }
                    if (IsConnected)
                    {
                        // Marks the converter as connected and the port as not connected, so the
                        // two flags are set as a pair here.
                        guidedConnectionWizardViewModel.IsConverterConnected = true;
                        guidedConnectionWizardViewModel.IsPortConnected = false;
                    }

                }
                catch (System.Exception ex)
                {
                    log.Error("Caught Exception: CommunicationConverters_Dropped", ex);
                }

            }
        }

        /// <summary>
        /// IsConverMatch reads this directly, so it must be assigned before any drag enters or
        /// drops on the control.
        /// </summary>
        public ProLink.Core.Configuration.Configuration configuration;

        #region Generic Drop Event
        /// <summary>
        /// Ends a pending drag and, when this converter is an active drag source, starts a drag of it.
        /// </summary>
        /// <param name="sender">The event sender object.</param>
        /// <param name="e">The event parameters.</param>
        private void deviceCanvas_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Handler for the mouse left button release event.

            if (_isDown)
            {
                // Passing true removes the adorner but leaves the image's Canvas position
                // unchanged.
                DragFinished(true);
                e.Handled = true;
            }

            if (IsActiveDragSource)
            {
                // DoDragDrop does not return until the drag ends; the sender, which is this
                // control, is passed as the data with a Copy effect.
                System.Windows.DragDrop.DoDragDrop((DependencyObject)this, (sender), DragDropEffects.Copy);

            }


        }

        // Completes the drag and drop operation.
        private void DragFinished(bool cancelled)
        {
            // Releases the capture that mouse down took on converterCanvas.
            Mouse.Capture(null);
            if (_isDragging)
            {
                AdornerLayer.GetAdornerLayer(_overlayElement.AdornedElement).Remove(_overlayElement);

                if (!cancelled)
                {
                    // Reached only with cancelled false. Example: original Left 40 plus LeftOffset
                    // 25 gives 65. The only call in this class passes true.
                    Canvas.SetTop(_originalElement, _originalTop + _overlayElement.TopOffset);
                    Canvas.SetLeft(_originalElement, _originalLeft + _overlayElement.LeftOffset);
                }
                _overlayElement = null;
            }
            // Both flags are reset even when no drag began, so the next press starts from a clean
            // state.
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
                    Point position = e.GetPosition(converterCanvas);
                    // A drag starts when either axis passes the system minimum. With a 4-pixel
                    // minimum, a 5-pixel horizontal move starts it and a 3-pixel move does not.
                    if (Math.Abs(position.X - _startPoint.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(e.GetPosition(converterCanvas).Y - _startPoint.Y) > SystemParameters.MinimumVerticalDragDistance)
                        DragStarted();
                }

                // Also runs on the same move that started the drag, so the adorner is positioned
                // at once.
                if (_isDragging)
                    DragMoved();
            }
        }

        // Initiates the drag and drop operation.
        private void DragStarted()
        {
            // The flag is set before the null check, so later moves still call DragMoved.
            _isDragging = true;
            _originalLeft = Canvas.GetLeft(_originalElement);
            _originalTop = Canvas.GetTop(_originalElement);
            if (_originalElement != null)
            {
                this._overlayElement = new DragAndDropAdorner(_originalElement);
                AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(_originalElement);
                adornerLayer.Add(_overlayElement);
            }
        }

        // Updates the location of the adorner during a drag and drop operation.
        private void DragMoved()
        {
            // Offsets are the pointer's distance from the start point. Example: start (10,10) and
            // current (30,15) give LeftOffset 20 and TopOffset 5.
            Point currentPosition = Mouse.GetPosition(this);
            _overlayElement.LeftOffset = currentPosition.X - _startPoint.X;
            _overlayElement.TopOffset = currentPosition.Y - _startPoint.Y;
        }

        // Handler for the mouse left button down event. Records the
        // state necessary to perform a drag and drop operation.
        private void deviceCanvas_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Looks up named parts of GuidedConverter's template; the image is taken only when
            // both stkPanel and tplImage exist.
            var stkpanel = this.GuidedConverter.Template.FindName("stkPanel", this.GuidedConverter) as StackPanel;
            if (stkpanel != null)
            {
                var image = this.GuidedConverter.Template.FindName("tplImage", this.GuidedConverter) as Image;
                if (image != null)
                {
                    _originalElement = image;
                }
            }            
            _isDown = true;
            _startPoint = e.GetPosition(converterCanvas);
            // Capture keeps move and release events arriving while the pointer is outside the
            // canvas; Handled stops the press from going further.
            converterCanvas.CaptureMouse();
            e.Handled = true;
        }

        #endregion

        #region Converter Drop Event
        /// <summary>
        /// Drop event of Converters: when a matching transmitter is dropped,
        /// connects it to this converter and raises the Dropped event.
        /// </summary>
        /// <param name="sender">The event sender object.</param>
        /// <param name="e">The event parameters.</param>
        private void CommunicationConverters_Drop(object sender, DragEventArgs e)
        {
            // Only a Transmitters instance in the drag data is accepted; any other payload is
            // ignored.
            Transmitters converter =
                e.Data.GetData(typeof(Transmitters)) as Transmitters;

            if (converter == null)
                return;

            // The transmitter's Tag, read as a string, serves as the device category; a non-string
            // Tag yields null.
            if (!IsConverMatch(converter.Tag as string))
                return;

            // From here on this converter starts a drag on each left-button release.
            this.IsActiveDragSource = true;

            #region Connect
            // Performs the connection between the source and target
            if (IsActiveDragSource)
            {
                UIHelper.Connect(converter, this);
            }
            _TransmitterControlName = converter.Name;

            // Stored as class and copied to the view model when Dropped fires.
            _TransmitterClass = converter.Tag.ToString();

            // Raised synchronously, so the view model is updated before Drop returns.
            Dropped((object)this, new EventArgs());

            #endregion

        }
        /// <summary>
        /// Checks whether the configured converter map allows the given device category for this converter type.
        /// </summary>
        /// <param name="deviceCategory">The device category.</param>
        /// <returns>True when a matching converter map entry exists.</returns>
        private bool IsConverMatch(string deviceCategory)
        {
            // Returns false when the configuration has no converter map section.
            Section sec = configuration.GetSection("converterMapSection");
            if (sec == null)
            {
                return false;
            }
            // Matches converter definitions whose Name equals or contains ConverterType, so "USB"
            // matches both "USB" and "USB-Serial", and an empty ConverterType matches every
            // definition. Their children are then searched for a map named deviceCategory, and the
            // first hit is used.
            ConverterMapDefinition deviceMap =
                    (from ConverterDefinition
                    Conv in sec.Children as ReadOnlyCollection<IConfigurationElement>
                     where Conv.Name == ConverterType || Conv.Name.Contains(ConverterType)
                     from ConverterMapDefinition device
                         in Conv.Children as ReadOnlyCollection<IConfigurationElement>
                     where device.Name == deviceCategory
                     select device).FirstOrDefault();
            return deviceMap == null ? false : true;
        }

        /// <summary>
        /// Drag Enter for Converters
        /// </summary>
        /// <param name="sender">The event sender object.</param>
        /// <param name="e">The event parameters.</param>
        void Converters_DragEnter(object sender, DragEventArgs e)
        {
            // Reads the dragged control under the Transmitters type key; without a Tag the effects
            // are left unchanged.
            var source = e.Data.GetData(typeof(Transmitters)) as UserControl;
            if (source == null || source.Tag == null)
                return;

            string deviceCategory = source.Tag as string;
            // An empty category also returns early without setting Effects.
            if (string.IsNullOrEmpty(deviceCategory))
                return;


            if (!IsConverMatch(deviceCategory))
            {
                // None shows the no-drop cursor, while Copy matches the effect the drag source
                // allows.
                e.Effects = DragDropEffects.None;
                return;
            }
            e.Effects = DragDropEffects.Copy;
        }
        #endregion

        #region Set Name and image of the Converter
        /// <summary>
        /// Sets the Name and image of the converter
        /// </summary>
        /// <param name="convertername">Converter name</param>
        /// <param name="filepath">Converter image file path</param>
        /// <param name="converterCategory">Converter category</param>
        /// <param name="converterType">Converter type</param>
        internal void SetConverterNameandImage(string convertername, string filepath, string converterCategory, string converterType)
        {
            if (Container != null)
            {
                // Resolved again on every call; without a Container, any provider resolved earlier
                // is reused.
                _resourceProvider = Container.Resolve<IResourceProvider>();
            }

            if (_resourceProvider != null)
            {
                // convertername is a resource key that is looked up for display text.
                GuidedConverter.Title = _resourceProvider.GetString(convertername);
                GuidedConverter.ImageSource = filepath;
                GuidedConverter.Status = string.Empty;
            }
            // Category and type are set even when no provider is available, so matching still
            // works without the display update.
            ConverterCategory = converterCategory;
            ConverterType = converterType;
        }
        #endregion
    }
}
