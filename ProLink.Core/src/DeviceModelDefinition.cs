using System;
using System.Text;
using ProLink.Core.Configuration;
using System.Drawing;

namespace ProLink.Core
{
    /// <summary>
    /// Defines a device model in different categories
    /// </summary>
    [System.Serializable]
    public class DeviceModelDefinition : ElementDefinition
    {
        /// <summary>
        /// RTU and RS485-HART start off, while HART, Modbus and Modbus ASCII start on. An absent
        /// attribute keeps these values.
        /// </summary>
        private bool _ISRTUSupported;
        private bool _isRS485HARTSupport;
        private bool _ISHARTSupport = true;
        private bool _ISModbusSupport = true; //Modbus
        private bool _isModbusAsciiSupport = true;    //Modbus ascii

        public DeviceModelDefinition()
        {
            // Five is kept when the XML gives no universalHARTRevision.
            this.UniversalHARTRevision = 5;//  Intializing Universal HART Revision to 5
        }

        /// <summary>
        /// Image reference for the Common Model picture insertion
        /// </summary>
        [ConfigXMLField("imageReference")]
        public string ImageReference { get; set; }
        /// <summary>
        ///  Retrieve Selected Device Type Code 
        /// </summary>
        [ConfigXMLField("deviceTypeCode")]
        public int CurrentSelectedDeviceTypeCode { get; set; }
        /// <summary>
        /// Determine the HardwareRevision
        /// </summary>
        [ConfigXMLField("hardwareRevision")]
        public int HardwareRevision { get; set; }
        /// <summary>
        /// Determine the Universal HART Revision
        /// </summary>
        [ConfigXMLField("universalHARTRevision")]
        public int UniversalHARTRevision { get; set; }
        /// <summary>
        /// Determine the Measurement Type
        /// </summary>
        [ConfigXMLField("measurementType")]
        public int MeasurementType { get; set; }
        /// <summary>
        /// Determines whether the device has a optional board.
        /// </summary>
        [ConfigXMLField("optionBoard")]
        public int OptionBoardType { get; set; }

        /// <summary>
        /// Determine whether the device supports HART.
        /// </summary>
        [ConfigXMLField("isHART")]
        public bool ISHARTSupport
        {
            get { return _ISHARTSupport; }
            set { _ISHARTSupport = value; }
        }
        /// <summary>
        /// Determine whether the device supports MODBUS.
        /// </summary>
        [ConfigXMLField("isModbus")]
        public bool ISModbusSupport
        {
            get { return _ISModbusSupport; }
            set { _ISModbusSupport = value; }
        }

        /// <summary>
        /// Determine whether the device supports RTU.
        /// </summary>
        [ConfigXMLField("isRTU")]
        public bool ISRTUSUPPORTED
        {
            get { return _ISRTUSupported; }
            set { _ISRTUSupported = value; }
        }

        /// <summary>
        /// Determines whether the Device supports RS485-HART
        /// </summary>
        [ConfigXMLField("isRS485HART")]
        public bool ISRS485HARTSupport
        {
            get { return _isRS485HARTSupport; }
            set { _isRS485HARTSupport = value; }
        }

        /// <summary>
        /// Determine whether the device supports Modbus Ascii.
        /// </summary>
        [ConfigXMLField("isModbusAscii")]
        public bool ISModbusAsciiSupport
        {
            get { return _isModbusAsciiSupport; }
            set { _isModbusAsciiSupport = value; }
        }
    }
}
