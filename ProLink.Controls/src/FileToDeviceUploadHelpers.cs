namespace ProLink.Controls
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using ProLink.Core;
    using ProLink.Core.Configuration;

    /// <summary>
    /// A saved configuration file (written by XmlDeviceDataUpload) read for restoring it to a device:
    /// its configuration sections, the device identity of its deviceInfoSection, and the values of the
    /// items saved per curve, per sensor and per alert severity, keyed as the transfer names them.
    /// </summary>
    public class FileToDeviceUploadHelpers
    {
        public const string CurveNumberMarker = "//*CurveNumber";
        public const string SensorIndexMarker = "SensorIndexNumber";

        /// <summary>Values of curve items, keyed "name//*CurveNumber&lt;curve&gt;".</summary>
        public readonly Dictionary<string, string> _cmItemsList = new Dictionary<string, string>();

        public Configuration Configuration { get; private set; }

        public DeviceIdentity DeviceIdentity { get; private set; }

        /// <summary>Values of alert severity items ("..._Severity"), keyed by item name.</summary>
        public Dictionary<string, string> AlertSeverityItemsList { get; } = new Dictionary<string, string>();

        /// <summary>Values of sensor items, keyed "nameSensorIndexNumber&lt;sensor&gt;".</summary>
        public Dictionary<string, string> SensorIndexItemsList { get; } = new Dictionary<string, string>();

        public FileToDeviceUploadHelpers(string path)
        {
            Configuration = new Configuration();
            if (!Configuration.Load(path))
                throw new System.IO.FileNotFoundException("The configuration file could not be read", path);

            DeviceIdentity = new DeviceIdentity();
            Section deviceInfoSection = Configuration.GetSection("deviceInfoSection");
            if (deviceInfoSection != null)
            {
                foreach (ItemValueDefinition item in deviceInfoSection.Children.OfType<ItemValueDefinition>())
                    DeviceIdentity[item.Name] = item.Value;
            }

            // The curve, sensor and alert attributes are not fields of ItemValueDefinition: they are read
            // from the file's ItemValue elements.
            XmlDocument document = new XmlDocument();
            document.Load(path);
            XmlNodeList items = document.SelectNodes("/configuration/dataValueSection/ItemValue");
            if (items == null)
                return;
            foreach (XmlElement element in items.OfType<XmlElement>())
            {
                string name = element.GetAttribute("name");
                string value = element.GetAttribute("value");
                string curveIndex = element.GetAttribute("CurveIndex");
                string sensorIndex = element.GetAttribute("SensorIndex");
                if (!string.IsNullOrEmpty(curveIndex))
                    _cmItemsList[name + CurveNumberMarker + curveIndex] = value;
                if (!string.IsNullOrEmpty(sensorIndex))
                    SensorIndexItemsList[name + SensorIndexMarker + sensorIndex] = value;
                if (name.Contains("_Severity") && !AlertSeverityItemsList.ContainsKey(name))
                    AlertSeverityItemsList[name] = value;
            }
        }

        /// <summary>
        /// With add, returns the name with the curve marker and the curve number appended; with delete,
        /// returns the name without its curve marker and number; otherwise the name unchanged.
        /// </summary>
        public string AddOrDeleteCurveNumber(string itemName, bool add, bool delete, ushort curveNumber)
        {
            if (string.IsNullOrEmpty(itemName))
                return itemName;
            int markerAt = itemName.IndexOf(CurveNumberMarker, System.StringComparison.Ordinal);
            if (add)
                return (markerAt >= 0 ? itemName.Substring(0, markerAt) : itemName) + CurveNumberMarker + curveNumber;
            if (delete && markerAt >= 0)
                return itemName.Substring(0, markerAt);
            return itemName;
        }
    }
}
