using System;
using System.Linq;
using System.IO;
using ProLink.Core.Util;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Builds Modbus read request messages.
    /// </summary>
    public class ModbusReadRequestMessageBuilder : IModbusMessageBuilder
    {
        /// <summary>
        /// Builds a modbus RTU frame for request to read.
        /// </summary>
        /// <param name="frame">the fame that will be used to create request byte array</param>
        /// <returns>Byte array representing the request</returns>
        public byte[] BuildMessage(ModbusFrame frame)
        {
            Guard.ArgumentNotNull(frame, "frame");

            MemoryStream stream = new MemoryStream();
            stream.WriteByte(frame.SlaveAddress);
            stream.WriteByte(frame.FunctionCode);
            // Address and quantity are written high byte first, as Modbus requires.
            stream.WriteByte((byte)(frame.Address >> 8));
            stream.WriteByte((byte)(frame.Address & 0xFF));

            stream.WriteByte((byte)(frame.Quantity >> 8));
            stream.WriteByte((byte)(frame.Quantity & 0xFF));

            // The CRC covers the six header bytes only, so it must be computed before it is
            // appended.
            int crc = ModbusHelper.ModbusComputeRTUCRC(stream.ToArray(), 0, (int)stream.Length);
            crc &= 0xFFFF;

            // The CRC goes out high byte first; the receiver reads it back with the same byte
            // order, so both sides must change together.
            stream.WriteByte((byte)(crc >> 8));
            stream.WriteByte((byte)(crc & 0xFF));

            return stream.ToArray();
        }
    }
}
