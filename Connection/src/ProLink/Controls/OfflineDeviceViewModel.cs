/*
 * Builds the list of offline-capable devices from the "deviceSection" configuration, lets the user
 * choose a device and version, and turns those choices into named properties for a new offline
 * connection. The constructor runs InitializeDevices, which merges device definitions by name,
 * sorts them by display name and preselects a Device. The Device setter then copies the type code,
 * picks the highest version and refreshes the feature key list. Every Version assignment also
 * refreshes that list. NewConnection reads the selections and hands them to the inherited
 * ConnectDevice.
 */
using System;
using System.ComponentModel;
using System.Windows;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.DataEntityLibrary;
using Connection.ConnectionViews.ConnectionModels;
using Unity;
using System.Linq;

namespace ProLink.Controls
{
    public class OfflineDeviceViewModel : DeviceConnectionModel, ILocalizable
    {
        #region variable declaration
        /// <summary>
        /// Copied from Device in its setter and read by FeatureSupport; it keeps its last value
        /// when Device is set to null.
        /// </summary>
        public int DeviceTypecode;
        private double _Version;
        private DeviceInfo _Device;
        private string _FileName = string.Empty;
        private int _FeatureKey;
        private FeatureKeyItemList _FeatureKeyItemList;
        private Visibility _errorControl = Visibility.Collapsed;
        /// <summary>
        /// Static, so its value is shared by every instance; each constructor resets it to 1.
        /// </summary>
        public static int _Address = 1;
        #endregion

        #region Public properties
        public int SelectedDeviceVersion { get; set; }
        public int SelectedFlowType { get; set; }
        public DeviceInfoCollection OfflineDeviceCollection { get; set; }
        public string FileName { get { return _FileName; } set { _FileName = value; } }

        /// <summary>
        /// Unlike the other settable properties here, this setter raises no change notification.
        /// </summary>
        public int FeatureKey
        {
            get { return _FeatureKey; }
            set
            {
                _FeatureKey = value;
            }
        }

        public Visibility ErrorControl
        {
            get { return _errorControl; }
            set
            {
                _errorControl = value;
                OnPropertyChanged("ErrorControl");
            }
        }
        public FeatureKeyItemList FeatureKeyItemList
        {
            get { return _FeatureKeyItemList; }
            set
            {
                _FeatureKeyItemList = value;
                OnPropertyChanged("FeatureKeyItemList");
            }
        }

        /// <summary>
        /// Every assignment rebuilds FeatureKeyItemList, even when the value is unchanged.
        /// </summary>
        public double Version
        {
            get { return _Version; }
            set
            {
                _Version = value;
                OnPropertyChanged("Version");
                FeatureSupport();
            }
        }

        /// <summary>
        /// The type code is copied before InitializeVersion because that call sets Version, whose
        /// setter already runs FeatureSupport with DeviceTypecode. A null value raises the
        /// notification but leaves the type code, version and feature list unchanged.
        /// </summary>
        public DeviceInfo Device
        {
            get { return _Device; }
            set
            {
                _Device = value;
                OnPropertyChanged("Device");
                if (_Device != null)
                {
                    DeviceTypecode = _Device.DeviceTypeCode;
                    InitializeVersion();
                    FeatureSupport();
                }
            }
        }
        #endregion
        public OfflineDeviceViewModel(IUnityContainer unityContainer)
            : base(unityContainer)
        {
            // Any exception during setup is discarded, so the model can come up with an empty
            // device list.
            try
            {
                InitializeDevices();
                // With no device selected, this builds the feature list for type code 0 and
                // version 0.0.
                FeatureSupport();
                _FeatureKey = 0;
                _Address = 1;
            }
            catch (Exception) { }
        }

