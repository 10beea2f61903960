/*
 * Backs a form for starting a simulated device connection. The constructor lists the simulation
 * devices found in the device registry and picks a default device. Selecting a device copies its
 * type code and sets the highest known version, and each version change reloads the feature key
 * list for that type and version. Connect sends the chosen device, version, feature key, tag and
 * flow type as named properties to the base model. Connect reads Device, so a device must be
 * selected first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.ComponentModel;
using ProLink.Core;
using ProLink.Core.Configuration;
using Unity;
using log4net;
using Connection.ConnectionViews.ConnectionModels;

namespace ProLink.Controls
{
    public class SimulationViewModel : DeviceConnectionModel, ILocalizable
   {	
        #region Private Members

        private double _Version;
        private DeviceInfo _Device;
        private string _DeviceTag = string.Empty;
        /// <summary>
        /// Copied from the selected device in the Device setter; FeatureSupport reads it.
        /// </summary>
        public int DeviceTypecode;
        private int _FeatureKey;

        private FeatureKeyItemList _FeatureKeyItemList;
        private List<string> _OptionBoardFeatureGroup;
        private Dictionary<int, string> _FlowType;

        /// <summary>
        /// Static, so one counter is shared by every instance. Each Connect sends the current value
        /// and then increments it: the first connection uses 1, the next 2, and so on.
        /// </summary>
        public static int Address = 1;

        #endregion

        #region Public Properties

        public DeviceInfoCollection SimulationDeviceCollection
        {
          get;
          set;
        }

        public int SelectedFlowType
        {
            get;
            set;
        }

        public int SelectedDeviceVersion
        {
            get;
            set;
        }

        public double Version
        {
            get
            {
                return _Version;
            }
            set
            {
                _Version = value;
                OnPropertyChanged("Version");
                // Every version change reloads the feature key list for the current DeviceTypecode
                // and the new version.
                FeatureSupport();
            }
        }	

        public DeviceInfo Device
        {
            get
            {
                return _Device;
            }
            set
            {
                _Device = value;
                OnPropertyChanged("Device");
                // Setting null only raises the change notification, leaving DeviceTypecode,
                // Version and the feature list as they were.
                if (_Device != null)
                {
                    // DeviceTypecode must be set before InitializeVersion, because the Version
                    // setter calls FeatureSupport, which reads DeviceTypecode.
                    DeviceTypecode = _Device.DeviceTypeCode;
                    InitializeVersion();
                    FeatureSupport();
                }
            }
        }
      
        public string DeviceTag
        {
            get
            {
                return _DeviceTag;
            }

            set
            {
                _DeviceTag = value;
                OnPropertyChanged("DeviceTag");
            }
        }       

        public int FeatureKey
        {
            get
            {
                return _FeatureKey;
            }
            set
            {
                _FeatureKey = value;
                OnPropertyChanged("FeatureKey");
            }
        }


        public FeatureKeyItemList FeatureKeyItemList
        {
            get
            {
                return _FeatureKeyItemList;
            }
            set
            {
                _FeatureKeyItemList = value;
                OnPropertyChanged("FeatureKeyItemList");
            }
        }

        public List<string> OptionBoardFeatureGroup
        {
            get
            {
                return _OptionBoardFeatureGroup;
            }
            set
            {
                _OptionBoardFeatureGroup = value;
            }
        }

     
        public Dictionary<int, string> FlowType
        {
            get
            {
                return _FlowType;
            }
            set
            {
                _FlowType = value;
            }
        }

        #endregion

        #region Constructor

        public SimulationViewModel(IUnityContainer unityContainer): base(unityContainer)
        {
            // Any exception is swallowed, so the steps after the failing one are skipped. A throw
            // in InitializeDevices, for example, leaves OptionBoardFeatureGroup and FlowType null,
            // and DeviceTag empty.
            try
            {
                SimulationDeviceCollection = new DeviceInfoCollection();
                // InitializeDevices replaces the collection created just above, and may select a
                // default device, which sets the version and feature list.
                InitializeDevices();
                FeatureSupport();
                OptionBoard();
                _FeatureKey = 0;
                // Default tag, sent by Connect as Tag_Str8.
                this._DeviceTag = "FD";

                // The keys match SelectedFlowType values; Connect treats 1 (Gas) as turning on gas
                // standard volume calculations.
                _FlowType = new Dictionary<int, string>();
                _FlowType.Add(0, "Liquid");
                _FlowType.Add(1, "Gas");
            }
            catch (Exception)
            {
               
            }
        }
          

        #endregion

        #region Private Methods

         private void InitializeDevices()
        {
           SimulationDeviceCollection = new DeviceInfoCollection();              
           // Groups definitions by device name, so several definitions for one device (one per
           // firmware version) merge into a single DeviceInfo.
           DeviceInfoCollection deviceInformations = new DeviceInfoCollection();
           Section DeviceSection = DeviceRegistry.Configuration.GetSection("deviceSection");
           // Without the section the list stays empty and no device is selected.
           if (DeviceSection == null)
           {
               return;
           }
           foreach (var obj in (DeviceSection as ProLink.Core.Configuration.ConfigurationElement).Children)
           {
               ProLink.Core.Configuration.ConfigurationElement element = (ProLink.Core.Configuration.ConfigurationElement)obj;
               // A failure on one element skips only that element. If the version fails to
               // convert, the DeviceInfo may already have been added, just without that version.
               try
               {
                   // Only DeviceDefinition elements marked as simulation are used; all others are
                   // skipped.
                   if (!(element  is DeviceDefinition))
                   {
                       continue;
                   }

                   DeviceDefinition def = element as DeviceDefinition;

                   if (def.IsSimulation == false)
                   {
                       continue;
                   }

                   // Looked up by vendor and type code; a missing entry or one with an empty name
                   // is skipped.
                   DeviceInformationDefinition devDef = DeviceRegistry.Configuration.GetDeviceInformation(def.VendorCode, def.DeviceTypeCode);
                   if (devDef == null || string.IsNullOrEmpty(devDef.Name))
                   {
                       continue;
                   }

                   DeviceInfo devInfo = null;
                   // The first definition seen for a name creates the entry, with a display name
                   // from the resource provider; later definitions with that name reuse it.
                   if (deviceInformations.Contains(devDef.Name))
                   {
                       devInfo = deviceInformations[devDef.Name];
                   }
                   else
                   {
                       devInfo = new DeviceInfo();
                       devInfo.Name = devDef.Name;
                       devInfo.DisplayName = this._ResourceProvider.GetString(devDef.Name);
                       devInfo.DeviceTypeCode = Convert.ToInt32(devDef.DeviceTypeCode);
                       deviceInformations.Add(devInfo);
                   }

                   if (devInfo != null)
                   {
                       // The stored version is divided by 10; for example, 65 becomes 6.5. A
                       // repeated version is collapsed by AddVersion.
                       Double firmwareRev = (Convert.ToDouble(def.Version)) / 10;
                       devInfo.AddVersion(firmwareRev);
                   }
               }
               catch (Exception)
               {
                   
               }
           }
           //add the technology device set in the desired order
           foreach (DeviceInfo devInfo in deviceInformations.OrderBy(di => di.DisplayName))
           {
               // Ordering by DisplayName follows the localized names, so the order can change with
               // the language.
               SimulationDeviceCollection.Add(devInfo);
           }
           //try set the 9z. basic flow, else the first device the registry offers
           Device = SimulationDeviceCollection.Contains("2400Analog") ? SimulationDeviceCollection["2400Analog"] : SimulationDeviceCollection.FirstOrDefault();
        }

        /// <summary>
        /// Picks the largest version, starting from 0. For versions [6.5, 7.0, 6.8] it sets 7.0; a
        /// device with no versions gets 0. Setting Version reloads the feature list.
        /// </summary>
        public void InitializeVersion()
        {
            if (Device != null)
            {
                Double maxVersion = 0;
                foreach (double version in Device.Versions)
                {
                    Double ver = version;
                    if (maxVersion < ver)
                    {
                        maxVersion = ver;                       
                    }
                }
                Version = maxVersion;
            }
        }

        public void FeatureSupport()
        {
            // Called from the constructor before any device may be found; then DeviceTypecode and
            // Version are both 0.
            FeatureKeyItemList = FeatureKeyItemList.GetFeatureKeyItemsList(DeviceTypecode, Version);
        }

        private void OptionBoard()
        {
            // Fixed set of three group codes, rebuilt on each call.
            _OptionBoardFeatureGroup = new List<string>();
            _OptionBoardFeatureGroup.Add("9");
            _OptionBoardFeatureGroup.Add("14");
            _OptionBoardFeatureGroup.Add("15");
        }

        #endregion

        #region Command Invokers

        public void Connect()
        {
            // Device must be non-null here, or reading DeviceTypeCode throws a
            // NullReferenceException. VERSION comes from SelectedDeviceVersion, not from the
            // Version property.
            NamedProperties namedProperties = new NamedProperties();
            namedProperties["CONNECTION_TYPE"] = "galravio.simulation";
            namedProperties["DEVICE_TYPE_CODE"] = Device.DeviceTypeCode;
            namedProperties["ADDRESS"] = Address;
            // The address is read before the increment, so each Connect in the process sends a
            // different address.
            SimulationViewModel.Address++;
            namedProperties["VERSION"] = SelectedDeviceVersion;
            namedProperties["PORT"] = "SIMULATION";
            namedProperties["FEATURE_KEY"] = FeatureKey;
            namedProperties["VENDOR"] = "31";
            // Only SelectedFlowType 1 gives "True"; 0 or any other value gives "False".
            namedProperties["EnableGasStdVolCalcs"] = SelectedFlowType == 1 ? "True" : "False";
            namedProperties["Tag_Str8"] = this._DeviceTag;
            this.ConnectDevice(namedProperties);
        }

        #endregion

        #region Helper Methods

        #endregion

        #region ConnectionModel Support

        /// <summary>
        /// Culture changes have no effect here; display names keep the language they were loaded
        /// in.
        /// </summary>
        public void OnCultureChanged(string culture)
        {
        }
        #endregion 

    }
}
