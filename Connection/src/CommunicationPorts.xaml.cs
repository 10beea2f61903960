/*
 * A WPF drop target that stands for one communication port in a guided connection wizard.
 * UpdatePortOnGUI fills the port from a PortStatus and a configuration section: the localized
 * title, tooltip and status text, the availability flag on the bound view model, the image, and
 * whether it is a USB or serial port. When a converter control is dropped, CommunicationPorts_Drop
 * checks it against the wizard view model, the stored status and the port type. It then asks
 * UIHelper to connect the two and raises Dropped, which this control handles itself to record the
 * port on the wizard. UpdatePortOnGUI must run first, because the drop checks read the status and
 * PortType it stores.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;
using ProLink.Core;
using Unity;
using log4net;
using log4net.Config;

namespace Connection
{
    /// <summary>
    /// Interaction logic for CommunicationPorts.xaml
    /// </summary>
    public partial class CommunicationPorts : UserControl
    {
        /// <summary>
        /// One logger shared by all instances, used only to record exceptions that are caught and
        /// not rethrown.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(CommunicationPorts)); 
        public FrameworkElement PointContainer { get; set; }
        public Canvas CanvasContainer { get; set; }

        /// <summary>
        /// Compared with ComPortStatus.Status in the drop handler; a port whose status code equals
        /// 1 rejects the drop.
        /// </summary>
        private readonly int PORT_IN_USE = 1;

        public event EventHandler Dropped;
        /// <summary>
        /// Set by UpdatePortOnGUI from the port category and compared in the drop handler with the
        /// type derived from the converter's category.
        /// </summary>
        public CommPortType PortType { get { return _portType; } set { _portType = value; } }
        private CommPortType _portType;
        /// <summary>
        /// Holds the status last passed to UpdatePortOnGUI; before that call it is null.
        /// </summary>
        public PortStatus ComPortStatus{get{return _comPortStatus;}set{_comPortStatus = value;}}
        private PortStatus _comPortStatus;
        public bool IsConnected { get { return _isConnected; } set { _isConnected = value; } }
        private bool _isConnected;
        /// <summary>
        /// Resolved from Container on each UpdatePortOnGUI call; without a Container it keeps
        /// whatever was resolved before, and stays null if nothing ever was.
        /// </summary>
        IResourceProvider _resourceProvider;
        public IUnityContainer Container { get; set; }

        public UIHelperForGuidedConnection UIHelper { get; set; }

        public GuidedConnectionViewModel guidedConnectionWizardViewModel
        {
            set;
            get;
        }

        /// <summary>
        /// Set as the DataContext of grdPorts in the constructor, so anything bound inside that
        /// grid follows IsAvailble.
        /// </summary>
        private communicationPortViewModel _communicationPortViewModel;

        public CommunicationPorts()
        {
            InitializeComponent();
            // The control subscribes to its own Dropped event, so Dropped has at least this
            // subscriber when CommunicationPorts_Drop raises it.
            this.Dropped += new EventHandler(CommunicationPorts_Dropped);          
            Drop+= new DragEventHandler(CommunicationPorts_Drop);
            _communicationPortViewModel = new communicationPortViewModel();
            DragEnter += new DragEventHandler(CommunicationPorts_DragEnter);
            this.grdPorts.DataContext = _communicationPortViewModel;
        }

        void CommunicationPorts_DragEnter(object sender, DragEventArgs e)
        {
        }

        void CommunicationPorts_Drop(object sender, DragEventArgs e)
        {
            CommunicationConverters converterObject = e.Data.GetData(typeof(CommunicationConverters)) as CommunicationConverters;
            // Rejects data that is not a CommunicationConverters, or whose ConverterType or
            // ConverterCategory differs from the converter chosen in the wizard view model;
            // guidedConnectionWizardViewModel must be set before any drop.
            if (null == converterObject || guidedConnectionWizardViewModel.Converter != converterObject.ConverterType || guidedConnectionWizardViewModel.ConverterCategory != converterObject.ConverterCategory)
            {                            
                //Dont drop
                return;
            }
            // A port whose stored status code equals PORT_IN_USE ignores the drop.
            if ((null != converterObject) && ComPortStatus.Status!=PORT_IN_USE)
            {
                // The converter category "USB" fits only a USB port; every other category maps to
                // SERIAL, so it fits only a serial port.
                if (GetPortType(converterObject.ConverterCategory) != PortType)
                {
                    return ;
                }
                // A converter that is not an active drag source is ignored without any feedback.
                if (converterObject.IsActiveDragSource)
                {
                    UIHelper.Connect(converterObject as CommunicationConverters, this);
                    // Raising Dropped after Connect runs CommunicationPorts_Dropped, which records
                    // this port on the wizard.
                    Dropped(this, new EventArgs());
                }
            }            
        }

        public CommPortType GetPortType(string converter)
        {
            // The match is exact and case-sensitive: "USB" gives USB, while "usb", null or any
            // other string gives SERIAL.
            return converter == "USB" ? CommPortType.USB : CommPortType.SERIAL;
        }

        /// <summary>
        /// Handles this control's own Dropped event; sender is the port that accepted the drop.
        /// </summary>
        void CommunicationPorts_Dropped(object sender, EventArgs e)
        {           
            CommunicationPorts compOrt = sender as CommunicationPorts;
            try
            {
                // The port's Tag text becomes the wizard's Port; a null Tag throws here, the
                // exception is only logged, and IsConnected stays unchanged.
                guidedConnectionWizardViewModel.Port = compOrt.Tag.ToString();                
                if (guidedConnectionWizardViewModel.Port != null)
                {
                    IsConnected = true;
                }
                // The port counts as connected in the wizard only once both this port and the
                // converter are connected.
                if (IsConnected && guidedConnectionWizardViewModel.IsConverterConnected)
                    guidedConnectionWizardViewModel.IsPortConnected = true;
            }
            catch (Exception ex)
            {
                log.Error("Caught Exception ; CommunicationPorts_Dropped", ex);
            }
        }

        /// <summary>
        /// A null Status does nothing. Otherwise section is read by index: child 0 gives the serial
        /// port image and child 1 the USB image.
        /// </summary>
        internal void UpdatePortOnGUI(PortStatus Status, ProLink.Core.Configuration.Section section)
        {
            if (Status != null)
            {
                if (Container != null)
                {
                    _resourceProvider = (IResourceProvider)Container.Resolve(typeof(IResourceProvider));
                }

                if (_resourceProvider != null)
                {
                    // Status.Name and Status.FriendlyName are used as resource keys, not shown
                    // directly.
                    this.GuidedComPort.Title = _resourceProvider.GetString(Status.Name);
                    this.ToolTip = _resourceProvider.GetString(Status.FriendlyName);

                }
                // Stored before the switches, so later drops test the new status even if image
                // loading below fails.
                _comPortStatus = Status;
                switch (Status.Status)
                {
                    case (int)PortStatusType.Available:
                        if (_resourceProvider != null)
                        {
                            this.GuidedComPort.Status = this._resourceProvider.GetString("Available");
                            
                        }
                        _communicationPortViewModel.IsAvailble = true;
                        break;
                    case (int)PortStatusType.InUse:
                    case (int)PortStatusType.InUseByServer:
                        if (_resourceProvider != null)
                        {
                            this.GuidedComPort.Status = this._resourceProvider.GetString("InUse");
                        }
                        _communicationPortViewModel.IsAvailble = false;
                        break;
                    // Other status codes leave the previous status text and availability
                    // unchanged.
                    default:                       
                        break;
                }

                switch (Status.PortType)
                {
                    case (int)PortCategory.SerialPort:
                        try
                        {
                            // A missing child, or one of another type, throws and is logged;
                            // PortType is still set below, so the port keeps its type without an
                            // image.
                            PortDefinition portDefinition = (PortDefinition)section.Children[0] as PortDefinition;
                            this.GuidedComPort.ImageSource = portDefinition.ImagePath;                            
                        }
                        catch (Exception ex)
                        {                            
                            log.Error("Unable to load default comport image", ex);
                        }
                        this.PortType = CommPortType.SERIAL;
                        break;

                    case (int)PortCategory.USB:
                        PortDefinition portDefinitionUSB;
                        try
                        {
                            portDefinitionUSB = (PortDefinition)section.Children[1] as PortDefinition;
                            this.GuidedComPort.ImageSource = portDefinitionUSB.ImagePath;
                        }
                        catch (Exception ex)
                        {                            
                            log.Error("Unable to load default comport image", ex);
                        }                                                
                        this.PortType = CommPortType.USB;
                        break;
                    // Unknown port categories keep the previous PortType.
                    default:
                        break;
                }
            }
        }
    } 

    /// <summary>
    /// A view model with a single IsAvailble flag, set by UpdatePortOnGUI.
    /// </summary>
    public class communicationPortViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        private bool _IsAvailble;
        public bool IsAvailble
        {
            get
            {
                return _IsAvailble;
            }
            set
            {
                _IsAvailble = value;
                // Raises PropertyChanged on every set, even when the value is unchanged.
                OnPropertyChanged("IsAvailble");
            }
        }

        public communicationPortViewModel()
        {
        }


        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));

        }
        #endregion
    }
}
