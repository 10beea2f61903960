/*
 * Plain key, value and result string triple with no behavior of its own.
 */
namespace ProLink.DeviceUI
{
    public class DataDictionary
    {
        public string DataKey { get; set; }
        public string DataValue { get; set; }
        public string DataValueResult { get; set; }
    }
}
