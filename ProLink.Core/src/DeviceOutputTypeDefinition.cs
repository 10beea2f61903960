using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    /// <summary>
    /// Defines a device OutputType in different categories
    /// </summary>
    [System.Serializable]
    public class DeviceOutputTypeDefinition : ElementDefinition
    {
        /// <summary>
        /// Off unless the XML sets isRS485HART. This type has no HART or Modbus flags, unlike
        /// DeviceModelDefinition.
        /// </summary>
        private bool _isRS485HARTSupport;

        /// <summary>
        /// Image reference for the Common Model picture insertion
        /// </summary>
        [ConfigXMLField("imageReference")]
        public string ImageReference { get; set; }
        /// <summary>
        /// Determine the HardwareRevision
        /// </summary>
        [ConfigXMLField("hardwareRevision")]
        public int HardwareRevision { get; set; }
        /// <summary>
        ///  Retrieve Selected Device Type Code 
        /// </summary>
        [ConfigXMLField("deviceTypeCode")]
        public int CurrentSelectedDeviceTypeCode { get; set; }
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
        /// Determines whether the Device supports RS485-HART
        /// </summary>
        [ConfigXMLField("isRS485HART")]
        public bool ISRS485HARTSupport
        {
            get { return _isRS485HARTSupport; }
            set { _isRS485HARTSupport = value; }
        }
    }
}
