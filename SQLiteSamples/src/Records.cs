/*
 * Holds one device record as five strings, each kept in a private field and exposed through a
 * plain get/set property, so any value can be replaced after construction. The constructor fills
 * all five at once, and nothing is checked, so null or empty values are stored as given.
 */
using System.Linq;
using System.Data.SQLite;

namespace SQLiteSamples
{
    /// <summary>
    /// Class for the individual records we grab from the main DB
    /// </summary>
    public class Records
    {
        // Variables
        private string _CPHartUniqueID;
        private string _SensorSerialNumber;
        private string _CoreProcessorFinalAssemblyNumber;
        private string _TransmitterSerialNumber;
        private string _DeviceModel;


        // Getters/Setters
        public string CPHartUniqueID
        {
            get { return _CPHartUniqueID; }
            set { _CPHartUniqueID = value; }
        }
        public string SensorSerialNumber
        {
            get { return _SensorSerialNumber; }
            set { _SensorSerialNumber = value; }
        }
        public string CoreProcessorFinalAssemblyNumber
        {
            get { return _CoreProcessorFinalAssemblyNumber; }
            set { _CoreProcessorFinalAssemblyNumber = value; }
        }
        public string TransmitterSerialNumber
        {
            get { return _TransmitterSerialNumber; }
            set { _TransmitterSerialNumber = value; }
        }
        public string DeviceModel
        {
            get { return _DeviceModel; }
            set { _DeviceModel = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public Records(string SerialNumberValue, string TransmitterNumberValue, string CPSerialNumberValue, string CPHartUniqueIDValue, string DeviceModel)
        {
            // The parameters come in the order sensor, transmitter, core processor, HART ID,
            // model, which differs from the field order, so callers passing values by position
            // must follow the parameter list.
            _CPHartUniqueID = CPHartUniqueIDValue;
            _SensorSerialNumber = SerialNumberValue;
            _CoreProcessorFinalAssemblyNumber = CPSerialNumberValue;
            _TransmitterSerialNumber = TransmitterNumberValue;
            // Inside the constructor, DeviceModel names the parameter, which hides the property of
            // the same name, so the value passed in is what gets stored.
            _DeviceModel = DeviceModel;
        }
    }
}
