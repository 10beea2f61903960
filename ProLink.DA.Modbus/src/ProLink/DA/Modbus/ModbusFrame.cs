using System;
using System.Collections.Generic;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// One Modbus PDU with its slave address: the request the frame builders fill and the message
    /// builders serialise, or the response the parser and the channels' frame parsers fill.
    /// Address is the zero-based register or coil address sent on the line.
    /// </summary>
    public class ModbusFrame
    {
        public byte SlaveAddress { get; set; }
        public byte FunctionCode { get; set; }
        public short Address { get; set; }
        public short Quantity { get; set; }
        /// <summary>Number of data bytes that follow (the byte count of a response).</summary>
        public int DataCount { get; set; }
        public byte[] Data { get; set; }
        public int CheckSum { get; set; }
        /// <summary>Exception code of an error response (function code with bit 7 set).</summary>
        public byte ErrorCode { get; set; }
        public bool IsErrorFrame { get; set; }
    }

    /// <summary>
    /// The Modbus function codes.
    /// </summary>
    public enum ModbusFunction : byte
    {
        ReadCoilStatus = 0x01,
        ReadInputStatus = 0x02,
        ReadHoldingRegisters = 0x03,
        ReadInputRegisters = 0x04,
        ForceSingleCoil = 0x05,
        PresetSingleRegister = 0x06,
        ForceMultipleCoils = 0x0F,
        PresetMultipleRegisters = 0x10,
    }

    /// <summary>
    /// Where a data item lives in the slave: its table decides the read function code.
    /// </summary>
    public enum LocationType
    {
        HoldingRegister,
        InputRegister,
        Coil,
        InputBit,
    }

    /// <summary>
    /// What one step of a channel's frame parser reached.
    /// </summary>
    public enum FrameProcessStatus
    {
        /// <summary>No step taken; the TCP parser returns it for a frame it can't parse.</summary>
        None = 0,
        /// <summary>A field was taken; parsing goes on with the next one.</summary>
        More,
        /// <summary>The next field has not arrived yet.</summary>
        NotEnoughData,
        /// <summary>The frame failed its checksum or named an unknown function.</summary>
        Error,
        /// <summary>A whole frame has been received.</summary>
        Completed,
    }

    /// <summary>
    /// The field of a response frame the parser is waiting for.
    /// </summary>
    public enum ModbusFrameState
    {
        None,
        Delimiter,
        Identifier,
        Protocol,
        MessageLength,
        SlaveAddress,
        FunctionCode,
        Address,
        RegisterCount,
        ByteCount,
        DataCount,
        Exception,
        Data,
        CheckByte,
        CRLF,
        Ready,
        Error,
    }

    /// <summary>
    /// The state of the request a channel's worker thread is serving.
    /// </summary>
    public enum ModbusMasterRequestState
    {
        None,
        Ready,
        Send,
        Receive,
        Retry,
        Completed,
    }

    /// <summary>
    /// The order of the fields of a response frame: the generic patterns lead up to the function
    /// code, and the function code gives the fields after it (an exception response, function
    /// code with bit 7 set, carries one exception byte).
    /// </summary>
    public static class ModbusFrameStateMap
    {
        public const int GENERIC_RTU_START_PATTERN = 0x100;
        public const int GENERIC_ASCII_START_PATTERN = 0x101;
        public const int GENERIC_ASCII_END_PATTERN = 0x102;
        public const int GENERIC_TCP_PATTERN = 0x103;

        private static readonly Dictionary<int, ModbusFrameState[]> Patterns = new Dictionary<int, ModbusFrameState[]>
        {
            { GENERIC_RTU_START_PATTERN, new[] { ModbusFrameState.SlaveAddress, ModbusFrameState.FunctionCode } },
            { GENERIC_ASCII_START_PATTERN, new[] { ModbusFrameState.Delimiter, ModbusFrameState.SlaveAddress, ModbusFrameState.FunctionCode } },
            { GENERIC_ASCII_END_PATTERN, new[] { ModbusFrameState.CRLF } },
            { GENERIC_TCP_PATTERN, new[] { ModbusFrameState.Identifier, ModbusFrameState.Protocol, ModbusFrameState.MessageLength, ModbusFrameState.SlaveAddress, ModbusFrameState.FunctionCode } },
        };

        private static readonly ModbusFrameState[] ReadResponse = { ModbusFrameState.ByteCount, ModbusFrameState.Data, ModbusFrameState.CheckByte };
        private static readonly ModbusFrameState[] SingleWriteResponse = { ModbusFrameState.Address, ModbusFrameState.Data, ModbusFrameState.CheckByte };
        private static readonly ModbusFrameState[] MultipleWriteResponse = { ModbusFrameState.Address, ModbusFrameState.RegisterCount, ModbusFrameState.CheckByte };
        private static readonly ModbusFrameState[] ExceptionResponse = { ModbusFrameState.Exception, ModbusFrameState.Data, ModbusFrameState.CheckByte };

        /// <summary>
        /// The fields for a pattern or a function code; NotImplementedException for a function
        /// code no pattern covers.
        /// </summary>
        public static IEnumerator<ModbusFrameState> GetEnumerator(int patternOrFunctionCode)
        {
            ModbusFrameState[] states;
            if (!Patterns.TryGetValue(patternOrFunctionCode, out states))
            {
                states = GetFunctionPattern(patternOrFunctionCode);
            }
            return ((IEnumerable<ModbusFrameState>)states).GetEnumerator();
        }

        private static ModbusFrameState[] GetFunctionPattern(int functionCode)
        {
            if ((functionCode & 0x80) == 0x80 && functionCode < 0x100)
            {
                return ExceptionResponse;
            }
            switch ((ModbusFunction)functionCode)
            {
                case ModbusFunction.ReadCoilStatus:
                case ModbusFunction.ReadInputStatus:
                case ModbusFunction.ReadHoldingRegisters:
                case ModbusFunction.ReadInputRegisters:
                    return ReadResponse;
                case ModbusFunction.ForceSingleCoil:
                case ModbusFunction.PresetSingleRegister:
                    return SingleWriteResponse;
                case ModbusFunction.ForceMultipleCoils:
                case ModbusFunction.PresetMultipleRegisters:
                    return MultipleWriteResponse;
            }
            throw new NotImplementedException(string.Format("Modbus function {0} has no response pattern", functionCode));
        }
    }
}
