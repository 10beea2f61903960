using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Util;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Holds the item definitions of one device configuration file and finds them by name or by
    /// Modbus address.
    /// </summary>
    public class ModbusDeviceConfiguration : ProLink.Core.Configuration.Configuration, IModbusDeviceConfiguration
    {
        #region Public Properties

        /// <summary>
        /// To get and set the path of the configuration.
        /// </summary>
        public string ConfigurationPath
        {
            get;
            set;
        }
        #endregion

        #region Private Member

        /// <summary>
        /// Instance of Logger class to be used for logging
        /// </summary>
        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        // section containing data items
        private Section dataItemSection;

        /// <summary>
        /// Coils and input bits are treated as one family when matching by address.
        /// </summary>
        private readonly List<LocationType> CoilTypes = new List<LocationType>
                                                                     {
                                                                         LocationType.Coil,
                                                                         LocationType.InputBit
                                                                     };

        /// <summary>
        /// Holding and input registers are treated as one family, so a lookup by address does not
        /// tell them apart.
        /// </summary>
        private readonly List<LocationType> RegisterTypes = new List<LocationType>
                                                                         {
                                                                             LocationType.HoldingRegister,
                                                                             LocationType.InputRegister
                                                                         };
        #endregion

        #region Constructor
        public ModbusDeviceConfiguration()
        {
        }

        public ModbusDeviceConfiguration(string configurationPath)
        {
            ConfigurationPath = configurationPath;
        }
        #endregion

        #region Public Method
        /// <summary>
        /// To Initialize the configuration.
        /// </summary>
        public override void Initialize()
        {
            // Lookups return null until this has run, because every lookup first checks
            // dataItemSection.
            dataItemSection = GetSection("dataItemSection");
        }
        /// <summary>
        /// To load the configuration.
        /// </summary>
        /// <param name="path">The Configuration path</param>
        /// <returns>true if the configuration is loaded successfully else return false</returns>
        public override bool Load(string path)
        {
            // The path is stored before loading so that ConfigurationPath matches the file last
            // asked for, even if the load fails.
            ConfigurationPath = path;
            return base.Load(ConfigurationPath);
        }
        /// <summary>
        /// To get the data item defnition
        /// </summary>
        /// <param name="name">The name</param>
        /// <returns>The data item defnition matching with the name or null for wrong name</returns>
        public ModbusDataItemDefinition GetDataItemDefinition(string name)
        {
            // Failures are logged and come back as null, so a caller cannot tell a missing name
            // from a lookup error.
            ModbusDataItemDefinition itemDefinition = null;
            try
            {
                if (dataItemSection != null)
                {
                    itemDefinition = dataItemSection.GetElement(name) as ModbusDataItemDefinition;
                }
            }
            catch (Exception exception)
            {
                log.Error(exception);
            }
            return itemDefinition;
        }

        /// <summary>
        /// To get the data item definition
        /// </summary>
        /// <param name="address">The Address</param>
        /// <param name="locationType">The location type of the item</param>
        /// <returns>return the Data item definition</returns>
        public ModbusDataItemDefinition GetDataItemDefinition(int address, String locationType)
        {
            // Enum.Parse is outside any try, so a location name that is not a LocationType member
            // throws ArgumentException to the caller.
            return GetDataItemDefinition(address, (LocationType)Enum.Parse(typeof(LocationType), locationType));
        }

        /// <summary>
        /// To get data item definition
        /// </summary>
        /// <param name="address">The Address</param>
        /// <param name="locationType">The lication Type</param>
        /// <returns>the Data item definition</returns>
        public ModbusDataItemDefinition GetDataItemDefinition(int address, LocationType locationType)
        {
            if (dataItemSection == null)
            {
                return null;
            }

            try
            {
                // The first child in section order wins, so if two items share an address and
                // family, the later one can never be found this way.
                foreach (var childrenList in dataItemSection.Children.OfType<ModbusDataItemDefinition>())
                {
                    if (childrenList.Address == address)
                    {
                        // An item matches when its location type and the requested one are in the
                        // same family. For example, a request for InputRegister at an address
                        // returns a HoldingRegister item there.
                        if ((CoilTypes.Contains(childrenList.LocationType) && CoilTypes.Contains(locationType))
                            || (RegisterTypes.Contains(childrenList.LocationType) && RegisterTypes.Contains(locationType)))
                        {
                            return childrenList;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                log.Error(exception);
            }
            return null;
        }

        /// <summary>
        /// To get the DataItemDefinition corresponding to Adderess
        /// </summary>
        /// <param name="address">The address</param>
        /// <returns>the dataItemDefinition with the address</returns>
        public ModbusDataItemDefinition GetDataItemDefinitionAddress(int address)
        {
            if (dataItemSection == null)
            {
                return null;
            }
            try
            {
                foreach (var childrenList in dataItemSection.Children.OfType<ModbusDataItemDefinition>())
                {
                    if (childrenList.Address == address)
                    {
                        // Only register items are returned; a coil or input bit at the same
                        // address is skipped.
                        if (RegisterTypes.Contains(childrenList.LocationType))
                        {
                            return childrenList;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                log.Error(exception);
            }
            return null;
        }
        #endregion
    }
}
