/*
 * Serializes a write-request frame into RTU bytes: slave address, function code, big-endian start
 * address, a body chosen by function code, then a CRC over all preceding bytes.
 */
using System;
using System.Linq;
using System.IO;
using ProLink.Core.Util;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Builds Modbus write request messages.
    /// </summary>
    public class ModbusWriteRequestMessageBuilder : IModbusMessageBuilder
    {
        /// <summary>
        /// Builds a modbus RTU frame for request to write.
        /// </summary>
        /// <param name="frame">the fame that will be used to create request byte array</param>
        /// <returns>Byte array representing the request</returns>
        public byte[] BuildMessage(ModbusFrame frame)
        {
            Guard.ArgumentNotNull(frame, "frame");

            MemoryStream stream = new MemoryStream();
            stream.WriteByte(frame.SlaveAddress);
            stream.WriteByte(frame.FunctionCode);
            stream.WriteByte((byte)(frame.Address >> 8));
            stream.WriteByte((byte)(frame.Address & 0xFF));

            // Only the four write functions below get a body; any other code, read codes included,
            // throws before a CRC is computed.
            switch (frame.FunctionCode)
            {
                case ((byte)ModbusFunction.ForceSingleCoil):
                case ((byte)ModbusFunction.PresetSingleRegister):
                    // Single writes copy Data as it is, with no quantity or byte count, so Data
                    // must already hold the value bytes in wire order.
                    stream.Write(frame.Data, 0, frame.Data.Length);
                    break;
                case ((byte)ModbusFunction.ForceMultipleCoils):
                case ((byte)ModbusFunction.PresetMultipleRegisters):
                    // Multiple writes add the quantity and a one-byte length of Data. Two
                    // registers with 4 data bytes give 1+1+2+2+1+4+2 = 13 bytes in total.
                    stream.WriteByte((byte)(frame.Quantity >> 8));
                    stream.WriteByte((byte)(frame.Quantity & 0xFF));
                    stream.WriteByte((byte)frame.Data.Length);
                    stream.Write(frame.Data, 0, frame.Data.Length);
                    break;
                default:
                    throw new NotImplementedException(String.Format("Modbus function {0} code not implemented", frame.FunctionCode));
            }

            // The CRC covers every byte written so far, is cut to 16 bits, and is appended high
            // byte first.
            int crc = ModbusHelper.ModbusComputeRTUCRC(stream.ToArray(), 0, (int)stream.Length);
            crc &= 0xFFFF;

            stream.WriteByte((byte)(crc >> 8));
            stream.WriteByte((byte)(crc & 0xFF));

            return stream.ToArray();
        }
    }
}
