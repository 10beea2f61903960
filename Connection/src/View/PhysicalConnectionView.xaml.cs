/*
 * Builds the guided physical-connection screen, where converter tiles are dragged and dropped to
 * link a device to a port. The constructor loads GuidedConfiguration.xml and fills three panels:
 * device and converter tiles come from configuration sections, and port tiles come from the view
 * model's port status list. While a converter is dragged, QueryContinueDrag and GiveFeedback track
 * the port type it needs in _CommPortType and roll that value back if the drag is not accepted.
 * Converter drops and port drops write their choices into DeviceCommunicationViewModel, switch the
 * instruction label and report progress to the parent view through NotifyConnectionEstablished.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using log4net;
using log4net.Config;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Practices.Composite.Events;
using Unity;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using ProLink.DataEntityLibrary;

namespace Connection.View
{
    /// <summary>
    /// Interaction logic for PhysicalConnectionView.xaml
    /// </summary>
    public partial class PhysicalConnectionView : UserControl
    {
        #region Class Variables

        private static readonly ILog log = LogManager.GetLogger(typeof(PhysicalConnectionView));
        /// <summary>
        /// Resource keys for the instruction label. The transmitter key is shown first, the
        /// converter-to-port key after a converter drop, and the click-next key after a port drop
        /// that follows one.
        /// </summary>
        private const string CLICK_NEXT_INSTRUCTION = "ClickNextInstruction";
        private const string TRANSMITTER_TO_CONVERTER_INSTRUCTION = "DeviceToConverterInstruction";
        private const string CONVERTER_TO_COMPORT_INSTRUCTION = "ConverterToComPortInstruction";

        /// <summary>
        /// Port type the current converter needs. It starts at None, so LoadCommPorts disables no
        /// port when the view is built.
        /// </summary>
        private CommPortType _CommPortType = CommPortType.None;
        /// <summary>
        /// Value of _CommPortType before the latest drag changed it, restored when that drag ends
        /// without a Copy effect.
        /// </summary>
        private CommPortType _PreviousPortType = CommPortType.None;
        private DeviceCommunicationViewModel _DeviceCommunicationViewModel;
        private PortStatusFinder portStatusFinder = new PortStatusFinder();
        private Configuration configuration = null;
        private PortStatusList _PortStatusCollection;
        /// <summary>
        /// Whether the last GiveFeedback of the current drag reported Copy; it is read when the
        /// drag drops or cancels.
        /// </summary>
        private bool _IsSuccessDrop = false;
        /// <summary>
        /// Set after the first port-type check of a drag, so ConverterDragDropValidation acts only
        /// once per drag; cleared on drop or cancel.
        /// </summary>
        private bool _SetPorts = false;
        /// <summary>
        /// False until the first Continue of a drag has been seen, so the port-type check starts on
        /// the second Continue.
        /// </summary>
        private bool _isConverterDragging = false;
        private bool _isConverterConnected = false;
        private Section _section;
        private IResourceProvider resourceProvider;
        private IUnityContainer _container;
        private IEventAggregator _eventAggregator;

        private readonly string USERCONROL_PREFIX = "usr";
        private string _TransmitterClass = string.Empty;
        private string _Converter = string.Empty;
        private string _Port = string.Empty;
        private string _ConverterCategory = string.Empty;

        #endregion

        #region Constructor

        /// <summary>
        /// The configuration must load before InitilizeControls, because all three Load methods
        /// read it. UIHelper must exist first, because every converter and port tile keeps a
        /// reference to that same instance.
        /// </summary>
        public PhysicalConnectionView(IUnityContainer container, IEventAggregator eventAggregator, DeviceCommunicationViewModel deviceCommunicationViewModel, IGuidedConnection parentView)
        {
            InitializeComponent();

            _container = container;
            _eventAggregator = eventAggregator;
            _DeviceCommunicationViewModel = deviceCommunicationViewModel;
            _ParentView = parentView;
            resourceProvider = _container.Resolve<IResourceProvider>();
            // Subscribes this view to language changes; see OnCultureChanged.
            resourceProvider.LanguageChanged += OnCultureChanged;

            UIHelper = new GuidedUIHealper();
            UIHelper.CanvasContainer = gCanvas;
            gui = new GuidedConnectionView(_container, _eventAggregator);

            configuration = new Configuration();
            configuration.Load(ProLinkPath.GetAbsoultePath("Repositories/GuidedConfiguration.xml"));
            _DeviceCommunicationViewModel.UpdatePorts();
            InitilizeControls();
            // Shows the first step's instruction; usrconverter_Dropped and comPort_Dropped replace
            // it later.
            lblMessage.Content = resourceProvider.GetString(TRANSMITTER_TO_CONVERTER_INSTRUCTION);

        }

        private void PhysicalConnectionView_Loaded(object sender, RoutedEventArgs e)
        {
            // Refreshes the view model's port list when the view loads; the port tiles themselves
            // are built once, in LoadCommPorts.
            _DeviceCommunicationViewModel.UpdatePorts();
        }
        #endregion

        #region Properties

        /// <summary>
        ///   to set the converter connection flag
        /// </summary>
        public bool isConverterConnected
        {
            get
            {
                return _isConverterConnected;
            }
            set
            {
                _isConverterConnected = value;
            }
        }
        #endregion

        #region EventMethods

        /// <summary>
        ///   To initialize all the controls in the control
        /// </summary>
        private void InitilizeControls()
        {
            // With no configuration, no tile is built at all.
            if (null == configuration)
                return;
            // One try covers all three loads in this order. An exception escaping LoadTransmitters
            // or LoadConverters therefore skips the loads after it and is only logged.
            try
            {
                LoadTransmitters();

                LoadConverters();

                LoadCommPorts();
            }
            catch (Exception exception)
            {
                log.Error("Unable to load the PhysiaclConnectionView controls", exception);
            }

        }

        /// <summary>
        ///  Method to create image source from file path
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private ImageSource ImagePathConverter(string filePath)
        {
            ImageSourceConverter imageSourceConverter = new ImageSourceConverter();
            // Throws for a path that cannot be turned into an image. Callers catch and log this,
            // so the tile is still added without a picture.
            return (ImageSource)imageSourceConverter.ConvertFrom(filePath);

        }


        /// <summary>
        ///   To initialize the transmitters in the control
        /// </summary>
        private void LoadTransmitters()
        {
            int xPoint = -70;
            int yPoint = 0;

            if (null == configuration)
                return;
            // Each child of this section becomes one device tile; a missing section throws inside
            // the try below.
            Section deviceInformation = configuration.GetSection("deviceInformationSection");
            // An exception anywhere in the loop, such as a child that is not a
            // DeviceCategoryDefinition, ends the loop without logging; tiles added before it stay.
            try
            {
                foreach (DeviceCategoryDefinition deviceCategoryDefinition in deviceInformation.Children)
                {
                    if (yPoint % 2 == 0)
                    {
                        xPoint += 80;
                    }

                    Devices dev;
                    dev = new Devices();
                    // Each tile is 80 by 70 and is named with the usr prefix plus the definition
                    // name, while its Tag keeps the bare name.
                    dev.RenderSize = new System.Windows.Size(80, 70);
                    dev.PointContainer = grdDevices;
                    dev.CanvasContainer = gCanvas;
                    dev.Tag = deviceCategoryDefinition.Name;
                    dev.Name = USERCONROL_PREFIX + deviceCategoryDefinition.Name;

                    // Text and image failures are logged and the tile is still added.
                    try
                    {
                        // The definition name also serves as the resource key for the label text.
                        dev.deviceName.Text = resourceProvider.GetString(deviceCategoryDefinition.Name);
                        dev.deviceImage.Source = ImagePathConverter(ProLinkPath.GetAbsoultePath(deviceCategoryDefinition.ImagePath));

                    }
                    catch (Exception ex1)
                    {
                        log.Error("Not able to load default image", ex1);
                    }

                    grdDevices.Children.Add(dev);
                    yPoint++;
                }
               
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        ///   To initialize the converters in the control
        /// </summary>
        private void LoadConverters()
        {
            if (null == configuration)
                return;
            Section converterSection = configuration.GetSection("converterSection");
            // A missing section throws here, outside the per-item try. InitilizeControls then
            // catches it, and LoadCommPorts does not run.
            foreach (ConverterDefinition converterDefinition in converterSection.Children)
            {
                // Each converter has its own try, so one bad definition loses only its own tile
                // and the rest still load.
                try
                {
                    Converters usrconverter;
                    usrconverter = new Converters();
                    usrconverter.PointContainer = grdConverters;
                    usrconverter.UIHelper = UIHelper;
                    usrconverter.CanvasContainer = gCanvas;
                    usrconverter.configuration = configuration;
                    usrconverter.AllowDrop = true;
                    usrconverter.Name = converterDefinition.Name;
                    // Tag holds the definition name, which ConverterDragDropValidation later turns
                    // into the required port type.
                    usrconverter.Tag = converterDefinition.Name;
                    usrconverter.ConverterCategory = converterDefinition.Category;
                    usrconverter.ConverterType = converterDefinition.Value;
                    // Dropped leads to usrconverter_Dropped, which records the converter choice.
                    usrconverter.Dropped += usrconverter_Dropped;

                    try
                    {
                        usrconverter.converterName.Text = resourceProvider.GetString(converterDefinition.Name);

                        usrconverter.converterImage.Source = ImagePathConverter(ProLinkPath.GetAbsoultePath(converterDefinition.ImagePath));

                    }
                    catch (Exception ex1)
                    {
                        log.Error("Not able to load default image", ex1);
                    }

                    // QueryContinueDrag and GiveFeedback are raised on the drag source, so these
                    // handlers run while this converter tile is being dragged and drive the
                    // port-type tracking.
                    usrconverter.QueryContinueDrag += usrconverter_QueryContinueDrag;
                    usrconverter.GiveFeedback += usrconverter_GiveFeedback;
                    grdConverters.Children.Add(usrconverter);

                }
                catch (Exception)
                {
                }
            }

        }

        /// <summary>
        /// To Load the Comm ports
        /// </summary>
        private void LoadCommPorts()
        {
            // Refreshes the port list so the tiles reflect current port availability.
            _DeviceCommunicationViewModel.UpdatePorts();
            _PortStatusCollection = _DeviceCommunicationViewModel.PortStatusList;
            CommunicationPortControl usrcommPort;

            Section converterSection = configuration.GetSection("portSection");
            // Without portSection, no port tile is created even when ports exist.
            if (null == converterSection)
                return;
            foreach (PortStatus portStatus in _PortStatusCollection)
            {
                usrcommPort = new CommunicationPortControl();
                usrcommPort.UIHelper = UIHelper;
                usrcommPort.PointContainer = grdPorts;
                usrcommPort.CanvasContainer = gCanvas;
                usrcommPort.portName.Text = portStatus.Name;
                usrcommPort.AllowDrop = true;
                usrcommPort.Name = portStatus.Name;
                usrcommPort.Tag = portStatus.Name;
                usrcommPort.Dropped += comPort_Dropped;
                usrcommPort.ComPortStatus = portStatus;
                // Status 0 gives a green Available border; every other value, whether 1, 2 or
                // unknown, gives a red InUse border.
                switch (portStatus.Status)
                {
                    case 0:
                        usrcommPort.portStatus.Text = resourceProvider.GetString("Available");
                        usrcommPort.bdrPort.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Green); ;
                        usrcommPort.bdrPort.BorderThickness = new Thickness(1);
                        break;

                    case 1:

                    case 2:
                    default:
                        usrcommPort.portStatus.Text = resourceProvider.GetString("InUse");
                        usrcommPort.bdrPort.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red); ;
                        usrcommPort.bdrPort.BorderThickness = new Thickness(1);
                        break;
                }

                // The tooltip shows the port's friendly name rather than its short Name.
                usrcommPort.SetToolTipText(portStatus.FriendlyName);
                // PortType 0 is RS232 and takes the image of the first portSection child; any
                // other value is USB and takes the second child. A missing child throws inside the
                // try, is logged, and the tile is added without an image.
                if (portStatus.PortType == 0)//RS232
                {
                    try
                    {
                        PortDefinition comportDefinition = (PortDefinition)converterSection.Children[0];
                        usrcommPort.portImage.Source = ImagePathConverter(ProLinkPath.GetAbsoultePath(comportDefinition.ImagePath));
                    }
                    catch (Exception ex)
                    {
                        log.Error("Unable to load default comport image", ex);
                    }
                    usrcommPort.PortType = CommPortType.RS232;
                    // Disables a port whose type differs from the required one. For example, with
                    // _CommPortType USB an RS232 tile is built disabled, while None disables
                    // neither kind.
                    if (_CommPortType == CommPortType.USB)
                        usrcommPort.IsEnabled = false;
                }
                else //USB
                {
                    try
                    {
                        PortDefinition comportDefinition = (PortDefinition)converterSection.Children[1];
                        usrcommPort.portImage.Source = ImagePathConverter(ProLinkPath.GetAbsoultePath(comportDefinition.ImagePath));
                    }
                    catch (Exception ex)
                    {
                        log.Error("Unable to load default comport image", ex);
                    }
                    usrcommPort.PortType = CommPortType.USB;
                    // Mirror of the RS232 case: a USB tile is disabled while an RS232 converter is
                    // required.
                    if (_CommPortType == CommPortType.RS232)
                        usrcommPort.IsEnabled = false;
                }
                grdPorts.Children.Add(usrcommPort);
            }


        }

        /// <summary>
        ///   To give a visual feedback while drop
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void usrconverter_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // Copy means the target under the cursor accepted the converter, as
            // CommunicationPortControl does in DragEnter for a free port. The last value seen
            // decides, on drop or cancel, whether the port-type change is kept.
            if (e.Effects == DragDropEffects.Copy)
            {
                _IsSuccessDrop = true;
            }
            else
            {
                _IsSuccessDrop = false;
            }
        }

        /// <summary>
        ///   To give a feedback on the contineous drag
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void usrconverter_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // Drag sequence, traced. The first Continue only sets _isConverterDragging. The second
            // Continue runs the port-type check and sets _SetPorts, and later Continues skip that
            // check. Drop or Cancel clears both flags and restores _PreviousPortType unless the
            // last feedback was Copy.
            switch (e.Action)
            {
                case DragAction.Drop:
                case DragAction.Cancel:
                    _isConverterDragging = false;
                    _SetPorts = false;
                    if (!_IsSuccessDrop)
                    {
                        _CommPortType = _PreviousPortType;
                    }
                    break;
                case DragAction.Continue:
                    if (_isConverterDragging)
                    {

                        // sender is the converter tile being dragged, since LoadConverters
                        // attaches this handler to each converter.
                        Control control = sender as Control;
                        ConverterDragDropValidation(control);

                        _SetPorts = true;
                    }
                    _isConverterDragging = true;
                    break;

            }
        }

        /// <summary>
        ///   TO srt the port types based on selected cnverter type
        /// </summary>
        /// <param name="control"></param>
        private void ConverterDragDropValidation(Control control)
        {
            // Keeps the dragged converter in a field. A sender that is not a converter, or a check
            // already done for this drag, leaves the port types unchanged.
            converter = control as Converters;

            if (converter == null || _SetPorts)
                return;

            string typeSource = converter.Tag.ToString();
             
            if (!string.IsNullOrEmpty(typeSource))
            {
                // Saves the current type first, so a rejected drop can restore it in
                // usrconverter_QueryContinueDrag.
                _PreviousPortType = _CommPortType;
                _CommPortType = PhysicalConnection.GetPortType(typeSource);
                
            }
        }

        /// <summary>
        /// To determine que on drop event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void usrconverter_Dropped(object sender, EventArgs e)
        {
            Converters con = sender as Converters;

            try
            {
                // Copies the converter's type, transmitter class and category into the view model.
                // A sender that is not Converters makes con null; the resulting exception is
                // caught and logged, and nothing changes on screen.
                _DeviceCommunicationViewModel.Converter = con.ConverterType.ToString();
                _DeviceCommunicationViewModel.TransmitterClass = con.TransmitterClass;
                _DeviceCommunicationViewModel.ConverterCategory = con.ConverterCategory;

                // Tells the parent the connection is not complete yet, because no port has been
                // chosen for this converter.
                _ParentView.NotifyConnectionEstablished(false);
                // Marks the converter step as done, so a later port drop can finish the
                // connection.
                isConverterConnected = true;
                if (isConverterConnected == true)
                {
                    lblMessage.Content = resourceProvider.GetString(CONVERTER_TO_COMPORT_INSTRUCTION);
                }
            }
            catch (Exception ex)
            {
                log.Error("Unable to extract information from  dictionary", ex);
            }
        }

        /// <summary>
        /// Last port tile dropped on, and last converter seen by ConverterDragDropValidation.
        /// </summary>
        private CommunicationPortControl ports;
        private Converters converter;
        /// <summary>
        /// To determine port dropped event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comPort_Dropped(object sender, EventArgs e)
        {
            ports = sender as CommunicationPortControl;
            try
            {
                      
                // The port name from the tile's Tag is stored even when no converter is connected
                // yet. Only a connected converter advances the label and notifies the parent with
                // true.
                _DeviceCommunicationViewModel.Port = ports.Tag.ToString();
                if (isConverterConnected == true)
                {
                    lblMessage.Content = resourceProvider.GetString(CLICK_NEXT_INSTRUCTION);
                   _ParentView.NotifyConnectionEstablished(true);
                }
            }
            catch (Exception ex)
            {
                log.Error("Unable to update comport changes", ex);
            }
        }

        #endregion

        #region EventHandler

        /// <summary>
        /// Handler for the resource provider's LanguageChanged. Its body is empty, so text set at
        /// construction keeps its original language.
        /// </summary>
        public void OnCultureChanged(string culture)
        {
        }
        #endregion

        #region Properties 
        /// <summary>
        /// One helper, drawing on gCanvas, is shared with every converter and port tile, so all
        /// Connect calls made on drops go through the same instance.
        /// </summary>
        public GuidedUIHealper UIHelper { get; set; }
        private GuidedConnectionView gui;
        /// <summary>
        /// Receives NotifyConnectionEstablished with false after a converter drop, and with true
        /// after a port drop that follows one.
        /// </summary>
        private IGuidedConnection _ParentView;
        #endregion
    }
}
