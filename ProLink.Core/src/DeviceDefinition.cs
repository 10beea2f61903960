using System.Security.Cryptography;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using System;

namespace ProLink.Core
{
    /// <summary>
    /// Defines a device in the library.
    /// </summary>
    [System.Serializable]
    public class DeviceDefinition : ElementDefinition
    {	
        /// <summary>
        /// Both flags start true, so a device whose element leaves out "simulation" or "offline"
        /// counts as a simulation and offline device.
        /// </summary>
        public DeviceDefinition()
        {
            IsSimulation = true;
            IsOffline = true;
        }
        /// <summary>
        /// If true this is a simulation device.
        /// </summary>
        [ConfigXMLField("simulation")]
        public bool IsSimulation { get; set; }

        /// <summary>
        /// If true this is a offline device.
        /// </summary>
        [ConfigXMLField("offline")]
        public bool IsOffline { get; set; }

        /// <summary>
        /// Minimum device revision.
        /// </summary>
        [ConfigXMLField("minVersion")]
        public int MinVersion { get; set; }
        /// <summary>
        /// Hardware revision of the device
        /// </summary>
        [ConfigXMLField("hardwareRevision")]
        public int HardwareRevision { get; set; }
        /// <summary>
        /// Device category code 
        /// </summary>
        [ConfigXMLField("deviceCategory")]
        public string DeviceCategory { get; set; }

        /// <summary>
        /// Maximum device revision.
        /// </summary>
        [ConfigXMLField("maxVersion")]
        public int MaxVersion { get; set; }

        /// <summary>
        /// Kept as the raw attribute string, apart from the integer MinVersion and MaxVersion
        /// bounds.
        /// </summary>
        [ConfigXMLField("version")]
        public string Version { get; set; }

        /// <summary>
        /// Vendor code 
        /// </summary>
        [ConfigXMLField("vendorCode")]
        public string VendorCode { get; set; }

        /// <summary>
        /// Device type code
        /// </summary>
        [ConfigXMLField("deviceTypeCode")]
        public string DeviceTypeCode { get; set; }

        /// <summary>
        /// Device Image_Path 
        /// </summary>
        [ConfigXMLField("iconPath")]
        public string IconPath { get; set; }
        /// <summary>
        /// Device small image path
        /// </summary>
        [ConfigXMLField("smallImagePath")]
        public string SmallImagePath { get; set; }
        /// <summary>
        /// Device medium image path
        /// </summary>
        [ConfigXMLField("mediumImagePath")]
        public string MediumImagePath { get; set; }

        /// <summary>
        /// Read from "imagePath", apart from IconPath, which is read from "iconPath".
        /// </summary>
        [ConfigXMLField("imagePath")]
        public string ImagePath { get; set; }
        /// <summary>
        /// Optional Board code found in device.
        /// </summary>
        [ConfigXMLField("optionBoardType")]
        public string OptionBoardCode { get; set; }
        /// <summary>
        /// Device type
        /// </summary>
        [ConfigXMLField("deviceType")]
        public string DeviceType { get; set; }
        /// <summary>
        /// Form Revision
        /// </summary>
        [ConfigXMLField("versionRF")]
        public string VersionRF { get; set; }
        /// <summary>
        /// Device Family
        /// </summary>
        [ConfigXMLField("deviceFamily")]
        public string DeviceFamily { get; set; }

	    /// <summary>
	    /// Gets the definition for all the data supported in this device.
	    /// </summary>
        /// <returns>Returns a data source definition object or null for an error.</returns>
		public DataSourcesDefinition DataSources
		{
			get
		    {
                // Checking ContainsElement first gives null when the child is absent. The "as"
                // cast also gives null if the child has some other definition type.
                return this.ContainsElement("DataSources") ? this.GetElement("DataSources") as DataSourcesDefinition : null;
		    }
		}

        /// <summary>
        /// Get DataSource Definition.
        /// </summary>
        /// <param name="name">
        /// <see cref="System.String"/>
        /// </param>
        /// <returns>Returns a data source definition object or null for an error.</returns>
        public DataSourceDefinition GetDataSource(string name)
        {

            // An empty or null name is rejected before the lookup, so it is never treated as "not
            // found".
            Guard.StringNotNullOrEmpty(name, "name");
            DataSourcesDefinition dataSources = DataSources;
            // A missing DataSources section and an unknown name both end in the null return below.
            if (dataSources != null && dataSources.ContainsElement(name))
            {
                // Gives null if the named child is not a DataSourceDefinition.
                return dataSources.GetElement(name) as DataSourceDefinition;
            }

            return null;
        }

	    /// <summary>
	    /// Gets the definition for serverDevice information supported in managing the Device with DD Server.
	    /// </summary>
        /// <returns>Returns a ServerDeviceDefinition object or null for an error.</returns>
		public ServerDeviceDefinition SeverDeviceDefinition
		{
			get
		    {
                // Gives null when there is no "ServerDevice" child or it has another type.
                return this.ContainsElement("ServerDevice") ? this.GetElement("ServerDevice") as ServerDeviceDefinition : null;
			}
		}

        /// <summary>
        /// Gets the definition for clientDevice information supported for the Device.
        /// </summary>
        /// <returns>Returns a ClientDeviceDefinition or null for an error.</returns>
        public ClientDeviceDefinition ClientDeviceDefinition
        {
            get
            {
                // Gives null when there is no "ClientDevice" child or it has another type.
                return this.ContainsElement("ClientDevice") ? this.GetElement("ClientDevice") as ClientDeviceDefinition : null;
            }
        }
    }
}
