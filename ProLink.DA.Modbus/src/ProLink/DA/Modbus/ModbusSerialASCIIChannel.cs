/*
 * Turns outgoing Modbus RTU request frames into ASCII frames, and parses ASCII replies for the
 * serial master it extends. Before sending, PreProcessRequest rewrites the query's Data, or each
 * BulkData frame, in place as ':' plus hex characters, LRC, CR and LF. The base receive loop calls
 * ProcessIncomingData again and again over the shared m_DataBuffer. Each call handles the one
 * frame field named by the current ModbusFrameStateMap enumerator, moves m_ProcessCursorPosition
 * past it and reports More, NotEnoughData, Error or Completed. Initialize is called by the base
 * after it opens the port.
 */
using System;
using System.IO;
using System.IO.Ports;
using NLog;
using ProLink.Core;
using Ninject;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// This class implements the Modbus Serial Master Channel (ASCII transmission mode).
    /// </summary>
    public class ModbusSerialASCIIChannel  : ModbusSerialChannelMaster
    {
        /// <summary>
        /// Setting the mode here, after the base constructor, is what makes PreProcessRequest
        /// convert frames and makes the base Connect choose the ASCII timeout; the port itself is
        /// only opened later by Connect.
        /// </summary>
        [Inject]
        public ModbusSerialASCIIChannel(NamedProperties connectionProperties)
            : base(connectionProperties)
        {
            m_TransmissionMode = ModbusTransmissionMode.ASCII;
        }

        /// <summary>
        /// Rewrites each outgoing RTU frame as an ASCII frame, leaving out the last two bytes of
        /// every input frame (the RTU CRC position). Example: the 8-byte frame 01 03 00 00 00 0A
        /// plus two CRC bytes becomes ':', then "01030000000A", two LRC characters and CR LF, 17
        /// bytes in all.
        /// </summary>
        protected override void PreProcessRequest(ChannelQuery query)
        {
            // The mode has a public setter in the base, so after a switch away from ASCII, queries
            // pass through unchanged.
            if (m_TransmissionMode == ModbusTransmissionMode.ASCII)
            {
                // A single frame in Data takes precedence; otherwise BulkData must be set, and
                // each of its frames is replaced at its own index so the master sends them in the
                // same order.
                if (query.Data != null)
                {
                    byte[] asciiBytes = ModbusHelper.ConvertRtuToAscii(query.Data, 0, query.Data.Length - 2);

                    // The LRC is taken from the hex characters (the bytes their pairs stand for).
                    // The receive side checks it the same way.
                    int lrc = ModbusHelper.ModbusComputeASCIILRC(asciiBytes, 0, asciiBytes.Length) & 0xFF;

                    // Frame layout: one ':' byte, the hex text, two hex characters of LRC, then CR
                    // and LF.
                    MemoryStream ms = new MemoryStream();

                    ms.WriteByte((byte)':');

                    // Data to transmit
                    ms.Write(asciiBytes, 0, asciiBytes.Length);

                    // LRC

                    ms.Write(ModbusHelper.ConvertRtuToAscii(new byte[] { (byte)(lrc & 0xff) }, 0, 1), 0, 2);

                    //    CR LF

                    ms.WriteByte(0x0d);
                    ms.WriteByte(0x0a);

                    // The converted frame replaces Data, so the method must run once per query: a
                    // second run would wrap the ASCII text again.
                    query.Data = ms.ToArray();
                }
                else
                {
                    // Same conversion as above for each frame; BulkData must be non-null here
                    // because Data was null.
                    for (int i = 0; i < query.BulkData.Count; i ++)
                    {
                        byte[] asciiBytes = ModbusHelper.ConvertRtuToAscii(query.BulkData[i], 0,
                                                                           query.BulkData[i].Length - 2);

                        int lrc = ModbusHelper.ModbusComputeASCIILRC(asciiBytes, 0, asciiBytes.Length) & 0xFF;

                        MemoryStream ms = new MemoryStream();

                        ms.WriteByte((byte)':');

                        // Data to transmit
                        ms.Write(asciiBytes, 0, asciiBytes.Length);

                        // LRC

                        ms.Write(ModbusHelper.ConvertRtuToAscii(new byte[] { (byte)(lrc & 0xff) }, 0, 1), 0, 2);

                        //    CR LF

                        ms.WriteByte(0x0d);
                        ms.WriteByte(0x0a);

                        query.BulkData [i] = ms.ToArray();
                    }
                }
            }

        }
   
        /// <summary>
        /// Configures the serial port for ASCII transmission (7 data bits).
        /// </summary>
        protected override void Initialize()
        {
            // The base builds the port with 8 data bits and calls this only after Open succeeds,
            // so ASCII framing switches the open port to 7 data bits here.
            m_SerialPort.DataBits = 7;
        }

        /// <summary>
        /// Invoked to process any incoming data.
        /// </summary>
        /// <returns></returns>
        protected override FrameProcessStatus ProcessIncomingData()
        {

            // Each case checks that its field's characters have arrived, decodes the field from
            // m_DataBuffer at m_ProcessCursorPosition, moves the cursor past it and takes the next
            // state from the enumerator. NotEnoughData leaves cursor and state as they are, so the
            // same case runs again once more bytes are read. Every RTU byte is two hex characters
            // here, hence the "* 2" sizes.
            switch (m_FrameState)
            {
                // Send resets m_FrameState to None before every attempt, so each reply is parsed
                // from the generic ASCII start pattern; this case consumes no data.
                case ModbusFrameState.None:
                    m_FrameEnum = ModbusFrameStateMap.GetEnumerator(ModbusFrameStateMap.GENERIC_ASCII_START_PATTERN);
                    m_FrameEnum.MoveNext();
                    m_FrameState = m_FrameEnum.Current;
                    return FrameProcessStatus.More;

                // m_FrameStart marks the ':' itself; the LRC check and the base PrepareReposeData
                // both count from the character just after it.
                case ModbusFrameState.Delimiter:
                    // Check to make sure the data that has been received is sufficient (1 byte)
                    if (HasRequiredData(1))
                    {
                        // Ignore first Collon
                        m_FrameStart = m_ProcessCursorPosition;
                        m_ProcessCursorPosition += 1;
                        m_FrameEnum.MoveNext();
                        m_FrameState = m_FrameEnum.Current;
                        return FrameProcessStatus.More;
                    }
                    return FrameProcessStatus.NotEnoughData;

                // Example: the characters "11" decode to slave address 0x11 (17).
                case ModbusFrameState.SlaveAddress:

                    // Because we're transmitting coded in Hex, add 2.
                    if (HasRequiredData(1 * 2))
                    {
                        m_ResponseFrame.SlaveAddress = ModbusHelper.ConvertASCIIToByte(m_DataBuffer,
                            m_ProcessCursorPosition, 2);
                        m_ProcessCursorPosition += 2;
                        m_FrameEnum.MoveNext();
                        m_FrameState = m_FrameEnum.Current;
                        return FrameProcessStatus.More;
                    }
                    return FrameProcessStatus.NotEnoughData;

                case ModbusFrameState.FunctionCode:

                    // Check to make sure the data that has been received is sufficient (2 bytes)

                    if (HasRequiredData(1 * 2))
                    {
                        byte funcCode = ModbusHelper.ConvertASCIIToByte(m_DataBuffer,
                            m_ProcessCursorPosition, 2);

                        m_ResponseFrame.FunctionCode =  funcCode;
                        m_ProcessCursorPosition += 2;

                        // Cater for query/response nature of Modbus.
                        if (m_ResponseFrame.FunctionCode == (byte)ModbusFunction.ForceSingleCoil || m_ResponseFrame.FunctionCode == (byte)ModbusFunction.PresetSingleRegister)
                        {
                            // These two replies carry no byte count field, so DataCount is fixed
                            // at 2 for a later Data state to use.
                            m_ResponseFrame.DataCount = 2;
                        }

                        // From here the enumerator follows the pattern chosen by the decoded
                        // function code instead of the generic start pattern.
                        m_FrameEnum = ModbusFrameStateMap.GetEnumerator(funcCode);
                        m_FrameEnum.MoveNext();
                        m_FrameState = m_FrameEnum.Current;
                        return FrameProcessStatus.More;
                    }

                    return FrameProcessStatus.NotEnoughData;

                case ModbusFrameState.ByteCount:
                    if (HasRequiredData(1 *2))
                    {
                        // The count is in RTU bytes; the Data case doubles it into characters.
                        // Example: "04" means 4 data bytes, 8 hex characters.
                        m_ResponseFrame.DataCount = ModbusHelper.ConvertASCIIToByte(m_DataBuffer,
                                m_ProcessCursorPosition, 2);
                      
                        m_ProcessCursorPosition += 2;
                       
                        m_FrameEnum.MoveNext();
                        m_FrameState = m_FrameEnum.Current;
                        return FrameProcessStatus.More;
                    }
                    return FrameProcessStatus.NotEnoughData;

                case ModbusFrameState.Exception:
                    if( HasRequiredData( 1 * 2 ))
                    {
                        // Exception - Ignore subsequent data, and move to the next state
                        m_ResponseFrame.DataCount = 1; 
                        // The cursor is not moved in this case: only the presence of two
                        // characters is checked, they stay in place for the next state, and
                        // DataCount becomes 1 for any Data state that follows.
                        m_ResponseFrame.IsErrorFrame = true;
                        m_FrameEnum.MoveNext();
                        m_FrameState = m_FrameEnum.Current;
                        return FrameProcessStatus.More;
                    }
                    return FrameProcessStatus.NotEnoughData;

                case ModbusFrameState.Data:
                    // The data is skipped, not decoded; it stays in m_DataBuffer, and
                    // PrepareReposeData converts the whole frame once CRLF completes. A DataCount
                    // of 0 passes at once.
                    if (HasRequiredData(m_ResponseFrame.DataCount * 2))
                    {
                      

                        // Move the process cursor past the data
                        m_ProcessCursorPosition += (m_ResponseFrame.DataCount * 2);

                        m_FrameEnum.MoveNext();
                        m_FrameState = m_FrameEnum.Current;
                        return FrameProcessStatus.More;
                    }
                    return FrameProcessStatus.NotEnoughData;

                case ModbusFrameState.RegisterCount:

                    // Because we're transmitting coded in Hex, add 2.
                    if (HasRequiredData(2 * 2))
                    {

                        //Message receive : [CRLF="\r\n"[3A 30 30 30 30 30 30 38 34 34 "CRLF" 0D 0A]]
                      
                        m_ResponseFrame.Quantity = ModbusHelper.ConvertASCIIToByte(m_DataBuffer,
                                m_ProcessCursorPosition, 2);
                        m_ProcessCursorPosition += 2;

                        // The first pair is the high byte. Example: "000A" gives 0x00 << 8 | 0x0A
                        // = 10.
                        m_ResponseFrame.Quantity = (short)(m_ResponseFrame.Quantity << 8);

                        m_ResponseFrame.Quantity |= ModbusHelper.ConvertASCIIToByte(m_DataBuffer,
                             m_ProcessCursorPosition, 2);
                        m_ProcessCursorPosition += 2;


                        m_FrameEnum.MoveNext();
                        m_FrameState = m_FrameEnum.Current;
                        return FrameProcessStatus.More;
                    }
                    return FrameProcessStatus.NotEnoughData;

                case ModbusFrameState.Address:
                    if (HasRequiredData(2 * 2))
                    {
                        //Message receive : [CRLF="\r\n"[3A 30 30 30 30 30 30 30 30 37 37 "CRLF" 0D 0A]]
                        
                        m_ResponseFrame.Address = ModbusHelper.ConvertASCIIToByte(m_DataBuffer,
                                               m_ProcessCursorPosition, 2);
                        m_ProcessCursorPosition += 2;

                        // Same high-byte-first assembly as in RegisterCount: "006B" gives 0x6B,
                        // address 107.
                        m_ResponseFrame.Address = (short)(m_ResponseFrame.Address << 8);
                        m_ResponseFrame.Address |= ModbusHelper.ConvertASCIIToByte(m_DataBuffer,
                             m_ProcessCursorPosition, 2);
                        m_ProcessCursorPosition += 2;


                        m_FrameEnum.MoveNext();
                        m_FrameState = m_FrameEnum.Current;
                        return FrameProcessStatus.More;
                    }
                    return FrameProcessStatus.NotEnoughData;

                // Four characters are required although only the two LRC characters are consumed
                // here, so the frame's CR and LF must also be in the buffer before the LRC is
                // checked.
                case ModbusFrameState.CheckByte:

                    // Check to make sure the data that has been received is sufficient
                    if (HasRequiredData(2 * 2))
                    {
                        // Calculate the LRC
                        int lrc = ModbusHelper.ModbusComputeASCIILRC(m_DataBuffer, m_FrameStart + 1, 
                            m_ProcessCursorPosition - m_FrameStart - 1) & 0xFF;
                        // Retrieve the LRC from the data
                        m_ResponseFrame.CheckSum = (int)ModbusHelper.ConvertASCIIToByte(m_DataBuffer, m_ProcessCursorPosition, 2);

                        //Message receive : [CRLF="\r\n"[3A 30 31 30 32 30 30 30 31 46 38 "CRLF" 0D 0A]]
                        
                        m_ProcessCursorPosition += 2;
                    
                        // The LRC above covers the characters from just after ':' up to, but not
                        // including, the received LRC. Example: with ':' at 0 and the cursor at
                        // 11, it spans positions 1 to 10. The enumerator switches to the end
                        // pattern before the comparison, so a matching frame moves on to CRLF.
                        m_FrameEnum = ModbusFrameStateMap.GetEnumerator(ModbusFrameStateMap.GENERIC_ASCII_END_PATTERN);
                        m_FrameEnum.MoveNext();
                        m_FrameState = m_FrameEnum.Current;

                        // Determine if the data received was valid by comparing the calculated LRC
                        if (lrc != m_ResponseFrame.CheckSum)
                        {
                            // LRC check failed
                            m_FrameState = ModbusFrameState.Error;
                            // An Error status makes the master retry the whole request instead of
                            // waiting for more bytes.
                            return FrameProcessStatus.Error;
                        }
                        return FrameProcessStatus.More;
                    }
                    return FrameProcessStatus.NotEnoughData;

                case ModbusFrameState.CRLF:
                    
                    // Check to make sure the data that has been received is sufficient (2 bytes)
                    if (HasRequiredData(1 * 2))
                    {
                        // The two characters are stepped over without being compared to CR and LF;
                        // the Ready state is what PrepareReposeData looks for before it builds the
                        // reply.
                        m_ProcessCursorPosition += 1;
                        m_ProcessCursorPosition += 1;

                        m_FrameState = ModbusFrameState.Ready;
                        return FrameProcessStatus.Completed;
                    }
                    return FrameProcessStatus.NotEnoughData;
            }

            // Reached when m_FrameState holds a state this switch has no case for; the master's
            // receive loop catches it like any other exception and ends the frame as a
            // communication error.
            throw new Exception("Invalid Frame received");
        }
    
        /// <summary>
        /// Every request is accepted as it stands; no check of its frame is made here.
        /// </summary>
        protected override bool IsValidRequest(ChannelQuery query)
        {
           
            return true;
        }
    }
}
