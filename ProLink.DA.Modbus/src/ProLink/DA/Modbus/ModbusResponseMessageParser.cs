using System;
using System.IO;
using System.Linq;
using ProLink.Core.Util;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Parses Modbus response messages.
    /// </summary>
    public class ModbusResponseMessageParser : IModbusMessageParser
    {
        /// <summary>
        /// Parses the buffer as a modbus RTU response string and builds a ModbusFrame
        /// </summary>
        /// <param name="buffer">The buffer contains response stream</param>
        /// <returns>Returns a ModbusFrame from the incoming byte steams</returns>
        public ModbusFrame Parse(byte[] buffer)
        {
            Guard.ArgumentNotNull(buffer, "buffer");

            ModbusFrame frame = new ModbusFrame();
            MemoryStream stream = new MemoryStream(buffer);

            // ReadByte returns -1 at the end of the stream, which the cast turns into 0xFF, so a
            // short buffer does not throw.
            frame.SlaveAddress = (byte)stream.ReadByte();
            frame.FunctionCode = (byte)stream.ReadByte();

            // A set high bit marks an exception response, whose only payload is the error code.
            if ((frame.FunctionCode & 0x80) == 0x80)
            {
                // Exception code
                frame.ErrorCode = (byte)stream.ReadByte();
                frame.IsErrorFrame = true;
            }
            else
            {
                // Get value from modbus data count
                frame.DataCount = (byte)stream.ReadByte();
                // DataCount comes from the buffer; if fewer bytes remain, Read fills only part of
                // Data and the rest stays zero.
                frame.Data = new byte[frame.DataCount];                

                // Get Modbus data
                stream.Read(frame.Data, 0, frame.DataCount);
            }

            return frame;
        }

        /// <summary>
        /// Parses the buffer as a modbus RTU response string and builds a ModbusFrame
        /// </summary>
        /// <param name="buffer">The data buffer that contains current frame</param>
        /// <param name="address">The address of the register</param>
        /// <returns>The collected modbus frame</returns>
        public ModbusFrame Parse(byte[] buffer, int address)
        {
            Guard.ArgumentNotNull(buffer, "buffer");

            ModbusFrame frame = new ModbusFrame();
            MemoryStream stream = new MemoryStream(buffer);

            // This overload expects the buffer to start at the function code; the slave address is
            // taken from the argument and cut to one byte.
            frame.SlaveAddress = (byte)address;
            frame.FunctionCode = (byte)stream.ReadByte();

            if ((frame.FunctionCode & 0x80) == 0x80)
            {
                frame.ErrorCode = (byte)stream.ReadByte();
                frame.IsErrorFrame = true;
            }
            else
            {
                frame.DataCount = (byte)stream.ReadByte();
                frame.Data = new byte[frame.DataCount];

                stream.Read(frame.Data, 0, frame.DataCount);
            }

            return frame;
        }
    }
}
