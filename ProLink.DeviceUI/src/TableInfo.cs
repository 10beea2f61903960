/*
 * Pairs one data key with its value, both kept as strings.
 */
namespace ProLink.DeviceUI
{
    public class TableInfo
    {
        public string DataKey { get; set; }
        public string DataValue { get; set; }
    }
}
