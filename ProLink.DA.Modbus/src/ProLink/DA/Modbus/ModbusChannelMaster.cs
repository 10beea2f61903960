/*
 * Runs a serial Modbus master over a port whose settings come from a property dictionary. Connect
 * opens and configures the port, derives a response timeout from the character time and
 * transmission mode, then calls Startup, which starts a background thread running Run. Run is a
 * state machine: it takes requests off RequestQueue, writes each query, and appends reply bytes to
 * a shared buffer. A derived class's ProcessIncomingData parses those bytes, timeouts and frame
 * errors are retried up to the request's MaxRetry, and Respond fills the request's AsyncResult.
 * Shutdown sets the stop flag, and the worker thread closes the port as it exits.
 */
using System;
using System.Threading;
using System.ComponentModel;
using log4net;

using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.Modbus
{
	public abstract class ModbusChannelMaster : ModbusChannelBase, IChannel
	{
		private Thread				m_MasterThread;
		/// <summary>
		/// Created by Connect; Startup refuses to run while this is null.
		/// </summary>
		internal ISerialPort				m_SerialPort;

		static readonly ILog log = LogManager.GetLogger(typeof(ModbusChannelMaster));
		#region Constructor

		/// <summary>
		/// Rejects a null or empty dictionary, or one missing any of the four port keys, before
		/// anything is stored.
		/// </summary>
		public ModbusChannelMaster(NamedProperties connectionProperties)
		{
			Guard.ArgumentNotNull(connectionProperties, "connectionProperties");
			Guard.CollectionNotNullOrEmpty(connectionProperties, "connectionProperties");
			Guard.ExpectedKeysPresentInDictionary(
					connectionProperties,
					"connectionProperties",
					"PORT",
					"BAUDRATE",
					"PARITY",
					"STOP_BITS");
			this._ConnectionProperties = connectionProperties;
		}
		
		#endregion

		#region Properties

		/// <summary>
		/// The value in effect when Connect runs picks the timeout formula, and Startup uses it for
		/// the thread name.
		/// </summary>
		public int TransmissionMode
		{
			get
			{
				return m_TransmissionMode;
			}
			set
			{
				m_TransmissionMode = value;
			}
		}

		#endregion

		#region Methods

		#region Connect

		/// <summary>
		/// A failure while parsing the properties is rethrown to the caller. A Win32Exception while
		/// opening or configuring the port is instead returned as BadCommunicationError with filled
		/// diagnostics. Any other exception propagates.
		/// </summary>
		public StatusCode Connect(out DiagnosticInfo diagnosticInfo)
		{
			StatusCode statusCode = StatusCode.Good;
			diagnosticInfo = new DiagnosticInfo();
			diagnosticInfo.AdditionalInfo = "Connection to serial port";

			//VALIDATE mandatory _CONNECTIONPROPERTIES
			if(_ConnectionProperties == null)
			{
				throw new ArgumentNullException("connectionProperties");
			}
			// Repeats the constructor's checks because Connect reads the stored field, not a
			// parameter.
			if(_ConnectionProperties.Count ==0)
			{
				throw new ArgumentException("Empty properties", "connectionProperties");
			}

			string portName ="";
			uint baudRate =0;
			byte parity, stopBits;
			try
			{
				portName = (string)_ConnectionProperties["PORT"];
				baudRate = Convert.ToUInt32(_ConnectionProperties["BAUDRATE"]);
				parity = Convert.ToByte(_ConnectionProperties["PARITY"]);
				stopBits = Convert.ToByte(_ConnectionProperties["STOP_BITS"]);
			}
			catch(Exception ex)
			{
				log.Error("Error while initializing modbus channel. " + ex.Message);
				log.Debug("Exception occured during connection parameter parsing : ", ex);
				throw;
			}

			try
			{
				log.Info("Opening Modbus serial port " + portName);
				m_SerialPort = new ModbusSerialPort(portName);
				log.Info("Modbus Serial port " + portName + " opened successfully");

				m_SerialPort.BeginCommStateUpdate();
				m_SerialPort.BaudRate = baudRate;
				m_SerialPort.Null = false;
				m_SerialPort.Parity = parity;
				m_SerialPort.ParityCheck = true;
				m_SerialPort.StopBits = stopBits;

				//Assert RTS and DTR
				m_SerialPort.DtrControl = 1;
				m_SerialPort.RtsControl = 1;

				m_SerialPort.CompleteCommStateUpdate();
				//Give the driver some time to setup the serial port
				Thread.Sleep(500);

				// Initialize runs after the port settings are applied and before the timeout is
				// derived from them.
				this.Initialize();

				//Set the serial port timeout period
				//Calculate the timeout period from baud rate, number of stop bits, data bits and parity
				int totalParam = 1;
				// Bits per character: one start bit plus data bits, stop bits and an optional
				// parity bit. With 8 data bits, 1 stop bit and parity this gives 11.
				totalParam += m_SerialPort.ByteSize;
				totalParam += m_SerialPort.StopBits;
				if (m_SerialPort.ParityCheck)
				{
					totalParam += 1;
				}
				//Calculate the time to transmit a byte
				float chartime = (totalParam / (float)m_SerialPort.BaudRate);
				//Default timeout interval 1 second
				int timeout = 1000;
				if (m_TransmissionMode == ModbusTransmissionMode.ASCII)
				{
					// At 9600 baud with 11 bits, chartime is about 0.00115 s. In ASCII mode this
					// gives 1001 ms.
					timeout = (int)(1000 * (chartime + 1));
				}
				else if (m_TransmissionMode == ModbusTransmissionMode.RTU)
				{
					// RTU allows about 257 character times. With the numbers above that is about
					// 294 ms, so m_TimeoutPeriod becomes 344. Any other mode keeps 1000 + 50.
					timeout = (int)(1000 * ( chartime + (chartime * (256) ) ) );
				}
				//Add 50 milliseconds to account for Thread scheduling latency
				m_TimeoutPeriod = timeout + 50;
				// The driver's read interval gets the timeout without the 50 ms margin; only
				// m_TimeoutPeriod includes it.
				m_SerialPort.SetReadIntervalTimeout((uint)timeout);

				Thread.Sleep(500);
				this.Startup();

			}
			catch(Win32Exception e)
			{
				string msg = "Couldn't open Modbus Serial port " + portName + ".";
				msg += "\r\nPort Attributes: \r\n";
				msg += NamedProperties.ToActivityLogString(_ConnectionProperties);
				msg += "\r\n";
				log.Error(msg, e);
				statusCode = StatusCode.BadCommunicationError;
				diagnosticInfo = new DiagnosticInfo(	statusCode, 
																ProLinkNamespace.Connection, 
																SerialPortErrors.SerialPortNotOpen,
																msg);
				diagnosticInfo.PropertyString = _ConnectionProperties.ToString();
				diagnosticInfo.Data = e.ToString();
			}
			return statusCode;
		}
		/// <summary>
		/// Returns only after Run has set _ThreadStarted, so the caller knows the loop is live when
		/// Connect finishes.
		/// </summary>
		internal void Startup()
		{
			if(m_SerialPort==null)
			{
				throw new NullReferenceException("Serial port is not initialized");
			}

			//Create a data processing thread and start it
			m_MasterThread = new Thread(new ThreadStart(Run));
			// As a background thread it does not keep the process alive. A normal stop still
			// relies on Shutdown setting the stop flag.
			m_MasterThread.IsBackground = true;
			m_MasterThread.Name = "ModbusMasterThread-" + ((m_TransmissionMode == ModbusTransmissionMode.RTU)?"RTU":"ASCII") + "-" + m_SerialPort.FileName;
			m_MasterThread.Start();
			while( _ThreadStarted == false )
			{
				Thread.Sleep(5);
			}

			log.Info("Started Modbus Channel on " + m_SerialPort.FileName + " On " + (m_TransmissionMode == ModbusTransmissionMode.RTU ? "RTU Mode" : "ASCII Mode"));
		}
		#endregion

		#region

		/// <summary>
		/// Clears parse state before each write, including retries, so bytes from an earlier
		/// attempt are not mixed into the new reply. The rethrow lets Run's Send state end the
		/// request.
		/// </summary>
		internal void Send()
		{
			try
			{
				Reset();
				m_FrameState = ModbusFrameState.None;

				m_SerialPort.Write(m_CurrentRequest.Query.Data, 0, m_CurrentRequest.Query.Data.Length);
			}
			catch(Exception e)
			{
				log.Error("Error while writing to serial port " + e.Message);
	            log.Debug("Error while writing to serial port ", e);
				throw;
			}
		}

		//Abstracts
		protected abstract void Initialize();

		#endregion

		#region Shutdown
		
		/// <summary>
		/// Returns after at most about one second, whether or not the loop has finished and closed
		/// the port.
		/// </summary>
		public void Shutdown()
		{
			//Instruct the worker thread to stop
			StopMaster = true;
			//Wait for maximum 1 second
			HiPerfTimer timer = new HiPerfTimer();
			timer.Start(1000);
			while(m_IsRunning && !timer.IsExpired )
			{
				Thread.Sleep(10);
			}
			log.Info("Shutting down the serial port master");
		}
		#endregion

		#region Thread Run
		/// <summary>
		/// Sets _ThreadStarted first, releasing the wait in Startup.
		/// </summary>
		private void Run()
		{
			_ThreadStarted = true;
			m_IsRunning = true;

			//Clean the Serial port buffer
			int bytesToRead;
			try
			{
				bytesToRead = m_SerialPort.ReadBufferQueueLength();
				if (bytesToRead > 0)
				{
					// Reads bytes already waiting in the driver before the first request, so they
					// are not taken as part of a reply; Reset follows.
					m_SerialPort.Read(m_DataBuffer, m_CurrentPosition, bytesToRead);
				}
			}
			catch(Exception ex)
			{
				log.Error("Exception occurred while reading data from serial port", ex);
			}

			Reset();

			//Start the message processing loop
			FrameProcessStatus result = FrameProcessStatus.None;
			// m_SendState only moves None → Ready → Send → Receive → (Retry → Send)* → Completed →
			// None. Each pass of the loop handles one state.
			while(!m_StopMaster)
			{
				//Check for the state of the serial port
				try
				{
					switch(m_SendState)
					{
					case ModbusMasterRequestState.None:
                       
						if(this.RequestQueue.Count > 0)
						{
							//Fetch the data from the Q
							m_SendState = ModbusMasterRequestState.Ready;
							m_ErrorCode = StatusCode.GoodCode;
						}
						else
						{
							Thread.Sleep(5);
						}
						break;
					case ModbusMasterRequestState.Ready:
						// A null entry sends the loop back to None; continue skips the rest of
						// this pass.
						m_CurrentRequest = this.RequestQueue.Dequeue();
						if(m_CurrentRequest == null)
						{
							m_SendState = ModbusMasterRequestState.None;
							continue;
						}
						m_SendState = ModbusMasterRequestState.Send;
						break;

					case ModbusMasterRequestState.Send:
						try
						{
							this.Send();
							m_ResponseFrame = new ModbusFrame();
							// The timer starts after the write, so the wait covers only the reply.
							m_Timer.Start(m_TimeoutPeriod);	//Start the timer to wait for the response
							m_SendState = ModbusMasterRequestState.Receive;
						}
						catch(Exception)
						{
							m_CurrentRequest.AsyncResult.Response.DiagnosticInfo = new DiagnosticInfo((StatusCode)m_ErrorCode);
							m_CurrentRequest.AsyncResult.Response.DiagnosticInfo.AdditionalInfo = "Error While writing to serial port";
							m_ErrorCode = StatusCode.BadCommunicationCode;
							m_SendState = ModbusMasterRequestState.Completed;
						}
						break;

					case ModbusMasterRequestState.Receive:
						//Wait till the timer expires
						if(!m_Timer.IsExpired)
						{
							try
							{
								// Read if any bytes available
								bytesToRead = m_SerialPort.ReadBufferQueueLength();
								if(bytesToRead > 0)
								{
									// Bytes are appended at m_CurrentPosition, so a reply arriving
									// in several reads builds up in m_DataBuffer.
									int bytesRead = m_SerialPort.Read(m_DataBuffer, m_CurrentPosition, bytesToRead);
									m_CurrentPosition += bytesRead;

									//By calling ProcessIncomingData till we get an exit condition
									//we avoid looping multiple times, however the end of message 
									//character will not be detected till the read timer expires
									result = FrameProcessStatus.None;
									// NotEnoughData leaves the state at Receive, so more bytes are
									// read until the timer runs out.
									while(result != FrameProcessStatus.NotEnoughData &&
										result != FrameProcessStatus.Error &&
										result != FrameProcessStatus.Completed)
									{
										result = ProcessIncomingData();
									}
									if(result == FrameProcessStatus.Completed)
									{
										m_SendState = ModbusMasterRequestState.Completed;
									}
									if(result == FrameProcessStatus.Error)
									{
										// A malformed frame is treated like a missing reply and
										// goes through the retry count.
										m_SendState = ModbusMasterRequestState.Retry;
									}
								}
								else
								{
									//Give the cpu a break
									Thread.Sleep(5);
								}
							}
							catch(Win32Exception ex)
							{
								log.Error("Error while reading from serial port " + ex.Message);
								log.Debug("Error while reading from serial port ", ex);
								m_ErrorCode = StatusCode.BadCommunicationCode;
								m_SendState = ModbusMasterRequestState.Completed;
							}
							catch(Exception ex)
							{
								log.Error("Error while reading from serial port " + ex.Message);
								log.Debug("Error while writing to serial port ", ex);
								m_ErrorCode = StatusCode.BadCommunicationCode;
								m_SendState = ModbusMasterRequestState.Completed;
							}
						}
						else
						{
							m_SendState = ModbusMasterRequestState.Retry;
						}
						break;

					case ModbusMasterRequestState.Retry:
						//The response was not received, retry the specified number of times
						if(m_CurrentRequest.AsyncResult.RetryCount < m_CurrentRequest.MaxRetry)
						{
							m_CurrentRequest.AsyncResult.RetryCount++;
							m_ErrorCode = StatusCode.GoodCode;
							//Wait for a while and then retry
							Thread.Sleep(20);
							m_SendState = ModbusMasterRequestState.Send;
						}
						else
						{
							m_SendState = ModbusMasterRequestState.Completed;
							m_ErrorCode = StatusCode.BadTimeoutCode;
						}
						break;

					// Every path except the outer catch reaches this state, so each dequeued
					// request gets Respond exactly once.
					case ModbusMasterRequestState.Completed:
						//Signal for completion for asynchronous modes
						this.Respond();
						m_SendState = ModbusMasterRequestState.None;
						break;
					}
				}
				catch(Exception ex)
				{
					log.Error("Error in modbus processing ", ex);
					// An unexpected exception drops the current request without calling Respond,
					// and the loop returns to polling the queue.
					m_SendState = ModbusMasterRequestState.None;
					Thread.Sleep(10);
				}
			}
			
			//Close the serial port
			string fileName = m_SerialPort.FileName;
			// The worker thread closes the port after the loop exits, so Shutdown itself never
			// touches the port.
			m_SerialPort.Close();

			log.Info("Modbus Channel on " + fileName + " is closed");
			m_IsRunning = false;
		}
		#endregion

		#region ProcessIncomingData
		protected abstract FrameProcessStatus ProcessIncomingData();
		#endregion

		#region Respond

		/// <summary>
		/// Builds Response.Data only when the parser marked a frame Ready. Otherwise Data keeps
		/// whatever it held, and short or missing data is reported as BadTimeout.
		/// </summary>
		private void Respond()
		{
			if(m_FrameState == ModbusFrameState.Ready)
			{
				// The frame runs from m_FrameStart up to the parse cursor. In ASCII, a frameLen of
				// 17 converts 12 characters starting one byte after m_FrameStart.
				int frameLen = m_ProcessCursorPosition - m_FrameStart;
				if( frameLen < 5)
				{
					log.Info("Couldn't read complete data...");
				}
				if (m_TransmissionMode == ModbusTransmissionMode.ASCII)
				{
					m_CurrentRequest.AsyncResult.Response.Data = ModbusHelper.ConvertAsciiToRtu(m_DataBuffer, m_FrameStart + 1, frameLen - 5);		 //Start from the slave address and end before the checksum and the Carriage return
				}
				else
				{
					// RTU data is copied as received, frame bytes unchanged.
					m_CurrentRequest.AsyncResult.Response.Data = new Byte[frameLen];
					Array.Copy(m_DataBuffer, m_FrameStart, m_CurrentRequest.AsyncResult.Response.Data, 0, frameLen);
				}
			}

			if(m_CurrentRequest.AsyncResult.Response.Data == null || m_CurrentRequest.AsyncResult.Response.Data.Length < 5)
			{
                m_CurrentRequest.AsyncResult.Response.DiagnosticInfo = new DiagnosticInfo(StatusCode.BadTimeout);
				m_CurrentRequest.AsyncResult.Response.DiagnosticInfo.AdditionalInfo = "Failed to perform Modbus IO Operation : Number of retries " + m_CurrentRequest.AsyncResult.RetryCount.ToString();
			}

			// IsCompleted is set last, so anyone waiting on it sees Data, StatusCode and
			// DiagnosticInfo already filled.
			m_CurrentRequest.AsyncResult.Response.StatusCode = m_ErrorCode;
			//Signal for completion for asynchronous modes
			m_CurrentRequest.AsyncResult.IsCompleted = true;
		}
		#endregion

		//Helper methods for frame processing
		protected bool HasRequiredData(int reqBytes)
		{
			// True when reqBytes unparsed bytes remain. With position 10 and cursor 6, reqBytes 4
			// gives true and reqBytes 5 gives false.
			if(m_CurrentPosition - (m_ProcessCursorPosition + reqBytes) >= 0)
			{
				return true;
			}
			return false;
		}

		#endregion
	}
}
