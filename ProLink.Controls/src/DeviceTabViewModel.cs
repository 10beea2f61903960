/*
 * Builds the display data for one device's tab from an IDeviceContext: a caption made of tag and
 * name, a small device image taken from the device configuration, and a connection status word
 * with a matching status image. Context must be assigned before Initilize is called, because every
 * value comes from Context.Device. The properties are plain auto-properties that raise no change
 * notifications, so they are read after Initilize has run. An image that fails to load is logged
 * and leaves its property unchanged.
 */
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.Core.Util;
using System.Windows.Media;
using System.Collections.Generic;
using NLog;

namespace ProLink.Controls
{
    /// <summary>
    /// Device tab and configuration model
    /// </summary>
    public class DeviceTabViewModel
    {
        #region Constructor
        public DeviceTabViewModel()
        {

        }
        #endregion

        #region Members
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        #endregion

        #region Properties

        public IDeviceContext Context
        {
            get;
            set;
        }


        public ImageSource Icon
        {
            get;
            set;
        }


        public string DeviceTag
        {
            get;
            set;
        }


        public string ConnectionStatus
        {
            get;
            set;
        }

        public ImageSource StausIcon
        {
            get;
            set;
        }
        #endregion
        #region Methods
        public void Initilize()
        {
            // Joins the identity tag and the device name with " - ", so tag FT101 and name Meter
            // give "FT101 - Meter". The cast throws if Context.Device is not a
            // ProLink.Core.Device.
            DeviceTag = ((ProLink.Core.Device)Context.Device).Identity.DeviceTag + " - " + Context.Device.DeviceName;
            Section _deviceSection = ((ProLink.Core.Configuration.Configuration)Context.Device.DeviceConfiguration).GetSection("deviceInformationSection");

            if (_deviceSection != null)
            {

                // If the section is missing or the element has another type, the icon step is
                // skipped and Icon keeps its earlier value.
                DeviceInformationDefinition _deviceInformation = _deviceSection.GetElement("DeviceInformation") as DeviceInformationDefinition;

                if (_deviceInformation != null)
                {
                    try
                    {
                        Icon = ImagePathConverter(ProLinkPath.GetAbsoultePath(_deviceInformation.SmallImagePath));
                    }
                    catch (System.Exception ex)
                    {
                       
                        log.Error("Exception Captured", ex);
                    }
                }

            }
          
            // The connection type becomes Connected, Offline, Simulated or an empty string. The
            // dictionary below has no key for the empty string, so the lookup throws
            // KeyNotFoundException, which is logged and leaves StausIcon unset.
            ConnectionStatus = LoadComboBoxData(((ProLink.Core.Device)Context.Device).Identity.ConnectionType);
            Dictionary<string,string> _connectStatusDict = new Dictionary<string,string>();
            _connectStatusDict.Add("Connected","Images\\Button_C2PD.png");
            _connectStatusDict.Add("Offline","Images\\Button_UOLC.png");
            _connectStatusDict.Add("Simulated","Images\\Button_SD.png");
     
            try
            {
                    StausIcon = ImagePathConverter(_connectStatusDict[ConnectionStatus]);
              }catch(System.Exception ex)
                {
                    log.Error("Exception Captured", ex);
                }
            
          }


        /// <summary>
        /// Paths go straight to ImageSourceConverter, and conversion errors are not caught here, so
        /// callers wrap this call in try blocks.
        /// </summary>
        private ImageSource ImagePathConverter(string filePath)
        {
            System.Windows.Media.ImageSourceConverter c = new
            System.Windows.Media.ImageSourceConverter();
            return (System.Windows.Media.ImageSource)c.ConvertFrom(filePath);

        }

        /// <summary>
        /// Maps by exact, case-sensitive comparison. The five listed types give Connected, the
        /// offline database type gives Offline and the simulation type gives Simulated. Anything
        /// else, null included, returns string.Empty.
        /// </summary>
        private string LoadComboBoxData(string connectionStatus)
        {
            string _status = string.Empty;
            if (connectionStatus== "galravio.modbus.serial.rtu" || 
                connectionStatus== "galravio.modbus.serial.ascii" ||
                connectionStatus== "galravio.hart.serial.bel202" ||
                connectionStatus== "galravio.hart.serial.rs485" ||
                connectionStatus == "galravio.modbus.serial.tcp")
            {
            _status="Connected";
            }  
            
            else if(connectionStatus=="galravio.offline.database")      
            {               
                _status="Offline";      
            }           
            
            else if (connectionStatus == "galravio.simulation")       
            {              
                _status="Simulated";   
            }          
            return _status;        
        } 
        #endregion
    }
}
