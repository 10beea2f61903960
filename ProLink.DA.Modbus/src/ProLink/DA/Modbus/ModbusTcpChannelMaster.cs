/*
 * Implements a Modbus TCP master channel: a background thread takes queued requests, sends each
 * frame (or each item of a bulk request) over a TcpClient and parses the reply byte by byte.
 * Connect gets a client shared per host and port through TCPClientCollection, wraps its stream and
 * calls Startup, which launches Run on a new thread. Run feeds each frame to
 * SendAndReceiveModbusData, a Send/Receive/Retry/Completed state machine that fills m_DataBuffer
 * with ReadAvailableIntoBuffer and walks the reply with ProcessIncomingData. PreProcessRequest
 * turns each query's frames into TCP frames by dropping their last two bytes and prefixing the
 * MBAP header with a new transaction identifier. Most per-exchange state lives in base-class
 * fields that Send sets up again before each write.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Ninject;
using ProLink.Core;
using ProLink.Core.Util;
using NLog;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Channel state is kept in instance fields and is touched by the worker thread started in
    /// Startup, so each instance serves one request at a time.
    /// </summary>
    public class ModbusTcpChannelMaster : ModbusChannelBase, IChannel
    {
        #region Variables

        /// <summary>
        /// Client for Host and port, possibly shared with other channels through
        /// TCPClientCollection; it is replaced in SendAndReceiveModbusData when it is found
        /// disconnected.
        /// </summary>
        TcpClient _Client;
        BinaryReader _Reader;
        BinaryWriter _Writer;
        Stream _Stream;
        readonly string Host;
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The default of 502 is always overwritten in the constructor, because the PORT key is
        /// required there.
        /// </summary>
        private readonly int port = 502;
        /// <summary>
        /// Transaction identifier counter written into every outgoing MBAP header by
        /// PreProcessRequest.
        /// </summary>
        private ushort _Identifier;
        /// <summary>
        /// Passed to m_Timer.Start for each send; reloaded from ProLinkSettings on every connect
        /// and reconnect.
        /// </summary>
        private int _TimeoutPeriod;

        #endregion Variables

        #region Constructors
        /// <summary>
        /// Constructor used by Ninject; it fails through the Guard calls unless the properties are
        /// non-empty and contain both IPADDRESS and PORT.
        /// </summary>
        [Inject]
        /// <summary>
        /// Creates Modbus TCP Channel.
        /// </summary>
        /// <param name="connectionProperties"></param>
        public ModbusTcpChannelMaster(NamedProperties connectionProperties)
        {
            Guard.ArgumentNotNull(connectionProperties, "connectionProperties");
            Guard.CollectionNotNullOrEmpty(connectionProperties, "connectionProperties");
            Guard.ExpectedKeysPresentInDictionary(connectionProperties, "connectionProperties", "IPADDRESS", "PORT");
            _ConnectionProperties = connectionProperties;

            this.Host = _ConnectionProperties.GetFailSafeString("IPADDRESS");
            // PORT replaces the field initializer value of 502.
            this.port = _ConnectionProperties.GetAsInteger("PORT");
        }


        #endregion Constructors

        #region IChannel Implementation

        /// <summary>
        /// Method for opening connection with TCP server
        /// </summary>
        /// <returns></returns>
        public StatusCode Connect(out DiagnosticInfo diagnosticInfo)
        {
            // Never set to anything else; failures in this method surface as exceptions from
            // TcpClient, not through diagnosticInfo.
            diagnosticInfo = null;

            // Reuses a client already opened for the same host and port, so several channels can
            // share one socket.
            _Client = TCPClientCollection.GetTCPClient(this.Host, this.port);
            if (_Client == null || _Client?.Connected == false)
            {
                // A fresh client is created and stored when there is no shared one or it has
                // dropped, so later channels for this host and port pick it up.
                _Client = new TcpClient(this.Host, this.port);
                TCPClientCollection.SaveTCPClient(this.Host, this.port, _Client);
            }

            // Disables Nagle buffering so each short request frame goes out at once instead of
            // waiting to be merged with later writes.
            _Client.NoDelay = true;
            _Stream = _Client.GetStream();
            _Reader = new BinaryReader(_Stream);
            _Writer = new BinaryWriter(_Stream);

            _TimeoutPeriod = ProLinkSettings.Connection.ModbusTCPTimeout;
            // Connect returns only after the worker thread is running; StatusCode.Good is returned
            // whenever no exception was thrown.
            Startup();
            return StatusCode.Good;
        }

        /// <summary>
        /// Clears m_IsRunning first so the busy-wait below only ends when the new thread's Run sets
        /// it to true.
        /// </summary>
        public void Startup()
        {
            m_IsRunning = false;
            Thread thread = new Thread(Run);
            thread.Start();

            // Polls in 5 ms steps; nothing bounds this wait, so Run must set m_IsRunning at its
            // very start.
            while (m_IsRunning == false)
            {
                Thread.Sleep(5);
            }
        }

        /// <summary>
        /// Function to run modbus master loop
        /// </summary>
        private void Run()
        {
            // Signals Startup that the worker has begun; reset to false when the loop exits.
            m_IsRunning = true;
            try
            {
                // Each pass either handles one whole request or sleeps 5 ms when the queue is
                // empty.
                while (m_StopMaster == false)
                {
                    try
                    {
                        if (RequestQueue.Count > 0)
                        {
                            // Picking first message out of the queue
                            m_CurrentRequest = RequestQueue.Dequeue();

                            // A null entry is logged and skipped; no AsyncResult is completed for
                            // it.
                            if (m_CurrentRequest == null)
                            {
                                log.Error("RequestQueue.Dequeue returns NULL object!!!");
                                continue;
                            }

                            int loopCount;

                            #region Start/Stop BulkRead

                            // A single-frame query runs the inner loop once; a bulk query runs it
                            // once per item, e.g. three BulkData frames give loopCount 3.
                            if (m_CurrentRequest.Query.BulkData == null)
                            {
                                loopCount = 1;
                            }
                            else
                            {
                                loopCount = m_CurrentRequest.Query.BulkData.Count;
                            }

                            for (int i = 0; i < loopCount; i++)
                            {
                                // Data takes priority: if both Data and BulkData are set, the same
                                // Data frame is sent loopCount times.
                                if (m_CurrentRequest.Query.Data != null)
                                {
                                    m_CurrentModbusRequestData = m_CurrentRequest.Query.Data;
                                }
                                else   // Bulk Read
                                {
                                    m_CurrentModbusRequestData = m_CurrentRequest.Query.BulkData[i];
                                }

                                // Every frame starts the state machine at Send;
                                // SendAndReceiveModbusData returns once the state reaches
                                // Completed or a failure ends the exchange.
                                m_SendState = ModbusMasterRequestState.Send;
                                // Channels to the same host and port share the client, so only one
                                // request/reply exchange runs on it at a time.
                                lock (_Client)
                                {
                                    SendAndReceiveModbusData();
                                }


                                // Status and diagnostics are overwritten per frame, so for bulk
                                // requests the response keeps those of the last frame handled.
                                m_CurrentRequest.AsyncResult.Response.DiagnosticInfo = m_CurrentDiagnosticInfo;
                                m_CurrentRequest.AsyncResult.Response.StatusCode = m_ErrorCode;

                                #region If query is successful, prepare the response data based on query type

                                // A good single read puts its bytes in Response.Data; bulk reads
                                // append one byte array per item to Response.BulkData, created on
                                // first use.
                                if (m_ErrorCode == (uint)StatusCode.Good)
                                {
                                    if (m_CurrentRequest.Query.Data != null)
                                    {
                                        m_CurrentRequest.AsyncResult.Response.Data = m_CurrentModbusResponseData;
                                    }
                                    else
                                    {
                                        if (m_CurrentRequest.AsyncResult.Response.BulkData == null)
                                        {
                                            m_CurrentRequest.AsyncResult.Response.BulkData = new List<byte[]>();
                                        }
                                        m_CurrentRequest.AsyncResult.Response.BulkData.Add(m_CurrentModbusResponseData);
                                    }
                                }

                                #endregion

                                #region If Read is failed, terminate loop and complete request

                                // The first failing item stops the bulk loop, so BulkData then
                                // holds only the replies received before it.
                                if (m_ErrorCode != (uint)StatusCode.Good)
                                {
                                    break;
                                }

                                #endregion

                            }

                            #endregion

                            // Marks completion even when the exchange failed; callers must check
                            // Response.StatusCode.
                            m_CurrentRequest.AsyncResult.IsCompleted = true;

                            // Dispose the variables used
                            m_CurrentModbusResponseData = null;
                            m_CurrentDiagnosticInfo = null;
                            m_CurrentRequest = null;
                        }
                        else
                        {
                            // Idle wait while no request is queued.
                            Thread.Sleep(5);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception in one request is logged and the loop continues with the
                        // next one; that request's IsCompleted is not set.
                        log.Error(ex);
                    }
                }

                // Reached once m_StopMaster is set; closes the reader, writer and client.
                Shutdown();
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            m_IsRunning = false;
        }

        /// <summary>
        /// Marks the current exchange as a communication failure and sets the state to Completed,
        /// so the caller either returns or, in the Receive catch, runs PrepareReposeData on the
        /// next pass.
        /// </summary>
        private void SetErrorInformation()
        {
            log.Error("Error while reading from serial port");
            log.Debug("Error while reading from serial port");
            m_ErrorCode = (uint)StatusCode.BadCommunicationError;
            m_SendState = ModbusMasterRequestState.Completed;
            m_CurrentDiagnosticInfo = new DiagnosticInfo((StatusCode)m_ErrorCode);
            m_CurrentDiagnosticInfo.AdditionalInfo = "Error when reading from serial port";
        }

        /// <summary>
        /// Runs until a return or until StopMaster is set; each pass handles the current
        /// m_SendState once, so a reply may be assembled over many passes while the timer runs.
        /// </summary>
        private void SendAndReceiveModbusData()
        {
            // Keeps the last parser status across passes of the outer loop while a reply arrives
            // in pieces.
            FrameProcessStatus frameProcessStatus = FrameProcessStatus.None;
            while (!StopMaster)
            {
                switch (m_SendState)
                {
                    case ModbusMasterRequestState.Send:
                        try
                        {
                            // A dropped socket is replaced in place; unlike Connect, the new
                            // client is not stored in TCPClientCollection, so it serves only this
                            // channel.
                            if (_Client.Connected == false)
                            {
                                _Client = new TcpClient(this.Host, this.port);
                                _Client.NoDelay = true;
                                _Stream = _Client.GetStream();
                                _Reader = new BinaryReader(_Stream);
                                _Writer = new BinaryWriter(_Stream);

                                _TimeoutPeriod = ProLinkSettings.Connection.ModbusTCPTimeout;
                            }
                            // Send logs and swallows its own errors, so the state still moves to
                            // Receive and a write failure shows up later as a timeout and retry.
                            Send();
                            m_ResponseFrame = new ModbusFrame();
                            // The timeout counts from the moment the request is written; when it
                            // expires the Receive case moves to Retry.
                            m_Timer.Start(_TimeoutPeriod);
                            m_SendState = ModbusMasterRequestState.Receive;
                        }
                        catch (Exception)
                        {
                            // Reached only when reconnecting or creating the frame throws; the
                            // state goes straight to Completed without a retry.
                            m_CurrentRequest.AsyncResult.Response.DiagnosticInfo = new DiagnosticInfo((StatusCode)m_ErrorCode);
                            m_CurrentRequest.AsyncResult.Response.DiagnosticInfo.AdditionalInfo = "Error While writing to serial port";
                            m_ErrorCode = (uint)StatusCode.BadCommunicationError;
                            m_SendState = ModbusMasterRequestState.Completed;
                        }
                        break;

                    // Waits without blocking on the socket: bytes are read only when Available
                    // reports them, otherwise it sleeps 5 ms and checks the timer again.
                    case ModbusMasterRequestState.Receive:
                        if (m_Timer.IsExpired == false)
                        {
                            try
                            {
                                if(_Client.Available > 0)  // This works for sync connection.
                                {
                                    ReadAvailableIntoBuffer();
                                    // Each ProcessIncomingData call advances the parser by one
                                    // field and returns More, so the do-while keeps calling it
                                    // until the frame completes, fails or runs out of bytes.
                                    do
                                    {
                                        frameProcessStatus = ProcessIncomingData();
                                        // A zero status, which the parser gives on an invalid
                                        // frame, ends the exchange with a communication error and
                                        // returns at once, skipping PrepareReposeData.
                                        if (frameProcessStatus == 0)
                                        {
                                            SetErrorInformation();
                                            return;
                                        }
                                        else if (frameProcessStatus == FrameProcessStatus.NotEnoughData)
                                        {
                                            // Gives the rest of a split TCP segment 5 ms to
                                            // arrive; if none has, the loop is left with the state
                                            // still Receive so the outer loop retries until the
                                            // timer expires.
                                            Thread.Sleep(5);
                                            if (_Client.Available > 0)
                                            {
                                                ReadAvailableIntoBuffer();
                                            }
                                            else
                                            {
                                                break;
                                            }
                                        }
                                    } while (((frameProcessStatus != FrameProcessStatus.Error) && (frameProcessStatus != FrameProcessStatus.Completed)));

                                    // Only a completed frame clears the error code;
                                    // PrepareReposeData then runs on the next pass through the
                                    // Completed case.
                                    if (frameProcessStatus == FrameProcessStatus.Completed)
                                    {
                                        m_ErrorCode = (uint)StatusCode.Good;
                                        m_SendState = ModbusMasterRequestState.Completed;
                                    }

                                    // An invalid function code makes the parser return Error,
                                    // which is handled like a timeout by resending the request.
                                    if (frameProcessStatus == FrameProcessStatus.Error)
                                    {
                                        m_SendState = ModbusMasterRequestState.Retry;
                                    }
                                }
                                else
                                {
                                    Thread.Sleep(5);
                                }
                            }
                            catch (Exception ex)
                            {
                                log.Error(string.Format("Exception captured in  ModbusTcpChannelMaster :: SendAndReceiveModbusData- {0}", ex));
                                // Covers read failures, including the full-buffer exception from
                                // ReadAvailableIntoBuffer.
                                SetErrorInformation();
                            }

                        }
                        else
                        {
                            // The timer expired before a complete frame was parsed.
                            m_SendState = ModbusMasterRequestState.Retry;
                        }
                        break;

                    case ModbusMasterRequestState.Retry:
                        // RetryCount lives on the request's AsyncResult and is not reset between
                        // bulk items, so retries used by one item reduce those left for later
                        // ones; with MaxRetry 2 a single frame is sent at most three times.
                        if (m_CurrentRequest.AsyncResult.RetryCount < m_CurrentRequest.MaxRetry)
                        {
                            m_CurrentRequest.AsyncResult.RetryCount++;
                            // Clears any error left by the failed attempt before resending after a
                            // 20 ms pause.
                            m_ErrorCode = (uint)StatusCode.Good;
                            Thread.Sleep(20);
                            m_SendState = ModbusMasterRequestState.Send;
                        }
                        else
                        {
                            // Retries exhausted: the exchange ends with BadTimeout and returns
                            // without PrepareReposeData, so no reply bytes are taken for this
                            // frame.
                            m_SendState = ModbusMasterRequestState.Completed;
                            m_ErrorCode = (uint)StatusCode.BadTimeout;
                            m_CurrentDiagnosticInfo = new DiagnosticInfo((StatusCode)m_ErrorCode);
                            m_CurrentDiagnosticInfo.AdditionalInfo = "Timeout occured no/insufficient data received from device";
                            return;
                        }
                        break;

                    // Reached after a completed frame, or after a send or read failure that set
                    // this state.
                    case ModbusMasterRequestState.Completed:
                        PrepareReposeData();
                        return;
                }
            }
        }

        /// <summary>
        /// Function to prepare data after receiving complete response or at the end of Quantity of coils
        /// </summary>
        private void PrepareReposeData()
        {
            // Ready is set only when the parser reaches CheckByte; otherwise no bytes are copied
            // and m_CurrentModbusResponseData keeps its earlier value.
            if (m_FrameState == ModbusFrameState.Ready)
            {
                // m_FrameStart points at the unit identifier, so the MBAP header is excluded: a
                // two-register read reply gives 1 unit + 1 function + 1 byte count + 4 data = 7
                // bytes.
                int frameLength = m_ProcessCursorPosition - m_FrameStart;
                if (frameLength < 5)
                {
                    log.Info("Couldn't read complete data...");
                }

                if (m_TransmissionMode == ModbusTransmissionMode.ASCII)
                {
                    // Used when the base class is in ASCII mode: skips the first byte and drops
                    // five bytes in all before converting to binary.
                    m_CurrentModbusResponseData = ModbusHelper.ConvertAsciiToRtu(m_DataBuffer, m_FrameStart + 1, frameLength - 5);
                }
                else
                {
                    m_CurrentModbusResponseData = new byte[frameLength];
                    Array.Copy(m_DataBuffer, m_FrameStart, m_CurrentModbusResponseData, 0, frameLength);
                }
            }

            // A missing or under-five-byte reply attaches a BadTimeout diagnostic with the retry
            // count, but m_ErrorCode is left as it was.
            if (m_CurrentModbusResponseData == null || m_CurrentModbusResponseData.Length < 5)
            {
                m_CurrentDiagnosticInfo = new DiagnosticInfo(StatusCode.BadTimeout);
                m_CurrentDiagnosticInfo.AdditionalInfo = "Failed to perform Modbus IO Operation : Number of retries " + m_CurrentRequest.AsyncResult.RetryCount.ToString();
            }
        }

        /// <summary>
        /// Function to send data to device
        /// </summary>
        internal void Send()
        {
            // Called by the Send state before the response timer starts.
            try
            {
                // Discards bytes already waiting, such as a late reply to an earlier timed-out
                // request, so they are not parsed as the answer to this one.
                int available = _Client.Available;
                if (available > 0)
                {
                    byte[] discard = new byte[available];
                    _Reader.Read(discard, 0, available);
                }
                // Reset and the None frame state make the next ProcessIncomingData call start a
                // new frame.
                Reset();
                m_FrameState = ModbusFrameState.None;
                // Writes the whole frame built by PreProcessRequest, MBAP header included.
                _Writer.Write(m_CurrentModbusRequestData, 0, m_CurrentModbusRequestData.Length);
            }
            catch (Exception ex)
            {
                // Errors are logged but not rethrown.
                log.Error("Error while writing to serial port " + ex.Message);
                log.Debug("Error while writing to serial port ", ex);
            }
        }

        /// <summary>
        /// Appends the bytes now available to m_DataBuffer at m_CurrentPosition and advances it by
        /// the count actually read, which may be less than requested.
        /// </summary>
        private void ReadAvailableIntoBuffer()
        {
            int space = m_DataBuffer.Length - m_CurrentPosition;
            if (space <= 0)
            {
                // The buffer is never wrapped or compacted during a frame, so a reply larger than
                // the free space fails the read; the Receive catch turns this into a communication
                // error.
                throw new InvalidDataException("Response exceeds receive buffer size.");
            }
            // Reads no more than fits, e.g. 10 bytes available with 6 bytes of free space reads at
            // most 6.
            int count = Math.Min(_Client.Available, space);
            int bytesRead = _Reader.Read(m_DataBuffer, m_CurrentPosition, count);
            m_CurrentPosition += bytesRead;
        }

        /// <summary>
        /// True when at least reqBytes unparsed bytes lie between the parse cursor and the write
        /// position; with position 9 and cursor 7, two bytes are present but three are not.
        /// </summary>
        protected bool HasRequiredData(int reqBytes)
        {
            if ((m_CurrentPosition - (m_ProcessCursorPosition + reqBytes) >= 0))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Function to process incoming modbus serial data
        /// </summary>
        /// <returns></returns>
        private FrameProcessStatus ProcessIncomingData()
        {
            // Each call handles the field named by m_FrameState and, when enough bytes are
            // buffered, consumes them and moves to the next state from m_FrameEnum; it returns
            // More after a step, NotEnoughData when short, Completed at CheckByte, Error or None
            // on failure.
            switch (m_FrameState)
            {
                case ModbusFrameState.None:
                    // A new frame starts with the generic TCP header pattern; the function code
                    // state later swaps in the pattern for that code.
                    m_FrameEnum = ModbusFrameStateMap.GetEnumerator(ModbusFrameStateMap.GENERIC_TCP_PATTERN);
                    m_FrameEnum.MoveNext();
                    m_FrameState = m_FrameEnum.Current;
                    break;

                // Transaction identifier, protocol identifier and length are skipped, not checked
                // against the request.
                case ModbusFrameState.Identifier:
                    if (HasRequiredData(2) == true)
                    {
                        m_ProcessCursorPosition += 2;
                        m_FrameEnum.MoveNext();
                        m_FrameState = m_FrameEnum.Current;
                    }
                    else
                    {
                        return FrameProcessStatus.NotEnoughData;
                    }
                    break;

                case ModbusFrameState.Protocol:
                    if (this.HasRequiredData(2) == true)
                    {
                        m_ProcessCursorPosition += 2;
                        m_FrameEnum.MoveNext();
                        m_FrameState = m_FrameEnum.Current;
                    }
                    else
                    {
                        return FrameProcessStatus.NotEnoughData;
                    }
                    break;

                case ModbusFrameState.MessageLength:
                    if (this.HasRequiredData(2) == true)
                    {
                        m_ProcessCursorPosition += 2;
                        m_FrameEnum.MoveNext();
                        m_FrameState = m_FrameEnum.Current;
                    }
                    else
                    {
                        return FrameProcessStatus.NotEnoughData;
                    }
                    break;

                case ModbusFrameState.SlaveAddress:
                    if (this.HasRequiredData(1) == true)
                    {
                        // The frame start is taken here so the response data begins at the unit
                        // identifier and leaves out the MBAP header.
                        m_FrameStart = m_ProcessCursorPosition;
                        m_ResponseFrame.SlaveAddress = (byte)m_DataBuffer[m_ProcessCursorPosition];
                        m_ProcessCursorPosition++;
                        m_FrameEnum.MoveNext();
                        m_FrameState = m_FrameEnum.Current;
                    }
                    else
                    {
                        return FrameProcessStatus.NotEnoughData;
                    }
                    break;

                case ModbusFrameState.FunctionCode:
                    if (this.HasRequiredData(1) == true)
                    {
                        byte functionCode = m_DataBuffer[m_ProcessCursorPosition];
                        m_ResponseFrame.FunctionCode = (byte)functionCode;
                        m_ProcessCursorPosition++;
                        try
                        {
                            // The state sequence for the rest of the frame depends on the function
                            // code; an unknown code makes GetEnumerator throw
                            // NotImplementedException, reported here as Error.
                            m_FrameEnum = ModbusFrameStateMap.GetEnumerator(functionCode);
                        }
                        catch (NotImplementedException ex)
                        {
                            log.Error("Invalid modbus function code " + ex.Message);
                            return FrameProcessStatus.Error;
                        }
                        // For these two codes DataCount is fixed at 2, so a Data state taken after
                        // this consumes a two-byte value.
                        if (m_ResponseFrame.FunctionCode == (byte)ModbusFunction.ForceSingleCoil || m_ResponseFrame.FunctionCode == (byte)ModbusFunction.PresetSingleRegister)
                        {
                            m_ResponseFrame.DataCount = 2;
                        }
                        m_FrameEnum.MoveNext();
                        m_FrameState = m_FrameEnum.Current;
                    }
                    else
                    {
                        return FrameProcessStatus.NotEnoughData;
                    }
                    break;

                case ModbusFrameState.Address:
                    if (this.HasRequiredData(2) == true)
                    {
                        m_ResponseFrame.Address = (short)ModbusHelper.ConvertRtuToInt(m_DataBuffer, m_ProcessCursorPosition, 2);
                        m_ProcessCursorPosition += 2;
                        m_FrameEnum.MoveNext();
                        m_FrameState = m_FrameEnum.Current;
                    }
                    else
                    {
                        return FrameProcessStatus.NotEnoughData;
                    }
                    break;

                case ModbusFrameState.RegisterCount:
                    if (this.HasRequiredData(2) == true)
                    {
                        m_ResponseFrame.Quantity = (short)ModbusHelper.ConvertRtuToInt(m_DataBuffer, m_ProcessCursorPosition, 2);
                        m_ProcessCursorPosition += 2;
                        m_FrameEnum.MoveNext();
                        m_FrameState = m_FrameEnum.Current;
                    }
                    else
                    {
                        return FrameProcessStatus.NotEnoughData;
                    }
                    break;

                // The exception code byte is logged but the cursor is not moved; DataCount 1 lets
                // a following Data state consume that byte.
                case ModbusFrameState.Exception:
                    if (HasRequiredData(1))
                    {
                        m_ResponseFrame.DataCount = 1;
                        m_ResponseFrame.IsErrorFrame = true;
                        m_FrameEnum.MoveNext();
                        m_FrameState = m_FrameEnum.Current;
                        byte excepCode = m_DataBuffer[m_ProcessCursorPosition];  // Set in variable for logging
                        log.Error("Process Exception, Modbus Exception code = " + excepCode.ToString());
                    }
                    else
                    {
                        return FrameProcessStatus.NotEnoughData;
                    }
                    break;
                // Reaching this state with a byte available is treated as an invalid frame and
                // returns None, which the caller reports as a communication error.
                case ModbusFrameState.DataCount:
                    if (HasRequiredData(1))
                    {
                        log.Error("ModbusTCPChannelMaster :: FrameProcessStatus - Invalid frame encountered while parsing.");
                        return FrameProcessStatus.None;
                    }
                    return FrameProcessStatus.NotEnoughData;

                case ModbusFrameState.ByteCount:
                    if (HasRequiredData(1))
                    {
                        
                        // The byte count from the reply sets how many bytes the Data state must
                        // wait for, from 0 to 255.
                        m_ResponseFrame.DataCount = m_DataBuffer[m_ProcessCursorPosition];
                        m_ProcessCursorPosition++;
                        m_FrameEnum.MoveNext();
                        m_FrameState = m_FrameEnum.Current;
                    }
                    else
                    {
                        return FrameProcessStatus.NotEnoughData;
                    }
                    break;

                case ModbusFrameState.Data:
                    // Data bytes are skipped here; they are copied out later in PrepareReposeData
                    // from m_FrameStart to the cursor.
                    if (HasRequiredData(m_ResponseFrame.DataCount) == true)
                    {
                        m_ProcessCursorPosition += m_ResponseFrame.DataCount;
                        m_FrameEnum.MoveNext();
                        m_FrameState = m_FrameEnum.Current;
                    }
                    else
                    {
                        return FrameProcessStatus.NotEnoughData;
                    }
                    break;
                case ModbusFrameState.CheckByte:
                    // No bytes are consumed for this state; Ready tells PrepareReposeData a full
                    // frame was parsed.
                    this.m_FrameState = ModbusFrameState.Ready;
                    return FrameProcessStatus.Completed;
                // Any other state ends parsing with None, handled like the DataCount case.
                default:
                    log.Error("ModbusTCPChannelMaster :: FrameProcessStatus - Invalid frame encountered while parsing.");
                    return FrameProcessStatus.None;
            }
            // A step succeeded; the caller calls again for the next field.
            return FrameProcessStatus.More;
        }


        /// <summary>
        /// To release allocated resource
        /// </summary>
        /// <returns></returns>
        public void Shutdown()
        {
            // Reader, writer and client are closed in that order; the client may be shared through
            // TCPClientCollection, so closing it also closes it for other channels on the same
            // host and port.
            try
            {
                if (_Reader != null)
                {
                    _Reader.Close();
                }
                if (_Writer != null)
                {
                    _Writer.Close();
                }
                if (_Client != null)
                {
                    _Client.Close();
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }

        #endregion IChannel Implementation

        /// <summary>
        /// Accepts every query.
        /// </summary>
        protected override bool IsValidRequest(ChannelQuery query)
        {
            return true;
        }

        protected override void PreProcessRequest(ChannelQuery query)
        {
            // After 65531 the counter wraps to 0 and the increment below makes it 1, so
            // identifiers run from 1 to 65531.
            if(_Identifier > 65530)  // 65531 to 65535 are reserved for future use, so it may conflict.
            {
                _Identifier = 0;;
            }
            _Identifier++;
            // A query with Data gets one new frame; otherwise every BulkData item is rebuilt in
            // place, all carrying the same transaction identifier.
            if (query.Data != null)
            {
                byte[] data = query.Data;
                //***Prepare Message
                MemoryStream ms = new MemoryStream();
                // Transaction Identifier (2)
                ms.WriteByte((byte)(_Identifier >> 8));
                // The identifier is written high byte first.
                ms.WriteByte((byte)(_Identifier & 0xFF));
                //Protocol Identifier (2)
                ms.WriteByte((byte)0x00);
                ms.WriteByte((byte)0x00);
                //Message Length  (2)
                ms.WriteByte((byte)0x00);
                // The length high byte is written as zero and the count goes in the low byte: an
                // 8-byte input frame with its 2-byte check gives length 6 and a 12-byte TCP frame.
                ms.WriteByte((byte)(data.Length - 2)); // for CRC we need only 2 bytes not 4.
                //Data
                ms.Write(data, 0, data.Length - 2); // for CRC we need only 2 bytes not 4.
                ms.Seek(0, SeekOrigin.Begin);
                // The result replaces query.Data, so the frame sent is the one built here.
                byte[] result = ms.ToArray();
                query.Data = result;
            }
            else
            {
                // Each bulk frame gets the same header layout and two-byte trim as the
                // single-frame case.
                for (int i = 0; i < query.BulkData.Count; i++)
                {
                    byte[] data = query.BulkData[i];
                    //***Prepare Message
                    MemoryStream ms = new MemoryStream();
                    // Transaction Identifier (2)
                    ms.WriteByte((byte)(_Identifier >> 8));
                    ms.WriteByte((byte)(_Identifier & 0xFF));
                    //Protocol Identifier (2)
                    ms.WriteByte((byte)0x00);
                    ms.WriteByte((byte)0x00);
                    //Message Length  (2)
                    ms.WriteByte((byte)0x00);
                    ms.WriteByte((byte)(data.Length - 2));
                    //Data
                    ms.Write(data, 0, data.Length- 2);  // for CRC we need only 2 bytes not 4.
                    ms.Seek(0, SeekOrigin.Begin);
                    query.BulkData[i] = ms.ToArray();
                }
            }
        }
    }

    /// <summary>
    /// Process-wide registry of TcpClient instances keyed by host and port, so channels to the same
    /// device share one socket.
    /// </summary>
    public static class TCPClientCollection
    {
        /// <summary>
        /// Static and shared by every channel; TCPInfo keys compare by reference, as TCPInfo does
        /// not override equality.
        /// </summary>
        static Dictionary<TCPInfo, TcpClient> TCPClientDic = new Dictionary<TCPInfo, TcpClient>();
        
        /// <summary>
        /// ContainsKey matches only the same TCPInfo instance, which a freshly built key never is,
        /// so the match comes from the scan below comparing Host and Port by value.
        /// </summary>
        public static TcpClient GetTCPClient(string Host, int port)
        {
            TCPInfo newConn = new TCPInfo(Host, port);
            if (TCPClientDic.ContainsKey(newConn))
            {
                return TCPClientDic[newConn];
            }
            else
            {
                // Returns the client of the first matching key the enumeration reaches; null when
                // none matches.
                foreach (TCPInfo ci in TCPClientDic.Keys)
                {
                    if (ci.Host == Host && ci.Port == port)
                    {
                        return TCPClientDic[ci];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Each call adds a new entry under a new key object rather than replacing an earlier one
        /// for the same host and port.
        /// </summary>
        public static void SaveTCPClient(string Host, int port, TcpClient _Tcpclient)
        {
            TCPInfo newConn = new TCPInfo(Host, port);
            TCPClientDic[newConn] = _Tcpclient;
        }
        
    }

    /// <summary>
    /// Plain host and port pair used as a dictionary key; without equality overrides two instances
    /// with equal values are different keys.
    /// </summary>
    public class TCPInfo
    {
        public string Host { get; set; }
        public int Port { get; set; }

        public TCPInfo(string host, int port)
        {
            this.Host = host;
            this.Port = port;
        }
    }
}
