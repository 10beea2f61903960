using System.IO;
using System.Linq;
using ProLink.Core.Util;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Serialises a request frame into the bytes of an RTU message (CRC included); the channels
    /// rewrap it for ASCII and TCP.
    /// </summary>
    public interface IModbusMessageBuilder
    {
        byte[] BuildMessage(ModbusFrame frame);
    }

    /// <summary>
    /// Parses the bytes of a response message into a frame.
    /// </summary>
    public interface IModbusMessageParser
    {
        ModbusFrame Parse(byte[] buffer);
        ModbusFrame Parse(byte[] buffer, int address);
    }

    /// <summary>
    /// Makes the read request for one item or for a run of items at ascending addresses.
    /// </summary>
    public interface IModbusReadRequestFrameBuilder
    {
        ModbusFrame BuildFrame(int slaveAddress, ModbusItem item);
        ModbusFrame BuildFrame(int slaveAddress, ModbusItemCollection items);
    }

    /// <summary>
    /// Makes the write request for one item and its value.
    /// </summary>
    public interface IModbusWriteRequestFrameBuilder
    {
        ModbusFrame BuildFrame(short slaveAddress, ModbusItemValue item);
    }

    /// <summary>
    /// Read requests: the item's location picks the function (holding registers 0x03, input
    /// registers 0x04, coils 0x01, input bits 0x02). Register map addresses count from 1, the
    /// line from 0, and an item of Length bytes spans Length / 2 registers.
    /// </summary>
    public class ModbusReadRequestFrameBuilder : IModbusReadRequestFrameBuilder
    {
        private readonly IModbusDataSource m_DataSource;

        public ModbusReadRequestFrameBuilder(IModbusDataSource dataSource)
        {
            m_DataSource = dataSource;
        }

        public ModbusFrame BuildFrame(int slaveAddress, ModbusItem item)
        {
            Guard.ArgumentNotNull(item, "item");
            return BuildFrame(slaveAddress, new ModbusItemCollection { item });
        }

        public ModbusFrame BuildFrame(int slaveAddress, ModbusItemCollection items)
        {
            Guard.CollectionNotNullOrEmpty(items, "items");
            ModbusDataItemDefinition first = items[0].Tag;
            bool bits = first.LocationType == LocationType.Coil || first.LocationType == LocationType.InputBit;
            return new ModbusFrame
            {
                SlaveAddress = (byte)slaveAddress,
                FunctionCode = (byte)ReadFunction(first.LocationType),
                Address = (short)(first.Address - 1),
                Quantity = (short)(bits ? items.Count : items.Sum(i => i.Tag.Length / 2)),
            };
        }

        private static ModbusFunction ReadFunction(LocationType locationType)
        {
            switch (locationType)
            {
                case LocationType.InputRegister:
                    return ModbusFunction.ReadInputRegisters;
                case LocationType.Coil:
                    return ModbusFunction.ReadCoilStatus;
                case LocationType.InputBit:
                    return ModbusFunction.ReadInputStatus;
                default:
                    return ModbusFunction.ReadHoldingRegisters;
            }
        }
    }

    /// <summary>
    /// Write requests: the item's host-to-device converter gives the data; a coil is forced with
    /// 0x05, registers are preset with 0x10.
    /// </summary>
    public class ModbusWriteRequestFrameBuilder : IModbusWriteRequestFrameBuilder
    {
        private readonly IModbusDataSource m_DataSource;

        public ModbusWriteRequestFrameBuilder(IModbusDataSource dataSource)
        {
            m_DataSource = dataSource;
        }

        public ModbusFrame BuildFrame(short slaveAddress, ModbusItemValue item)
        {
            Guard.ArgumentNotNull(item, "item");
            MemoryStream stream = new MemoryStream();
            m_DataSource.GetHostToDeviceConvertor(item.Tag.HostToDeviceConverter).Convert(item, ref stream);
            byte[] data = stream.ToArray();
            bool coil = item.Tag.LocationType == LocationType.Coil;
            return new ModbusFrame
            {
                SlaveAddress = (byte)slaveAddress,
                FunctionCode = (byte)(coil ? ModbusFunction.ForceSingleCoil : ModbusFunction.PresetMultipleRegisters),
                Address = (short)(item.Tag.Address - 1),
                Quantity = (short)(coil ? 1 : data.Length / 2),
                Data = data,
                DataCount = data.Length,
            };
        }
    }
}
