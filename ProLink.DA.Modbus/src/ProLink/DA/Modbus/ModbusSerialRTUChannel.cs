/*
 * Decodes a Modbus RTU response one field per call, as a resumable state machine over the
 * inherited receive buffer. Each call to ProcessIncomingData handles the current m_FrameState: it
 * reads from m_DataBuffer at m_ProcessCursorPosition into m_ResponseFrame, then takes the next
 * state from m_FrameEnum. The state sequence starts from a generic start pattern and is replaced
 * by a sequence for the function code once that byte is read. A step that lacks bytes returns
 * NotEnoughData; More asks for another call; the check-byte step ends with Completed or Error.
 * Construction sets RTU mode, and Initialize fixes the port at 8 data bits.
 */
using System;
using ProLink.DA.Modbus;
using ProLink.Core;
using Ninject;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Implements the modbus serial RTU protocol of the Modbus protocol.
    /// </summary>
    public class ModbusSerialRTUChannel : ModbusSerialChannelMaster
    {
        /// <summary>
        /// Shared by all instances; used here only to report a function code the state map rejects.
        /// </summary>
        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Creates an instance of a ModbusSerialRTUProtocol based on the settings specified in the passed configuration element.
        /// </summary>
        /// <param name="connectionProperties">Configuration element that defines the ModbusMaster.</param>
        [Inject]
        public ModbusSerialRTUChannel(NamedProperties connectionProperties) : base(connectionProperties)
        {
            // Marks the channel as RTU; the connection properties themselves go to the base
            // constructor.
            m_TransmissionMode = ModbusTransmissionMode.RTU;
        }

        /// <summary>
        /// Performs any protocol-specific pre-processing that is required prior to sending a request.
        /// </summary>
        /// <param name="query">the query that will be pre-processed and then sent.</param>
        protected override void PreProcessRequest(ChannelQuery query)
        {

        }

        /// <summary>
        /// Performs any protocol-specific initialization that is required when the protocol is initilized.
        /// </summary>
        protected override void Initialize()
        {
            // RTU frames use 8-bit bytes, so the port is set to 8 data bits here, replacing any
            // value set earlier.
            m_SerialPort.DataBits = 8;
        }

        /// <summary>
        /// Processes data received by the modbus channel.
        /// </summary>
        /// <returns>The completion status of the processing operation.</returns>
        protected override FrameProcessStatus ProcessIncomingData()
        {
            // Each call handles one state. Every branch that lacks bytes returns NotEnoughData and
            // leaves both cursor and state unchanged, so the same step runs again on the next
            // call.
            switch (m_FrameState)
            {
                case ModbusFrameState.None:
                    // A new frame starts from the generic RTU start pattern. No bytes are read
                    // here, and More asks the caller for another call to run the first real state.
                    m_FrameEnum = ModbusFrameStateMap.GetEnumerator(ModbusFrameStateMap.GENERIC_RTU_START_PATTERN);

                    m_FrameEnum.MoveNext();
                    m_FrameState = m_FrameEnum.Current;
                    return FrameProcessStatus.More;

                case ModbusFrameState.SlaveAddress:
                    if (HasRequiredData(1))
                    {
                        // The slave address position is kept as the frame start, because the CRC
                        // step covers every byte from here up to the check bytes.
                        m_FrameStart = m_ProcessCursorPosition;
                        m_ResponseFrame.SlaveAddress = m_DataBuffer[m_ProcessCursorPosition++];

                        m_FrameEnum.MoveNext();
                        m_FrameState = m_FrameEnum.Current;

                        return FrameProcessStatus.More;
                    }
                    else
                    {
                        return FrameProcessStatus.NotEnoughData;
                    }

                case ModbusFrameState.FunctionCode:
                    if (HasRequiredData(1))
                    {
                        byte functionCode = m_DataBuffer[m_ProcessCursorPosition];
                        m_ResponseFrame.FunctionCode = functionCode;
                        m_ProcessCursorPosition++;

                        try
                        {
                            // From here on the state sequence comes from the function code. If the
                            // map throws NotImplementedException for this code, it is logged and
                            // the frame ends with Error, with the function code byte already
                            // consumed.
                            m_FrameEnum = ModbusFrameStateMap.GetEnumerator(functionCode);
                        }
                        catch (NotImplementedException ex)
                        {
                            log.Error("Invalid modbus function code " + ex.Message);

                            return FrameProcessStatus.Error;
                        }

                        // The single-write functions carry a two-byte value with no byte-count
                        // field, as the write builder shows for requests, so DataCount is preset
                        // to 2 for the Data state to use.
                        if (m_ResponseFrame.FunctionCode == (byte)ModbusFunction.ForceSingleCoil || m_ResponseFrame.FunctionCode == (byte)ModbusFunction.PresetSingleRegister)
                        {
                            m_ResponseFrame.DataCount = 2;
                        }

                        m_FrameEnum.MoveNext();
                        m_FrameState = m_FrameEnum.Current;

                        return FrameProcessStatus.More;
                    }
                    else
                    {
                        return FrameProcessStatus.NotEnoughData;
                    }

                case ModbusFrameState.Address:
                    if (HasRequiredData(2))
                    {
                        // Two buffer bytes become the address; the cast to short makes values of
                        // 0x8000 and above negative.
                        m_ResponseFrame.Address = (short)ModbusHelper.ConvertRtuToInt(m_DataBuffer, m_ProcessCursorPosition, 2);
                        m_ProcessCursorPosition += 2;

                        m_FrameEnum.MoveNext();
                        m_FrameState = m_FrameEnum.Current;

                        return FrameProcessStatus.More;
                    }
                    else
                    {
                        return FrameProcessStatus.NotEnoughData;
                    }

                case ModbusFrameState.RegisterCount:
                    if (HasRequiredData(2))
                    {
                        m_ResponseFrame.Quantity = (short)ModbusHelper.ConvertRtuToInt(m_DataBuffer, m_ProcessCursorPosition, 2);
                        m_ProcessCursorPosition += 2;

                        m_FrameEnum.MoveNext();
                        m_FrameState = m_FrameEnum.Current;

                        return FrameProcessStatus.More;
                    }
                    else
                    {
                        return FrameProcessStatus.NotEnoughData;
                    }

                // Sets a one-byte data count and flags an error frame, but does not move the
                // cursor past the exception byte here.
                case ModbusFrameState.Exception:
                    if (HasRequiredData(1))
                    {
                        m_ResponseFrame.DataCount = 1;
                        m_ResponseFrame.IsErrorFrame = true;

                        m_FrameEnum.MoveNext();
                        m_FrameState = m_FrameEnum.Current;

                        return FrameProcessStatus.More;
                    }
                    else
                    {
                        return FrameProcessStatus.NotEnoughData;
                    }

                case ModbusFrameState.DataCount:
                    if (!HasRequiredData(1))
                    {
                        return FrameProcessStatus.NotEnoughData;
                    }

                    break;

                case ModbusFrameState.ByteCount:
                    if (HasRequiredData(1))
                    {
                        // The byte count read here sets how many bytes the Data state waits for; a
                        // value of 4 makes Data require four more bytes.
                        m_ResponseFrame.DataCount = m_DataBuffer[m_ProcessCursorPosition];
                        m_ProcessCursorPosition++;

                        m_FrameEnum.MoveNext();
                        m_FrameState = m_FrameEnum.Current;

                        return FrameProcessStatus.More;
                    }
                    else
                    {
                        return FrameProcessStatus.NotEnoughData;
                    }                    

                case ModbusFrameState.Data:
                    if (HasRequiredData(m_ResponseFrame.DataCount))
                    {
                        // Data bytes are only stepped over, not copied into the frame; they stay
                        // in m_DataBuffer between m_FrameStart and the cursor.
                        m_ProcessCursorPosition += m_ResponseFrame.DataCount;

                        m_FrameEnum.MoveNext();
                        m_FrameState = m_FrameEnum.Current;

                        return FrameProcessStatus.More;
                    }
                    else
                    {
                        return FrameProcessStatus.NotEnoughData;
                    }

                case ModbusFrameState.CheckByte:
                    if (HasRequiredData(2))
                    {
                        // The CRC spans m_FrameStart up to the cursor, which is every byte before
                        // the check bytes. For slave, function, byte count 4 and four data bytes,
                        // that is 7 bytes, and the check bytes sit at offsets 7 and 8 from the
                        // frame start.
                        int calcCrc = ModbusHelper.ModbusComputeRTUCRC(
                            m_DataBuffer,
                            m_FrameStart,
                            m_ProcessCursorPosition - m_FrameStart);

                        m_ResponseFrame.CheckSum =
                            ModbusHelper.ConvertRtuToInt(m_DataBuffer, m_ProcessCursorPosition, 2);
                        m_ProcessCursorPosition += 2;

                        // A mismatch sets the Error state and returns Error; a match sets Ready
                        // and returns Completed, with the cursor just past the frame.
                        if (calcCrc != m_ResponseFrame.CheckSum)
                        {
                            m_FrameState = ModbusFrameState.Error;
                            return FrameProcessStatus.Error;
                        }

                        m_FrameState = ModbusFrameState.Ready;
                        return FrameProcessStatus.Completed;
                    }
                    else
                    {
                        return FrameProcessStatus.NotEnoughData;
                    }
            }

            // States without a case above, such as Ready and Error, reach this line and throw.
            throw new Exception();
        }

        /// <summary>
        /// Performs a protocol-specific check to determine if the specified query is valid.
        /// </summary>
        /// <param name="query">the query to check for validity.</param>
        /// <returns>Returns true is the query is valid, otherwise false.</returns>
        protected override bool IsValidRequest(ChannelQuery query)
        {
            // Every query is accepted; no RTU-specific checks are made.
            return true;
        }
    }
}