        private void InitializeDevices()
        {
            OfflineDeviceCollection = new DeviceInfoCollection();
            // Keyed by device name, so definitions sharing a name become one entry carrying all
            // their versions.
            DeviceInfoCollection dictionary = new DeviceInfoCollection();
            var section = DeviceRegistry.Configuration.GetSection("deviceSection");

            if (section == null)
            {
                return;
            }

            foreach (var configurationElement in section.Children)
            {
                ConfigurationElement deviceElement = (ConfigurationElement)configurationElement;
                // A failure on one element skips only that element; the loop continues with the
                // next.
                try
                {

                    // Only offline definitions that have device information with a non-empty name
                    // are kept.
                    if (!(deviceElement is DeviceDefinition))
                    {
                        continue;
                    }
                    var device = deviceElement as DeviceDefinition;
                    if (!device.IsOffline)
                    {
                        continue;
                    }
                    var deviceInformation = DeviceRegistry.Configuration.GetDeviceInformation(device.VendorCode, device.DeviceTypeCode);
                    if (deviceInformation == null ||
                        string.IsNullOrEmpty(deviceInformation.Name))
                    {
                        continue;
                    }
                    DeviceInfo deviceInfo = null;
                    if (dictionary.Contains(deviceInformation.Name))
                    {
                        deviceInfo = dictionary[deviceInformation.Name];
                    }
                    else
                    {
                        deviceInfo = new DeviceInfo();
                        deviceInfo.Name = deviceInformation.Name;
                        deviceInfo.DisplayName = _ResourceProvider.GetString(deviceInformation.Name);
                        deviceInfo.DeviceTypeCode = Convert.ToInt32(deviceInformation.DeviceTypeCode);
                        dictionary.Add(deviceInfo);
                    }

                    if (deviceInfo != null)
                    {
                        // Versions are stored as a tenth of the configured value, so a configured
                        // 24 becomes 2.4.
                        double version = Convert.ToDouble(device.Version) / 10.0;
                        deviceInfo.AddVersion(version);
                    }
                }
                catch (Exception)
                {
                }
            }

            // Each merged DeviceInfo is copied into the public collection in display-name order.
            foreach (var pair in dictionary.OrderBy(di => di.DisplayName))
            {
                OfflineDeviceCollection.Add(pair);
            }

            // Preselects this model when it is listed, otherwise the first one listed; with none
            // listed Device stays null and no version is chosen.
            Device = OfflineDeviceCollection.Contains("2400Analog") ? OfflineDeviceCollection["2400Analog"] : OfflineDeviceCollection.FirstOrDefault();
        }
        /// <summary>
        /// Chooses the largest entry in Device.Versions, starting from 0.0. For versions 1.1, 2.4
        /// and 2.0 the result is 2.4. With no versions, Version becomes 0.0.
        /// </summary>
        public void InitializeVersion()
        {
            if (Device != null)
            {
                double maxVersion = 0.0;
                foreach (double version in Device.Versions)
                {
                    double rev = version;
                    if (maxVersion < rev)
                        maxVersion = rev;
                }
                Version = maxVersion;
            }
        }

        public void FeatureSupport()
        {
            // The resulting list depends only on the current DeviceTypecode and Version.
            FeatureKeyItemList = FeatureKeyItemList.GetFeatureKeyItemsList(DeviceTypecode, Version);
        }

        /// <summary>
        /// Device must be non-null here, or reading its type code throws a NullReferenceException.
        /// </summary>
        public void NewConnection()
        {
            NamedProperties properties = new NamedProperties();
            properties["CONNECTION_TYPE"] = "galravio.offline.database";
            properties["DEVICE_TYPE_CODE"] = Device.DeviceTypeCode;
            // Sends the integer SelectedDeviceVersion, not the double Version chosen by
            // InitializeVersion.
            properties["VERSION"] = SelectedDeviceVersion;
            properties["FEATURE_KEY"] = FeatureKey;
            properties["VENDOR"] = "31";
            properties["NAME"] = FileName;
            properties["PORT"] = "FileSystem";
            properties["MODE"] = "New";
            // Only a flow type of 1 sends "True"; any other value sends "False".
            properties["EnableGasStdVolCalcs"] = SelectedFlowType == 1 ? "True" : "False";
            ConnectDevice(properties);
        }

        #region ILocalizable Members

        /// <summary>
        /// Does nothing, so display names resolved once in InitializeDevices are not refreshed when
        /// the culture changes.
        /// </summary>
        public void OnCultureChanged(string culture)
        {

        }
        #endregion

    }
}
