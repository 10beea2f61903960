using System;
using ProLink.Core.Configuration;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// A register map: the data item definitions of one device, found by name or by address.
    /// </summary>
    public interface IModbusDeviceConfiguration : IConfiguration
    {
        void Initialize();
        ModbusDataItemDefinition GetDataItemDefinition(string name);
        ModbusDataItemDefinition GetDataItemDefinition(int address, String locationType);
        ModbusDataItemDefinition GetDataItemDefinition(int address, LocationType locationType);
        ModbusDataItemDefinition GetDataItemDefinitionAddress(int address);
    }
}
