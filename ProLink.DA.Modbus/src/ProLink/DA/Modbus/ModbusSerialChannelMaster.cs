/*
 * Runs a Modbus master over one serial port. Connect parses the port settings, opens the port,
 * works out a reply timeout and starts a background thread that serves queued requests one at a
 * time. For each request the thread sends the query's Data frame, or each BulkData frame in turn,
 * through a Send, Receive, Retry and Completed state machine, then writes the reply bytes, status
 * code and diagnostics into the request's AsyncResult. Received bytes are appended to m_DataBuffer
 * at m_CurrentPosition, and the subclass's ProcessIncomingData moves m_ProcessCursorPosition
 * behind them. Port add and remove events close and reopen the port, and Shutdown stops the loop.
 */
using System;
using System.IO.Ports;
using System.Threading;
using NLog;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Subclasses supply the framing: Initialize adjusts the port right after it opens, and
    /// ProcessIncomingData parses one frame field per call, returning NotEnoughData until the bytes
    /// it needs arrive.
    /// </summary>
    public abstract class ModbusSerialChannelMaster : ModbusChannelBase, IChannel
    {
        protected abstract void Initialize();

        protected abstract FrameProcessStatus ProcessIncomingData();

        /// <summary>
        /// Asks the worker loop to stop and polls every 10 ms for Run to clear m_IsRunning. The
        /// timer bounds the wait, so this can return while the worker is still finishing a request;
        /// Run closes the port itself on exit.
        /// </summary>
        public void Shutdown()
        {
            StopMaster = true;
            HiPerfTimer shutDownTimer = new HiPerfTimer();
            shutDownTimer.Start(1000);
            while (m_IsRunning && !shutDownTimer.IsExpired)
            {
                Thread.Sleep(10);
            }

            s_Log.Info("Shutting down the serial port master");
        }

    
        private static readonly Logger s_Log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Replaced by a new instance on every OpenCOMPort call; null until the first one.
        /// </summary>
        internal System.IO.Ports.SerialPort m_SerialPort;
        /// <summary>
        /// Set only after Open succeeds and cleared only by CloseSerialPort; Send, the port-change
        /// handler and CloseSerialPort all test it.
        /// </summary>
        private bool _IsPortOpened = false;
        /// <summary>
        /// Overwritten by Connect from the PARITY property before the port is built.
        /// </summary>
        public System.IO.Ports.Parity m_PortParity;
        /// <summary>
        /// Overwritten by Connect from the STOP_BITS property before the port is built.
        /// </summary>
        public System.IO.Ports.StopBits m_PortStopBits = System.IO.Ports.StopBits.One;
        private uint _BaudRate;
        /// <summary>
        /// Set in Connect from PORT; OpenCOMPort uses this copy, while the port-change handler and
        /// TryToReopenPort read PORT from the properties again.
        /// </summary>
        private string PortName = "";

        /// <summary>
        /// Changing the mode after Connect leaves the computed timeout as it is, but it changes
        /// which conversion PrepareReposeData applies.
        /// </summary>
        public int TransmissionMode
        {
            get { return m_TransmissionMode; }
            set { m_TransmissionMode =  value; }
        }

        /// <summary>
        /// Only checks that the PORT, BAUDRATE, PARITY and STOP_BITS keys exist; their values are
        /// parsed, and can fail, later in Connect.
        /// </summary>
        public ModbusSerialChannelMaster(NamedProperties connectionProperties)
        {
            Guard.ArgumentNotNull(connectionProperties, "connectionProperties");
            Guard.CollectionNotNullOrEmpty(connectionProperties, "connectionProperties");
            Guard.ExpectedKeysPresentInDictionary(connectionProperties, "connectionProperties", "PORT",
                                                  "BAUDRATE", "PARITY", "STOP_BITS");

            _ConnectionProperties = connectionProperties;
          

        }

        /// <summary>
        /// Also sets the pause between reads while a reply is partial: 50 ms at 2400 baud or less,
        /// otherwise 5 ms.
        /// </summary>
        public uint BaudRate
        {
            get { return _BaudRate; }
            set { _BaudRate =  value; }
        }

        /// <summary>
        /// Hides the base Connect, so it only runs when called through a reference of this type or
        /// a derived type. Format errors in the properties are logged and rethrown. A port that
        /// does not open, or another Win32Exception, becomes a bad status code with diagnostics.
        /// </summary>
        public new StatusCode Connect(out DiagnosticInfo diagnosticInfo)
        {
            StatusCode statusCode = StatusCode.Good;

            diagnosticInfo = new DiagnosticInfo();
            diagnosticInfo.AdditionalInfo = "Connection to serial port";

            int timeoutExpected = 0;

            if (_ConnectionProperties == null)
                throw new ArgumentNullException("connectionProperties");

            if (_ConnectionProperties.Count == 0)
                throw new ArgumentException("Empty properties", "connectionProperties");

            byte parity, stopbits;

            try
            {
                // PORT must already hold a string; the other three values go through Convert, so
                // numeric strings such as "9600" work. Any failure is logged and rethrown to the
                // caller instead of becoming a status code.
                PortName = (string)_ConnectionProperties["PORT"];
                BaudRate = Convert.ToUInt32(_ConnectionProperties["BAUDRATE"]);

                parity = Convert.ToByte(_ConnectionProperties["PARITY"]);
                stopbits = Convert.ToByte(_ConnectionProperties["STOP_BITS"]);
            }
            catch (Exception ex)
            {
                s_Log.Error("Error while initializing modbus channel. " + ex.Message);
                s_Log.Debug("Exception occured during connection parameter parsing : ", ex);
                throw;
            }

        

            try
            {
                m_PortParity = Parity.None;
                m_PortStopBits = StopBits.One;

                // Values other than 0, 1 and 2 leave Parity.None; for example PARITY "2" gives
                // Even.
                switch (parity)
                {
                    case 0: m_PortParity = Parity.None;
                        break;
                    case 1:
                        m_PortParity = Parity.Odd;
                        break;
                    case 2: m_PortParity = Parity.Even;
                        break;

                }

                // Only 1 and 2 are mapped; any other value keeps StopBits.One.
                switch (stopbits)
                {
                    case 1: m_PortStopBits = StopBits.One;
                        break;
                    case 2: m_PortStopBits = StopBits.Two;
                        break;

                }


                // OpenCOMPort swallows its own exceptions, so a port it could not open is reported
                // here, through the catch below, and the worker is not started.
                OpenCOMPort();
                if (!_IsPortOpened)
                    throw new System.ComponentModel.Win32Exception("Serial port " + PortName + " could not be opened");

                // Subscribed only once the port is open, so a Connect that fails earlier gets no
                // port events; Run unsubscribes when it ends.
                SerialPortMonitorService.PortsChanged += SerialPortMonitorService_PortsChanged;

                // Seconds per character, counting 10 bits per character. Example at 9600 baud: 10
                // / 9600 ≈ 0.00104 s.
                float characterTime = 10 / (float)m_SerialPort.BaudRate;

                // 2000 ms is kept only when the mode is neither ASCII nor RTU, giving 2300 ms in
                // the end.
                timeoutExpected = 2000;

                if (m_TransmissionMode == ModbusTransmissionMode.ASCII)
                {
                    // ASCII allows one second plus one character time: at 9600 baud, 1000 *
                    // 1.00104 truncates to 1001 ms, or 1301 ms with the margin added below.
                    float dataLength = characterTime + 1;
                    timeoutExpected = (int)(1000 * (dataLength));

                }
                else if (m_TransmissionMode == ModbusTransmissionMode.RTU)
                {
                    // RTU allows 256 characters plus one: at 9600 baud, 1000 * 257 * 0.00104
                    // truncates to 267 ms, or 567 ms with the margin.
                    float dataLength = 256 * characterTime;
                    timeoutExpected = (int)(1000 *(characterTime + dataLength));
                }

                // The 300 ms margin is added in every mode; m_TimeoutPeriod is the period each
                // send waits for its reply.
                m_TimeoutPeriod = timeoutExpected + 300;

                Thread.Sleep(1000);

                // Startup needs m_SerialPort, so it must come after OpenCOMPort; it returns only
                // once the worker thread is running.
                Startup();

            }
            catch (System.ComponentModel.Win32Exception exception)
            {
                // Catches the exception thrown above for a port that did not open, and any other
                // Win32Exception from the later steps. The caller gets BadCommunicationError with
                // the port attributes instead of an exception; in the unopened-port case Startup
                // has not run.
                string configurationError = "Couldn't open Modbus Serial port " + PortName + ".";

                configurationError += "\r\nPort Attributes: \r\n";

                configurationError += NamedProperties.ToActivityLogString(_ConnectionProperties);
                configurationError += "\r\n";


                s_Log.Error(configurationError, exception);


                statusCode = StatusCode.BadCommunicationError;

                diagnosticInfo = new DiagnosticInfo(statusCode,
                                            ProLinkNamespace.Connection,
                                            SerialPortErrors.SerialPortNotOpen,
                                            configurationError);

                diagnosticInfo.PropertyString = _ConnectionProperties.ToString();
                diagnosticInfo.Data = exception.ToString();
               
            }
            // Good unless the catch above ran; parse errors never reach here because they are
            // rethrown.
            return statusCode;
        }

        /// <summary>
        /// Runs on whatever thread raises the monitor's event, not on the worker. Events are
        /// ignored while the worker is not running, so nothing is opened or closed before Startup
        /// or after Run ends.
        /// </summary>
        void SerialPortMonitorService_PortsChanged(object sender, PortsChangedEventArgs e)
        {
            if (!m_IsRunning) return;
          
            string currentporName = null;
            if (_ConnectionProperties.Count > 0)
            {
                currentporName = (string)_ConnectionProperties["PORT"];
            }

            bool exists = false;

            //Find if the port exists
            foreach (var port in e.SerialPorts)
            {
                // The comparison ignores case, so "com3" and "COM3" count as the same port.
                if (String.Compare(currentporName, port, true) == 0)
                {
                    exists = true;
                    break;
                }
            }

            // The port is closed only when a removal event no longer lists it and it is open, and
            // reopened only when an add event lists it and it is closed. While it is closed, each
            // send fails at once with 0x80AE0000u.
            if ((e.EventType ==EventType.Removed) && _IsPortOpened && (exists==false))
            {
                CloseSerialPort();
            }
            //retry opening port when port is added and port current state is close
            else if (e.EventType == EventType.Added && !_IsPortOpened && exists)
            {
                OpenCOMPort();
            }

        }

        /// <summary>
        /// Each call builds a new SerialPort with 8 data bits from the fields set in Connect, opens
        /// it, then lets the subclass adjust it. Exceptions are only logged, so callers learn of a
        /// failure from _IsPortOpened staying false, and m_SerialPort then refers to the unopened
        /// instance.
        /// </summary>
        private  void OpenCOMPort()
        {
            try
            {
               s_Log.Info("Opening Modbus serial port "+PortName);

                m_SerialPort = new System.IO.Ports.SerialPort(PortName, (int)BaudRate, m_PortParity, 8, m_PortStopBits);

                s_Log.Info("Modbus Serial port " + PortName + " opened successfully");

                Thread.Sleep(500);

                // DTR and RTS on, handshaking off and null bytes kept are set before Open, so the
                // port opens with them.
                m_SerialPort.DtrEnable = true;
                m_SerialPort.RtsEnable = true;
                m_SerialPort.DiscardNull = false;
                m_SerialPort.Handshake = System.IO.Ports.Handshake.None;

                if (!m_SerialPort.IsOpen)
                {
                    m_SerialPort.Open();
                    _IsPortOpened = true;
                }

                // Skipped when Open throws, so the subclass only adjusts a port that has opened.
                Initialize();

            }
            catch(Exception exception)
            {
                s_Log.Info("Failed to Open Modbus serial port " + PortName+ " "+ exception.Message);
            }

        }

        /// <summary>
        /// Initializes the port and spawns the processing thread.
        /// </summary>
        internal void Startup()
        {
            // Stops the worker from being started without a port, since Run uses m_SerialPort at
            // once.
            if (m_SerialPort == null)
            {
                throw new NullReferenceException(
                    "Serial port is not initialized");
            }

            Thread thread = new Thread(Run);
            // A background thread does not keep the process alive, so a host that exits without
            // Shutdown ends the worker even mid-request.
            thread.IsBackground = true;

            //Give a descriptive name to the thread for debugging...
            string threadName = "ModbusMasterThread-" + ((m_TransmissionMode == ModbusTransmissionMode.RTU) ? "RTU" : "ASCII") + "-";
            threadName += m_SerialPort.PortName;
            threadName += ":";
            // The GUID suffix keeps thread names distinct when the same port is connected again.
            thread.Name = threadName + Guid.NewGuid().ToString();

            // Start spinning!
            thread.Start();

            // Waits, with no time limit, until Run sets _ThreadStarted, so the log line below and
            // Connect's return come after the worker has begun.
            while (!_ThreadStarted)
            {
                Thread.Sleep(5);
            }

            s_Log.Info("Started Modbus Channel on " + m_SerialPort.PortName + " On " + ((m_TransmissionMode == ModbusTransmissionMode.RTU) ? "RTU Mode" : "ASCII Mode"));
        }

        /// <summary>
        /// Called only from the Send state after _IsPortOpened is checked; on any exception it sets
        /// the 0x80AE0000u code and returns false.
        /// </summary>
        internal bool Send()
        {
            bool pRetVal = true;

            try
            {

                Reset();

                // Bytes still in the driver's buffers are dropped and m_FrameState goes back to
                // None, so the subclass parser starts the reply at its first field; this happens
                // again on every retry.
                m_SerialPort.DiscardInBuffer();
                m_SerialPort.DiscardOutBuffer();

                m_FrameState = ModbusFrameState.None;

                m_SerialPort.Write(m_CurrentModbusRequestData, 0, m_CurrentModbusRequestData.Length);

            }
            catch (System.IO.IOException ex)
            {
                // An I/O error also closes the port, so later sends fail at once until the
                // port-change handler or TryToReopenPort opens it again.
                pRetVal = false;
                m_ErrorCode = 0x80AE0000u;
                m_SendState = ModbusMasterRequestState.Completed;

                if (_IsPortOpened)
                {
                    //Close serial port
                    CloseSerialPort();
                }
                s_Log.Error("Exception occurred in ModbusSerialChannelMaster:: Send():" + ex.Message);
            }
            catch (Exception ex)
            {
                pRetVal = false;
                m_ErrorCode = 0x80AE0000u;
                m_SendState = ModbusMasterRequestState.Completed;
                s_Log.Error("Exception occurred in ModbusSerialChannelMaster:: Send():" + ex.Message);
            }


            return pRetVal;
        }

        /// <summary>
        /// Opens the port again when the configured name is among the system's current port names;
        /// this comparison is case-sensitive, unlike the one in the port-change handler.
        /// </summary>
        public void TryToReopenPort()
        {
            string[] ports = SerialPort.GetPortNames();
            string currentporName = (string)_ConnectionProperties["PORT"];

            foreach (string myPort in ports)
            {
                if (currentporName == myPort)
                {
                    OpenCOMPort();
                }

            }

        }

        /// <summary>
        /// Close and Dispose are tried separately, so a failing Close does not skip Dispose, and
        /// the flag is cleared even if both throw. A call on a closed port returns at once.
        /// </summary>
        public void CloseSerialPort()
        {
            if (_IsPortOpened != true) return;
            try
            {
                s_Log.Debug("**************CloseSerialPort:: Before calling SerialPort  Close() funtion");
                m_SerialPort.Close();
                s_Log.Debug("**************CloseSerialPort:: After calling SerialPort  Close() funtion");

            }
            catch (Exception ex)
            {
                s_Log.Error("**************CloseSerialPort:: Exception while calling SerialPort  Close() funtion", ex);
            }

            try
            {
                s_Log.Debug("**************CloseSerialPort:: Before calling SerialPort  Dispose() funtion");
                m_SerialPort.Dispose();
                s_Log.Debug("**************CloseSerialPort:: After calling SerialPort  Dispose() funtion");
            }
            catch (Exception ex)
            {
                s_Log.Error("**************CloseSerialPort:: Exception while calling SerialPort  Dispose() funtion", ex);
            }

            _IsPortOpened = false;
        }

        /// <summary>
        /// Gets invoked as a thread that continues to loop infinitely
        /// </summary>
        private void Run()
        {
            // Both flags are set first, so Startup's wait ends and the port-change handler begins
            // to act.
            m_IsRunning = true;
            _ThreadStarted = true;

            try
            {
                m_SerialPort.DiscardInBuffer();
                m_SerialPort.DiscardOutBuffer();
            }
            catch (Exception ex)
            {
                s_Log.Error("Exception occurred while reading data from serial port", ex);
            }
            Reset();

            //Spin until we're told to exit
            while (m_StopMaster != true)
            {
               

                try
                {
                    // Start processing if we have any request in Queue 
                    if (RequestQueue.Count <= 0)
                    {
                        // With an empty queue the loop polls every 5 ms, which is also how often
                        // m_StopMaster is checked while idle.
                        Thread.Sleep(5);
                        continue;
                    }

                    m_CurrentRequest = RequestQueue.Dequeue();
                    if (m_CurrentRequest == null)
                    {
                        s_Log.Error("RequestQueue.Dequeue returns NULL object!!!");
                        continue;
                    }

                    // Data takes precedence for the frame sent, and BulkData, when set, decides
                    // how many sends are made. Example: null Data and three BulkData frames make
                    // three exchanges.
                    int count = ((m_CurrentRequest.Query.BulkData == null) ? 1 : m_CurrentRequest.Query.BulkData.Count);

                    for (int i = 0; i < count; i++)
                    {
                        if (m_CurrentRequest.Query.Data != null)
                            m_CurrentModbusRequestData = m_CurrentRequest.Query.Data;
                        else
                            m_CurrentModbusRequestData = m_CurrentRequest.Query.BulkData[i];

                        m_SendState = ModbusMasterRequestState.Send;

                        SendAndReceiveModbusData();

                        // Status and diagnostics are written after every frame, so the request
                        // keeps those of its last exchange.
                        m_CurrentRequest.AsyncResult.Response.DiagnosticInfo = m_CurrentDiagnosticInfo;
                        m_CurrentRequest.AsyncResult.Response.StatusCode = m_ErrorCode;
                        // A single reply replaces Response.Data; bulk replies are appended in send
                        // order.
                        if (m_ErrorCode == StatusCode.Good.Value)
                        {
                            if (m_CurrentRequest.Query.Data != null)
                                m_CurrentRequest.AsyncResult.Response.Data = m_CurrentModbusResponseData;
                            else
                            {
                                if (m_CurrentRequest.AsyncResult.Response.BulkData == null)
                                    m_CurrentRequest.AsyncResult.Response.BulkData = new System.Collections.Generic.List<byte[]>();
                                m_CurrentRequest.AsyncResult.Response.BulkData.Add(m_CurrentModbusResponseData);
                            }
                        }

                        // The first failed frame ends a bulk request: replies already added stay
                        // in BulkData, and the remaining frames are not sent.
                        if (m_ErrorCode != StatusCode.Good.Value)
                        {
                            break;
                        }
                    }


                    // Set only after every result of the request has been written.
                    m_CurrentRequest.AsyncResult.IsCompleted = true;

                    // Clearing these keeps the previous request's reply and diagnostics out of the
                    // next one.
                    m_CurrentModbusResponseData = null;
                    m_CurrentDiagnosticInfo = null;
                    m_CurrentRequest = null;
                    
                }
                catch (Exception e)
                {
                    // The exception is logged and the loop goes on with the next request.
                    s_Log.Error(e);
                }
            }
            //Close serial port
            CloseSerialPort();
            // Cleared only after the port is closed, and this is what Shutdown waits for.
            m_IsRunning = false;

            SerialPortMonitorService.PortsChanged -= SerialPortMonitorService_PortsChanged;
        }

        /// <summary>
        /// Send out Modbus formatted request to device and process device's response.
        /// </summary>
        private void SendAndReceiveModbusData()
        {
            // Loops over m_SendState until a state returns; m_StopMaster also ends the loop,
            // leaving the frame's status as it stood.
            FrameProcessStatus frameProcessStatus = FrameProcessStatus.None;
            while (!m_StopMaster)
            {
                switch (m_SendState)
                {
                    case ModbusMasterRequestState.Send:
                        try
                        {
                            // With the port closed nothing is written, and the frame ends with the
                            // 0x80AE0000u code and no retry.
                            if (_IsPortOpened)
                            {
                                if (Send())
                                {
                                    // A fresh ModbusFrame per attempt keeps fields decoded on an
                                    // earlier attempt out of this one; the timer starts only after
                                    // the write.
                                    m_ResponseFrame = new ModbusFrame();
                                    m_Timer.Start(m_TimeoutPeriod);
                                    m_SendState = ModbusMasterRequestState.Receive;
                                }
                                else
                                {
                                
                                    m_ErrorCode = 0x80AE0000u;
                                
                                    m_SendState = ModbusMasterRequestState.Completed;
                                }
                            }
                            else
                            {
                               
                                m_ErrorCode = 0x80AE0000u;

                                m_SendState = ModbusMasterRequestState.Completed;
                            }
                        }

                        catch (System.ComponentModel.Win32Exception ex)
                        {
                          
                            m_CurrentDiagnosticInfo = new DiagnosticInfo((StatusCode)m_ErrorCode);
                            m_CurrentDiagnosticInfo.AdditionalInfo = "Error when writing to serial port :" + ex.Message;
                            // If we weren't able to write to the serial port then it's just as bad as a timeout...
                            m_ErrorCode = StatusCode.BadCommunicationCode;

                            s_Log.Error("Error while writing to serial port " + ex.Message);
                            s_Log.Error(ex);
                           
                            m_SendState = ModbusMasterRequestState.Completed;
                            return;
                        }

                        break;
                    case ModbusMasterRequestState.Receive:
                        // If all of the response data has not been received, let
                        // the zero wait processor continue and try again later.

                        if (!m_Timer.IsExpired)
                        {
                            try
                            {

                               
                                // Reads only what the driver already holds and appends it at
                                // m_CurrentPosition, so a reply split across reads builds up in
                                // one buffer.
                                int bytes = m_SerialPort.BytesToRead;

                                if (bytes > 0)
                                {

                                    int count = m_SerialPort.Read(m_DataBuffer, m_CurrentPosition, bytes);
                                    
                                                                 
                                    m_CurrentPosition += count;

                                    do
                                    {
                                        // The subclass parser runs until it completes, fails or
                                        // runs out of bytes. Each NotEnoughData pauses and reads
                                        // again; if nothing new has arrived the loop is left with
                                        // the state still Receive, so the next pass checks the
                                        // timer again.
                                        frameProcessStatus = ProcessIncomingData();
                                        if (frameProcessStatus == FrameProcessStatus.NotEnoughData)
                                        {
                                            //Delay to let more data come in
                                            Thread.Sleep(BaudRate <= 2400 ? 50 : 5);
                                            bytes = m_SerialPort.BytesToRead;

                                            if (bytes <= 0) break;
                                            count = m_SerialPort.Read(m_DataBuffer, m_CurrentPosition, bytes);
                                            m_CurrentPosition += count;
                                        }


                                    } while (frameProcessStatus != FrameProcessStatus.Error &&
                                             frameProcessStatus != FrameProcessStatus.Completed);

                                    // A completed frame is Good; a parse Error, such as an LRC
                                    // mismatch in ASCII mode, goes to Retry like a timeout.
                                    if (frameProcessStatus == FrameProcessStatus.Completed)
                                    {
                                        m_ErrorCode = StatusCode.Good.Value;

                                        m_SendState = ModbusMasterRequestState.Completed;
                                    }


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
                            catch (System.ComponentModel.Win32Exception ex)
                            {
                                s_Log.Error("Error while reading from serial port " + ex.Message);

                                if (ex.ErrorCode == -2146232800) // port not open...
                                {
                                    m_SerialPort.Dispose();
                                }
                                m_CurrentDiagnosticInfo = new DiagnosticInfo((StatusCode)m_ErrorCode);
                                m_CurrentDiagnosticInfo.AdditionalInfo = "Error when reading from serial port :" + ex.Message;
                                s_Log.Debug("Error while reading from serial port ", ex);
                                m_ErrorCode = StatusCode.BadCommunicationCode;
                               
                                m_SendState = ModbusMasterRequestState.Completed;
                                return;
                            }

                            catch (Exception ex)
                            {
                                s_Log.Error("Error while reading from serial port " + ex.Message);
                                s_Log.Debug("Error while writing to serial port ", ex);
                                m_ErrorCode = StatusCode.BadCommunicationCode;
                                m_CurrentDiagnosticInfo = new DiagnosticInfo((StatusCode)m_ErrorCode);
                                m_CurrentDiagnosticInfo.AdditionalInfo = "Error when reading from serial port :" + ex.Message;
                              
                                m_SendState = ModbusMasterRequestState.Completed;
                                return;
                            }
                        }
                        else
                        {
                            
                         
                            // The timer ran out before a frame completed, so the attempt counts as
                            // a timeout.
                            m_SendState = ModbusMasterRequestState.Retry;

                        }
                        break;
                    case ModbusMasterRequestState.Retry:

                        // RetryCount lives on the request's AsyncResult and is not reset between
                        // BulkData frames, so all frames of a request share it. Example: MaxRetry
                        // 2 allows three sends of a single frame before BadTimeoutCode.
                        if (m_CurrentRequest.AsyncResult.RetryCount < m_CurrentRequest.MaxRetry)
                        {
                            m_CurrentRequest.AsyncResult.RetryCount += 1;
                            // If we timed out, start the process over
                            m_ErrorCode = StatusCode.GoodCode;
                            // After the 5 ms pause the Send state discards whatever the device has
                            // sent so far and writes the frame again.
                            Thread.Sleep(5);
                            m_SendState = ModbusMasterRequestState.Send;
                        }
                        else
                        {
                           
                            // Once retries are used up the frame ends with BadTimeoutCode; this
                            // return skips PrepareReposeData.
                            m_ErrorCode = StatusCode.BadTimeoutCode;
                            m_CurrentDiagnosticInfo = new DiagnosticInfo((StatusCode)m_ErrorCode);
                            m_CurrentDiagnosticInfo.AdditionalInfo = "Timeout occured no/insufficient data received from device";
                            m_SendState = ModbusMasterRequestState.Completed;
                            return;
                        }

                        break;
                    case ModbusMasterRequestState.Completed:

                        // Only this path builds the reply bytes; the exception and final-timeout
                        // paths return without doing so.
                        PrepareReposeData();
                        return;
                }
            }
        }

        /// <summary>
        /// Builds m_CurrentModbusResponseData from the frame the parser marked Ready, using
        /// m_FrameStart and m_ProcessCursorPosition.
        /// </summary>
        private void PrepareReposeData()
        {

            if (m_FrameState == ModbusFrameState.Ready)
            {

                // Count of buffer bytes the parser consumed for this frame, measured from the
                // frame start mark.
                int pModbusDataBufferSize = (m_ProcessCursorPosition - m_FrameStart);

                // Check whether buffer size is sufficient or not for frame processing

                if (pModbusDataBufferSize < 5)
                {
                    s_Log.Info("Couldn't read complete data...");
                }

                if (m_TransmissionMode == ModbusTransmissionMode.ASCII)
                {

                    // Five framing characters are dropped: the ':' (hence m_FrameStart + 1), two
                    // LRC characters, CR and LF. Example: ":010302000A" with two LRC characters
                    // and CR LF spans 15 characters; the 10 hex characters left become the 5 bytes
                    // 01 03 02 00 0A.
                    m_CurrentModbusResponseData = ModbusHelper.ConvertAsciiToRtu(m_DataBuffer, m_FrameStart + 1,
                                                                                 pModbusDataBufferSize - 5);
                }
                else
                {
                    // RTU replies are copied as received, from m_FrameStart on.
                    m_CurrentModbusResponseData = new byte[pModbusDataBufferSize];
                    Array.Copy(m_DataBuffer, m_FrameStart, m_CurrentModbusResponseData, 0, pModbusDataBufferSize);
                }
            }

            // Replies shorter than 5 bytes get a timeout diagnostic naming the retry count; in
            // ASCII mode this includes a 3-byte exception reply such as 01 83 02.
            if (m_CurrentModbusResponseData == null || m_CurrentModbusResponseData.Length < 5)
            {
                m_CurrentDiagnosticInfo = new DiagnosticInfo(StatusCode.BadTimeout);
                m_CurrentDiagnosticInfo.AdditionalInfo = "Failed to perform Modbus IO Operation : Number of retries " + m_CurrentRequest.AsyncResult.RetryCount.ToString();

                  
            }
        }


        /// <summary>
        /// Determines whether the received data holds the given number of bytes past the process cursor.
        /// </summary>
        /// <param name="reqBytes">The required number of bytes.</param>
        /// <returns>
        /// 	<c>true</c> if enough data has been received; otherwise, <c>false</c>.
        /// </returns>
        protected bool HasRequiredData(int reqBytes)
        {
            // Example: with 9 bytes received and the cursor at 7, a request for 2 gives 0 and
            // succeeds, while a request for 4 gives -2 and fails.
            int remainingBytes = m_CurrentPosition - (m_ProcessCursorPosition + reqBytes);
            if (remainingBytes >= 0)
            {
                return true;
            }
            return false;
        }
    }
}
