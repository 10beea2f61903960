/*
 * Acts as a drop target for one communication port tile in the guided connection screen. The
 * constructor wires DragEnter and Drop. DragEnter shows a copy cursor only when a Converters
 * object is dragged over a port whose status is not in use. Drop also requires the converter's
 * category to map to this port's type; it then asks UIHelper to connect the two and raises
 * Dropped. The owner must set PortType, ComPortStatus and UIHelper before a drag arrives, since
 * both handlers read them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ProLink.Core;

namespace Connection
{
    /// <summary>
    /// Interaction logic for CommunicationPortControl.xaml
    /// </summary>
    public partial class CommunicationPortControl : UserControl
    {
        #region Constructor

        private const string RS232_485 = "RS232to485";
        private const string RS232_BELL202 = "RS232toBell202";
        private const string USB_485 = "USBto485";
        private const string USB_BELL202 = "USBtoBell202";

        /// <summary>
        /// Constructor for the CommunicationPortControl
        /// </summary>
        public CommunicationPortControl()
        {
            InitializeComponent();
            // Drag events are raised only over elements with AllowDrop set, so the inner canvas
            // must accept drops for the handlers wired below to fire.
            ComPortCanvas.AllowDrop = true;
            this.DragEnter += new DragEventHandler(ComPorts_DragEnter);
            this.Drop += new DragEventHandler(ComPorts_Drop);
        }
        #endregion

        #region ClassMethods

        private void ComPorts_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.Text))
            {
                e.Effects = DragDropEffects.Copy;
            }
        }
        #endregion

        #region Properties, Events, Fields
        /// <summary>
        /// Status value meaning the port is taken. Only this exact value blocks drops here, so any
        /// other status, including 0, is treated as free.
        /// </summary>
        private const int PORT_IN_USE = 1;
        private CommPortType _portType;
        private PortStatus _comPortStatus;
        private string _converterName = string.Empty;
        #endregion

        #region Properties

        /// <summary>
        /// Property to get or set the CommusincationPortType
        /// </summary>
        public CommPortType PortType
        {
            get { return _portType; }
            set
            {
                _portType = value;
            }
        }

        /// <summary>
        /// Property to get or set the ComPortStatus - Available or InUse
        /// </summary>
        public PortStatus ComPortStatus
        {
            get { return _comPortStatus; }
            set
            {
                _comPortStatus = value;
            }
        }
        public string ConverterName
        {
            get { return _converterName; }
            set
            {
                _converterName = value;
            }
        }

        public GuidedUIHealper UIHelper { get; set; }

        public FrameworkElement PointContainer { get; set; }

        public Canvas CanvasContainer { get; set; }
        #endregion

        #region 

        public event EventHandler Dropped;

        private void ComPorts_Drop(object sender, DragEventArgs e)
        {
            Converters converter = e.Data.GetData(typeof(Converters)) as Converters;
        
            // A null result means the dragged data is not a Converters tile, so nothing happens.
            if (converter != null && _comPortStatus.Status != PORT_IN_USE)
            {
                // Example: a converter with category "USB" dropped on an RS232 port maps to USB,
                // differs from RS232, and is ignored without connecting.
                if (GetPortType(converter.ConverterCategory) != _portType)
                    return;
                // Connect runs before Dropped is raised, so handlers of Dropped run after UIHelper
                // has processed the converter and this port.
                UIHelper.Connect(converter, this);
                Dropped(this, new EventArgs());
            }

        }

        /// <summary>
        ///   Method to determine the porttype
        /// </summary>
        /// <param name="converter"></param>
        /// <returns></returns>
        
        public CommPortType GetPortType(string converter)
        {
            // Only the exact, case-sensitive string "USB" yields USB; every other value, including
            // null, an empty string or "usb", yields RS232.
            return converter == "USB" ? CommPortType.USB : CommPortType.RS232;
        }



        private void ComPorts_DragEnter(object sender, DragEventArgs e)
        {
            Converters converter = e.Data.GetData(typeof(Converters)) as Converters;

            if (converter == null || _comPortStatus.Status == PORT_IN_USE)
            {
                e.Effects = DragDropEffects.None;
                return;
            }
            e.Effects = DragDropEffects.Copy;
            // Records the converter's name as soon as an acceptable converter enters, even if it
            // is never dropped here.
            _converterName = converter.Name;
        }

        /// <summary>
        ///   To set the ToolTip text.
        /// </summary>
        /// <param name="toolTipText"></param>
        public void SetToolTipText(string toolTipText)
        {
            ToolTip config = new ToolTip();
            config.Content = toolTipText;
            // The same text is set on both the name label and the image, so hovering either one
            // shows it.
            portName.ToolTip = toolTipText;
            portImage.ToolTip = toolTipText;
        }

        #endregion

    }
}
