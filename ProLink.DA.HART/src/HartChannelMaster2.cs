/*
 * Runs a HART master over a serial stream. A background thread polls the port, copies incoming
 * bytes into a pinned buffer and parses them one frame part at a time, while callers queue
 * requests that the same thread writes out. One shared timer both bounds parsing and decides when
 * the thread may transmit: Send runs when no bytes are waiting and the timer has run out, and each
 * parsed frame restarts the timer according to who sent it. A request stays current until a
 * matching slave reply completes it or its retries run out, and its AsyncQueryResult is then
 * marked complete. Connect must run before ExecuteQuery, since it opens the stream and starts the
 * thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using NLog;
using Ninject;

using ProLink.Core;
using ProLink.Core.Util;


namespace ProLink.DA.HART
{
    public class HartChannelMaster2 : IChannel
    {
        #region Construction / Destruction Implementation

        /// <summary>
        /// Requires port, baud rate, parity and stop bits in the properties. The name joins the
        /// connection type and port text with no separator, so type "X" and port "COM1" give
        /// "XCOM1". Connect registers the channel under that name and ReleaseChannel removes it.
        /// _Initialize pins the receive buffer before any read can happen.
        /// </summary>
        public HartChannelMaster2(NamedProperties connectionProperties)
        {
            Guard.ArgumentNotNull(connectionProperties, "connectionProperties");
            Guard.CollectionNotNullOrEmpty(connectionProperties, "connectionProperties");
            Guard.ExpectedKeysPresentInDictionary(connectionProperties, "connectionProperties", ConnectionParams.PORT, ConnectionParams.BAUDRATE, ConnectionParams.PARITY,
                                                  ConnectionParams.STOP_BITS);

            _ConnectionProperties = connectionProperties;
            m_Name = _ConnectionProperties[ConnectionParams.CONNECTION_TYPE].ToString() + _ConnectionProperties[ConnectionParams.PORT];
            _Initialize();
        }


        public bool IsPrimaryMaster
        {
            get { return _MasterType == HartMasterType.PrimaryMaster; }
        }

        /// <summary>
        /// Called by the worker thread when the shared timer runs out, and by ProcessFrame after a
        /// burst frame for the other master. While a request is Ready, each call writes it again
        /// and restarts the timer with TT1, so an unanswered request is rewritten on each expiry.
        /// With MAX_RETRIES 3 the query goes out on calls one to three, and the fourth call marks
        /// it complete without a response. A reply in ProcessFrame sets the state back to None,
        /// which lets the next call dequeue.
        /// </summary>
        public void Send()
        {
            try
            {
                // The worker takes the next queued request once the one before it is answered or
                // has used its retries.
                lock (m_RequestQueue)
                {
                    // Dequeue only when idle, so a request in progress is never replaced; the
                    // retry count restarts for each new request.
                    if (_SendState == DataSendState.None && m_RequestQueue.Count > 0)
                    {
                        m_CurrentRequest = m_RequestQueue.Dequeue();
                        _RetryCount = 0;
                        _SendState = DataSendState.Ready;
                    }
                }
                if (_SendState == DataSendState.Ready)
                {
                    if (_RetryCount < MAX_RETRIES)
                    {
                        // The whole query frame is written, and the count rises before the timer
                        // starts, so it counts writes, not replies.
                        _SerialStream.Write(m_CurrentRequest.Query.Data, 0, m_CurrentRequest.Query.Data.Length);
                        _RetryCount++;
                        _Timer.Start(TT1);
                    }
                    else
                    {
                        // Retries are used up: the caller is released with IsCompleted set, but
                        // Response is not filled here.
                        _RetryCount = 0;
                        m_CurrentRequest.AsyncResult.IsCompleted = true;
                        _SendState = DataSendState.None;
                    }
                }
                else
                {
                    // With no request current and an empty queue, the state simply stays None.
                    _SendState = DataSendState.None;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a write error, drops the current request and releases its
                // waiting caller, so ExecuteQuerySync does not poll for it indefinitely.
                log.Error(ex);
                _RetryCount = 0;
                _SendState = DataSendState.None;
                if (m_CurrentRequest != null)
                {
                    m_CurrentRequest.AsyncResult.IsCompleted = true;
                }
            }
        } //Send

        #region BufferQueue Operations

        public int CurrentPosition
        {
            get { return _CurrentPosition; }
            set { _CurrentPosition = value; }
        } //CurrentPosition

        /// <summary>
        /// Moves the unconsumed bytes, from the end of the last finished frame up to the write end,
        /// to the start of the buffer and shifts the positions by the same amount. With
        /// _FramePosition 600, _CurrentPosition 900 and the cursor at 650, 300 bytes move, the
        /// cursor becomes 50 and the write end becomes 300. Bytes before _FramePosition belong to
        /// frames already handled and are discarded.
        /// </summary>
        public unsafe void Resize()
        {
            int buffCount = 0;
            for (int iCount = _FramePosition; iCount < _CurrentPosition; iCount++)
            {
                // No block copys for safty 
                _ReadBuffer[buffCount] = _ReadBuffer[iCount];
                buffCount++;
            }
            _ProcessCursorPosition =
                _ProcessCursorPosition - _FramePosition;

            _FrameStart = _FrameStart - _FramePosition;
            _CurrentPosition = buffCount;
            _FramePosition = 0;
        } //Resize

        /// <summary>
        /// Returns the address where the next read should land. It compacts first when the write
        /// end plus the 280-byte headroom plus the request would reach MAX_BUFFER: at write end 700
        /// a request of 50 gives 1030, so Resize runs. It does not promise room for the whole
        /// request, so Run also caps the read at MAX_BUFFER minus _CurrentPosition.
        /// </summary>
        public unsafe byte* RequestBuffer(int requestedByes)
        {
            // A single request larger than the whole buffer can never fit and is rejected with an
            // exception.
            if (requestedByes > MAX_BUFFER)
                throw new Exception("Buffer out of range");

            if (((_CurrentPosition + SQUARE_OFF_BUFFER) + requestedByes) >= MAX_BUFFER)
            {
                Resize();
                if (_CurrentPosition >= MAX_BUFFER)
                {
                    // Nothing could be compacted; drop the unframed bytes
                    _CurrentPosition = 0;
                    // The parser is reset together with the data, so it restarts by looking for a
                    // preamble rather than in the middle of a frame.
                    _ProcessCursorPosition = 0;
                    _FrameStart = 0;
                    _FramePosition = 0;
                    _CountingPreample = false;
                    _FrameState = HartFrameState.None;
                    _ResponseFrame.Clear();
                }
            }

            return (_ReadBuffer + _CurrentPosition);
        } //RequestBuffer

        /// <summary>
        /// Called after a read with the byte count actually stored. Run clamps it to zero or more
        /// and to the room left, so the write end stays within the buffer.
        /// </summary>
        public void AdvancePosition(int size)
        {
            _CurrentPosition += size;
        } //AdvancePosition

        /// <summary>
        /// Reports whether enough unread bytes lie beyond the parse cursor for the current frame
        /// part. The test is strict: the bytes after the cursor must exceed nextLength. For Status
        /// (2 bytes) with the cursor at 10, it is true only once _CurrentPosition is 13 or more.
        /// States matched by none of the later branches keep nextLength at 0 and need one unread
        /// byte.
        /// </summary>
        private bool HasRequiredData()
        {
            int nextLength = 0;

            if (_FrameState == HartFrameState.ByteCount &&
                _FrameState == HartFrameState.CheckByte &&
                _FrameState == HartFrameState.Command &&
                _FrameState == HartFrameState.Delimiter &&
                _FrameState == HartFrameState.ByteCount)
            {
                nextLength = 1;
            }
            else if (_FrameState == HartFrameState.Address)
            {
                // A long-address frame carries 5 address bytes, a short one carries 1.
                nextLength = _ResponseFrame.IsLongAddress ? 5 : 1;
            }
            else if (_FrameState == HartFrameState.Status)
            {
                nextLength = 2;
            }
            else if (_FrameState == HartFrameState.Data)
            {
                // The data part waits for the whole payload announced by the byte count.
                nextLength = _ResponseFrame.DataSize;
            }
            else if (_FrameState == HartFrameState.Preample)
            {
                nextLength = 1;
            }

            if ((_CurrentPosition - (_ProcessCursorPosition + nextLength)) > 0)
                return true;

            return false;
        } //HasRequiredData

        #endregion

        #region ProcessBufferQueue

        /// <summary>
        /// Advances the frame state machine over the buffered bytes, one frame part per pass. It
        /// stops when the bytes run out, a frame is complete or the timer expires. A partial frame
        /// stays in _FrameState and the positions, and the next call resumes it. The timer is
        /// started with RT2 here and restarted by several states; Run uses the same timer to decide
        /// when to send, so parsing also shifts the next transmit time. A completed frame goes to
        /// ProcessFrame and the state returns to None.
        /// </summary>
        public unsafe void ProcessIncomingData()
        {
            _Timer.Start(RT2);
            while (HasRequiredData() && _FrameState != HartFrameState.Ready && _Timer.IsExpired == false)
            {
                switch (_FrameState)
                {
                    case HartFrameState.None:
                        // None only arms the preamble search; it consumes no byte.
                        _FrameState = HartFrameState.Preample;
                        _Timer.Start(RT1);
                        break;
                    case HartFrameState.Preample:
                        // A byte other than 0xff ends a preamble run. It is not consumed here, so
                        // it is read again as the delimiter. Three or more 0xff bytes count as a
                        // preamble: FF FF FF 82 makes 82 the delimiter, while FF FF 82 skips 82
                        // and starts over.
                        if (_CountingPreample && _ReadBuffer[_ProcessCursorPosition] != 0xff)
                        {
                            if (_ResponseFrame.PreampleCount > 2)
                            {
                                _FrameState = HartFrameState.Delimiter;
                                // The wait for the delimiter is three times RT1_PRI, which is 915
                                // with the values below.
                                int p = RT1_PRI * 3;
                                _Timer.Start(p);
                            }
                            else
                            {
                                _FrameState = HartFrameState.Preample;
                                _ProcessCursorPosition++;
                                _ResponseFrame.PreampleCount = 0;
                            }
                            _CountingPreample = false;
                        }
                        else if (!_CountingPreample && _ReadBuffer[_ProcessCursorPosition] == 0xff)
                        {
                            // The start time is taken at the first preamble byte, so Dump shows
                            // the frame's time including its preamble.
                            _ResponseFrame.StartTime = DateTime.Now;
                            _CountingPreample = true;
                            _ResponseFrame.PreampleCount = 1;
                            _ProcessCursorPosition++;
                        }
                        else if (_CountingPreample && _ReadBuffer[_ProcessCursorPosition] == 0xff)
                        {
                            _ResponseFrame.PreampleCount++;
                            _ProcessCursorPosition++;
                        }
                        else
                        {
                            // Any other byte outside a preamble is treated as noise and skipped.
                            _ProcessCursorPosition++;
                            _ResponseFrame.PreampleCount = 0;
                            _CountingPreample = false;
                        }
                        break;
                    case HartFrameState.Delimiter:
                        // The delimiter marks where the check byte sum and the copied response
                        // begin; preamble bytes are part of neither.
                        _FrameStart = _ProcessCursorPosition;
                        _ResponseFrame.Delimiter = (HartDelimiter)_ReadBuffer[_ProcessCursorPosition];
                        _ProcessCursorPosition++;
                        _FrameState = HartFrameState.Address;
                        _Timer.Start(1200);
                        break;
                    case HartFrameState.Address:
                    {
                        int AdditionNeeded = _ResponseFrame.IsLongAddress ? 5 : 1;
                        // The first address byte is ORed in; for a long address, each of the 4
                        // later bytes shifts the value left by 8 before being ORed in.
                        _ResponseFrame.Address |= (uint)_ReadBuffer[_ProcessCursorPosition];
                        _ProcessCursorPosition++;
                        for (int i = 1; i < AdditionNeeded; i++)
                        {
                            _ResponseFrame.Address <<= 8;
                            _ResponseFrame.Address |= ((uint)_ReadBuffer[_ProcessCursorPosition]);
                            _ProcessCursorPosition++;
                        }
                        _FrameState = HartFrameState.Command;
                    }
                        break;
                    case HartFrameState.Command:
                        _ResponseFrame.Command = _ReadBuffer[_ProcessCursorPosition];
                        _ProcessCursorPosition++;
                        _FrameState = HartFrameState.ByteCount;
                        break;
                    case HartFrameState.ByteCount:
                        // The byte count becomes both the announced length and the data size, and
                        // the frame's data buffer is sized from it. A count of 0 goes straight to
                        // the check byte.
                        _ResponseFrame.CommandDataLength = _ReadBuffer[_ProcessCursorPosition];
                        _ResponseFrame.DataSize = _ResponseFrame.CommandDataLength;
                        _ResponseFrame.AllocDataBuffer();
                        _ProcessCursorPosition++;
                        if (_ResponseFrame.CommandDataLength == 0)
                        {
                            _FrameState = HartFrameState.CheckByte;
                        }
                        else
                        {
                            _FrameState = HartFrameState.Status;
                        }
                        break;
                    case HartFrameState.Status:
                        // The status part leads to Data only when a payload was announced.
                        if (_ResponseFrame.DataSize != 0)
                        {
                            _FrameState = HartFrameState.Data;
                        }
                        else
                        {
                            _FrameState = HartFrameState.CheckByte;
                        }
                        break;
                    case HartFrameState.Data:
                    {
                        // _DataBuffer is the pinned array behind _ReadBuffer, so this copies the
                        // payload from the same received bytes the cursor points into.
                        byte[] DatBuf = new byte[_ResponseFrame.DataSize];
                        Array.Copy(_DataBuffer, _ProcessCursorPosition, DatBuf, 0, _ResponseFrame.DataSize);
                        _ResponseFrame.Data = DatBuf;
                        _ProcessCursorPosition += _ResponseFrame.DataSize;
                        _FrameState = HartFrameState.CheckByte;
                        break;
                    }
                    case HartFrameState.CheckByte:
                    {
                        // The check byte is the XOR of every byte from the delimiter up to the
                        // byte before it; for frame bytes 0x10 and 0x03 it must be 0x13.
                        _ResponseFrame.CheckSum = _ReadBuffer[_ProcessCursorPosition];
                        byte csum = 0;
                        for (int i = _FrameStart; i < _ProcessCursorPosition; i++)
                        {
                            csum ^= _ReadBuffer[i];
                        }
                        _ResponseFrame.EndTime = DateTime.Now;
                        Dump(_ResponseFrame);
                        // The error flag is reset for each frame and set only on a mismatch;
                        // ProcessFrame uses it to hold back completing the request.
                        _ResponseFrame.CheckSumError = false;
                        if (csum != _ResponseFrame.CheckSum)
                        {
                            Console.ForegroundColor = ConsoleColor.Red;
                            Console.WriteLine("*****Error In Frame****");
                            Console.ForegroundColor = ConsoleColor.White;
                            _ResponseFrame.CheckSumError = true;
                        }
                        // Moving _FramePosition past the check byte marks the whole frame as
                        // consumed, so a later Resize may drop it.
                        _ProcessCursorPosition++;
                        _FramePosition = _ProcessCursorPosition;
                        _FrameState = HartFrameState.Ready;
                    }
                        break;
                } //switch
            } //while

            if (_FrameState == HartFrameState.Ready)
            {
                ProcessFrame();
                _FrameState = HartFrameState.None;
            }
        }

        /// <summary>
        /// The time to wait after a reply before this master may send again. A primary master uses
        /// RT1_SEC (380) and a secondary uses RT1_PRI (305), so the two masters wait different
        /// lengths after the same reply.
        /// </summary>
        private int MasterWaitTime
        {
            get
            {
                if (_MasterType == HartMasterType.PrimaryMaster)
                    return RT1_SEC;
                return RT1_PRI;
            }
        }


        /// <summary>
        /// Acts on a finished frame by its delimiter and the master it concerns, then clears the
        /// frame for the next one. A burst frame addressed to the other master lets this master
        /// send at once. A master-to-slave frame restarts the timer with TT1, so sending waits. A
        /// slave reply meant for this master completes the current request.
        /// </summary>
        public unsafe void ProcessFrame()
        {
            if ((_ResponseFrame.Delimiter == HartDelimiter.BurstFrame) ||
                (_ResponseFrame.Delimiter == HartDelimiter.BurstFrameLong))
            {
                if (_MasterType == HartMasterType.PrimaryMaster && !_ResponseFrame.IsResponseToPrimaryMaster ||
                    _MasterType == HartMasterType.SecondaryMaster && _ResponseFrame.IsResponseToPrimaryMaster)
                {
                    // Send is called directly here, bypassing the timer check in Run.
                    Send();
                }
            }

            if ((_ResponseFrame.Delimiter == HartDelimiter.SlaveToMaster) ||
                (_ResponseFrame.Delimiter == HartDelimiter.SlaveToMasterLong))
            {
                // Only replies for this master's type are taken; replies to the other master are
                // ignored apart from what Dump printed.
                if (_MasterType == HartMasterType.PrimaryMaster && _ResponseFrame.IsResponseToPrimaryMaster ||
                    _MasterType == HartMasterType.SecondaryMaster && !_ResponseFrame.IsResponseToPrimaryMaster)
                {
                    // A frame whose check byte does not match is not taken: the request is sent again
                    // until its retries run out.
                    if (_ResponseFrame.CheckSumError)
                    {
                        log.Info("HartChannelMaster2 :: ProcessFrame() : check byte error, the request is sent again");
                    }
                    else if (_RetryCount < MAX_RETRIES && ((_ResponseFrame.Status1 & CommErrorCode.ERR_BUSY) == CommErrorCode.ERR_BUSY))
                    {
                        // A busy status with retries left is handled like a check byte error:
                        // _SendState stays Ready, so the next timer expiry in Run writes the
                        // request again.
                        log.Info("HartChannelMaster.cs :: ProcessFrame() : Retry count error while connecting with HART Connection !");
                    }
                    else
                    {
                        if (m_CurrentRequest != null)
                        {
                            m_CurrentRequest.AsyncResult.Response.Data = _ResponseFrame.Data;
                        }
                        // Setting None here lets the next Send dequeue the following request.
                        _SendState = DataSendState.None;
                        // The copy runs from the delimiter to the cursor, which has already moved
                        // past the check byte. The caller therefore gets every byte from the
                        // delimiter through the check byte, without the preamble.
                        byte[] respBuffer = new byte[_ProcessCursorPosition - _FrameStart];
                        int cnt = 0;
                        // Copy the frame buffer too
                        for (int iCount = _FrameStart; iCount < _ProcessCursorPosition; iCount++)
                        {
                            respBuffer[cnt] = _ReadBuffer[iCount];
                            cnt++;
                        }

                        if (m_CurrentRequest != null)
                        {
                            // This replaces the payload set above, so the caller sees the full
                            // frame, not just the data part.
                            m_CurrentRequest.AsyncResult.Response.Data = respBuffer;
                            // Completed only once the whole frame is in place for the waiting caller.
                            m_CurrentRequest.AsyncResult.IsCompleted = true;
                        }
                        // The timer restart holds off the next Send for the master wait time.
                        _Timer.Start(MasterWaitTime);
                    }
                }
            }

            if ((_ResponseFrame.Delimiter == HartDelimiter.MasterToSlave) ||
                (_ResponseFrame.Delimiter == HartDelimiter.MasterToSlaveLong))
            {
                // Another master's request is on the line, so sending waits at least TT1 for the
                // slave to reply.
                _Timer.Start(TT1);
            }
            // Clearing here readies _ResponseFrame for the next frame, whatever its type.
            _ResponseFrame.Clear();
        }

        #endregion


        /// <summary>
        /// Ready means the current request is to be written, or written again, on the next Send.
        /// None means no request is in progress and the queue may be read.
        /// </summary>
        private enum DataSendState
        {
            Ready = 0,
            Sent = 1,
            None = 2
        }

        #endregion

        #region Data

        private readonly NamedProperties _ConnectionProperties;
        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Size of the pinned receive buffer, in bytes.
        /// </summary>
        public static readonly int MAX_BUFFER = 1024;
        /// <summary>
        /// Headroom kept free at the buffer's end; RequestBuffer compacts once a read could come
        /// within this many bytes of the end.
        /// </summary>
        private static readonly int SQUARE_OFF_BUFFER = 280;
        /// <summary>
        /// Timing values passed to the shared timer. RT2 bounds one parsing pass and RT1 the wait
        /// for a preamble. RT1_PRI and RT1_SEC are the master wait times, and TT1 is the wait after
        /// a request is sent or seen.
        /// </summary>
        private const int RT2 = 75;
        private const int RT1 = 305; // 305
        private const int RT1_PRI = 305; // 305
        private const int RT1_SEC = 380; // 380
        private const int TT1 = 230; // 230

        /// <summary>
        /// One timer shared by parsing, Send and ProcessFrame; whoever starts it last decides when
        /// Run next sends.
        /// </summary>
        private readonly HiPerfTimer _Timer = new HiPerfTimer();

        private HartSerialStream _SerialStream;

        /// <summary>
        /// Pins _DataBuffer, so _ReadBuffer stays a valid address while the handle is held.
        /// </summary>
        private GCHandle _gchBuffer;
        private unsafe byte* _ReadBuffer; // Address for the incming serial data buffer
        private int _CurrentPosition; // Incoming Data buffer position
        private int _FrameStart; // Mark the beginning of the frame including preample
        /// <summary>
        /// End of the last finished frame; bytes before it may be dropped by Resize.
        /// </summary>
        private int _FramePosition; // Frame Start position
        private int _ProcessCursorPosition; // ProcessLoop Buffer Position
        /// <summary>
        /// True while consecutive 0xff bytes are being counted as a preamble.
        /// </summary>
        private bool _CountingPreample;
        private HartFrameState _FrameState; // Used to mark what frame part we are processing
        private HartMasterType _MasterType = HartMasterType.PrimaryMaster;
        /// <summary>
        /// Backing store of _ReadBuffer; the Data state also reads it directly.
        /// </summary>
        private readonly byte[] _DataBuffer = new byte[MAX_BUFFER];
        private readonly HartFrame _ResponseFrame = new HartFrame();
        private DataSendState _SendState = DataSendState.None;
        public const int MAX_RETRIES = 3;
        /// <summary>
        /// Number of writes of the current request, checked against MAX_RETRIES.
        /// </summary>
        private int _RetryCount = 0;
        /// <summary>
        /// The request being written or waiting for a reply; Send sets it under the queue lock.
        /// </summary>
        private HartRequest m_CurrentRequest;

        #endregion

        #region Properties

        /// <summary>
        /// Chooses which replies and bursts count as this master's, and the wait time after a
        /// reply; the worker thread reads it on every frame.
        /// </summary>
        public HartMasterType MasterType
        {
            get { return _MasterType; }
            set { _MasterType = value; }
        }

        #endregion

        #region Methodss

        /// <summary>
        /// Pins the receive array and keeps its address. This must run before RequestBuffer hands
        /// out pointers, and the constructor ensures that.
        /// </summary>
        protected unsafe void _Initialize()
        {
            _gchBuffer = GCHandle.Alloc(_DataBuffer, GCHandleType.Pinned);
            _ReadBuffer = (byte*)_gchBuffer.AddrOfPinnedObject();
        }

        /// <summary>
        /// Prints one parsed frame to the console, colored by type: yellow for burst, cyan for
        /// master-to-slave, green for slave-to-master. Time fields are not zero-padded, so 9 hours,
        /// 5 minutes, 3 seconds and 7 ms print as 9:5:3.7. The master and burst texts read
        /// _ResponseFrame, which is the frame ProcessIncomingData passes in.
        /// </summary>
        public void Dump(HartFrame frame)
        {
            string frameString="";
            string startTimeLine = "Frame Start Time: " +
                       frame.StartTime.Hour + ":" + frame.StartTime.Minute + ":" + frame.StartTime.Second +
                       "." +
                       frame.StartTime.Millisecond;
            string endTimeLine = "Frame End Time: " +
                           frame.EndTime.Hour + ":" + frame.EndTime.Minute + ":" + frame.EndTime.Second + "." +
                           frame.EndTime.Millisecond;
            
            
            if ((frame.Delimiter == HartDelimiter.BurstFrame) || (frame.Delimiter == HartDelimiter.BurstFrameLong))
            {
                Console.ForegroundColor = ConsoleColor.Yellow;

                if (_ResponseFrame.IsResponseToPrimaryMaster)
                {
                    frameString += "Burst(Primary)";
                }
                else
                {
                    frameString += "Burst(Secondary)";
                }
            }

            if ((_ResponseFrame.Delimiter == HartDelimiter.MasterToSlave) ||
                (_ResponseFrame.Delimiter == HartDelimiter.MasterToSlaveLong))
            {
                Console.ForegroundColor = ConsoleColor.Cyan;
                frameString += "Master -> Slave";
            }

            if ((frame.Delimiter == HartDelimiter.SlaveToMaster) || (frame.Delimiter == HartDelimiter.SlaveToMasterLong))
            {
                Console.ForegroundColor = ConsoleColor.Green;
                frameString += "Slave -> Master";
            }

            Console.WriteLine(startTimeLine);
            Console.WriteLine(endTimeLine);
            Console.WriteLine(frameString);
            Console.WriteLine("Preample Count : {0}\n" +
                              "Delimitter     : {1}\n" +
                              "Address        : {2}\n" +
                              "Command        : {3}\n" +
                              "Data Length    : {4}\n\n", frame.PreampleCount, frame.Delimiter, frame.Address,
                              frame.Command, frame.CommandDataLength);
            // Restores the white foreground after the frame is printed.
            Console.ForegroundColor = ConsoleColor.White;
        }



        /// <summary>
        /// Set by Shutdown and ReleaseChannel; Run checks it once per loop pass.
        /// </summary>
        public bool StopMaster { get; set; }

        /// <summary>
        /// The channel's worker loop. Each pass either reads and parses waiting bytes or, when none
        /// are waiting and the shared timer has run out, lets Send write the next or repeated
        /// request. Receiving always wins over sending, so this master sends only after a quiet
        /// period. The 1 ms sleep per pass keeps the loop from spinning.
        /// </summary>
        public unsafe void Run()
        {
            Console.WriteLine("Running on Thread");
            // The first send can happen only after one RT1 period, and parsing starts by looking
            // for a preamble.
            _Timer.Start(RT1);
            _FrameState = HartFrameState.None;

            while (!StopMaster)
            {
                // Check the serial stream
                int act = _SerialStream.ReadBufferQueueLength();
                if (act > 0)
                {
                    // Receive the buffer
                    byte* buf = RequestBuffer(Math.Min(act, MAX_BUFFER));
                    // The read is capped by the room left after RequestBuffer, which may have
                    // compacted or reset the positions; with no room, nothing is read this pass.
                    int count = Math.Min(act, MAX_BUFFER - _CurrentPosition);
                    int ret = count > 0 ? _SerialStream.Read(buf, 0, count) : 0;
                    AdvancePosition(Math.Max(0, Math.Min(ret, count)));
                    ProcessIncomingData();
                }
                else if (_Timer.IsExpired)
                {
                    // The colors are set and then put back to white on black, leaving the console
                    // as it was.
                    Console.ForegroundColor = ConsoleColor.Black;
                    Console.BackgroundColor = ConsoleColor.White;
                    Console.ForegroundColor = ConsoleColor.White;
                    Console.BackgroundColor = ConsoleColor.Black;

                    Send();
                }

                Thread.Sleep(1);
            }
        }

        public Thread Start()
        {
            // The thread is a background thread, so it does not keep the process alive once the
            // other threads end.
            Thread t = new Thread(Run) { IsBackground = true };
            t.Start();

            return t;
        }


        #region IChannel members

        /// <summary>
        /// Parses the connection settings, opens and configures the serial stream, registers the
        /// channel by name and starts the worker thread. Parsing failures are logged and rethrown.
        /// returnValue is only ever Good, so registration follows every successful parse.
        /// </summary>
        public StatusCode Connect(out DiagnosticInfo diagnosticInfo)
        {
            StatusCode returnValue = StatusCode.Good;
            diagnosticInfo = new DiagnosticInfo();

            diagnosticInfo.AdditionalInfo = "Connection to serial port";
            

            if (_ConnectionProperties == null)
            {
                throw new ArgumentNullException("connectionProperties");
            }
            if (_ConnectionProperties.Count == 0)
            {
                throw new ArgumentException("Empty properties", "connectionProperties");
            }
            

            string port = "";
            uint baudRate = 0;
            byte parity;
            byte stopBits;

            
            try
            {
                // The port must be a string; the other three are converted, so numeric text such
                // as "9600" is accepted.
                port = ((string) _ConnectionProperties[ConnectionParams.PORT]);
                baudRate = Convert.ToUInt32(_ConnectionProperties[ConnectionParams.BAUDRATE]);
                parity = Convert.ToByte(_ConnectionProperties[ConnectionParams.PARITY]);
                stopBits = Convert.ToByte(_ConnectionProperties[ConnectionParams.STOP_BITS]);
            }
            catch (Exception ex)
            {
                log.Error("Error while initializing modbus channel. " + ex.Message);
                log.Debug("Exception occured during connection parameter parsing : ", ex);
                throw;
            }

            _SerialStream = new HartSerialStream(port, FileAccess.ReadWrite);
            _SerialStream.ConverterTogglesRTS =
                Convert.ToBoolean(_ConnectionProperties[ConnectionParams.TOGGLES_RTS]);

            // Settings between BeginCommStateUpdate and CompleteCommStateUpdate are applied
            // together: 8 data bits, binary mode, parity checking with the given scheme, the given
            // stop bits, no CTS flow control, and DTR and RTS control set to 1.
            _SerialStream.BeginCommStateUpdate();
            _SerialStream.BaudRate = baudRate;
            _SerialStream.ByteSize = 8;
            _SerialStream.Null = false;
            _SerialStream.Binary = true;
            _SerialStream.OutxCtsFlow = false;

            _SerialStream.ParityCheck = true;
            _SerialStream.ParityScheme = parity;
            _SerialStream.StopBits = stopBits;

            _SerialStream.DtrControl = 1;
            _SerialStream.RtsControl = 1;
            _SerialStream.CompleteCommStateUpdate();

            //If connection is succeeded then only registry will be added else not
            if (StatusCode.IsGood(returnValue))
            {
                ObjectRegistry.RegisterComponentInstance(m_Name, typeof(IChannel), this);
            }
            // Pauses before the worker starts; the thread Start returns is not kept.
            Thread.Sleep(500);
            Start();

            return returnValue;
        }

        
        private readonly List<IDataSource> _Devices=new List<IDataSource>();
        /// <summary>
        /// Queues the query for the worker thread and returns at once with an AsyncQueryResult that
        /// Send or ProcessFrame later completes. The lock is the one Send takes, so requests are
        /// taken in the order queued.
        /// </summary>
        public IAsyncResult ExecuteQuery(ChannelQuery query, int maxRetry,IOPriority priority)
        {
            Guard.ArgumentNotNull(query, "query");
            Guard.ArgumentNotNull(query.Data, "query.Data");

            // Connect creates the stream, so queries made before Connect are refused.
            if (_SerialStream == null)
            {
                throw new NullReferenceException("Serial port is not opened");
            }
            if (query.Data.Length == 0)
            {
                throw new ArgumentException("Output data buffer is empty", "query.Data");
            }

            lock (m_RequestQueue)
            {
                asyncResult = new AsyncQueryResult();
                HartRequest hartRequest=new HartRequest();
                hartRequest.Query = query;
                hartRequest.MaxRetry = maxRetry;
                hartRequest.AsyncResult = asyncResult;
                hartRequest.Priority = priority;
                m_RequestQueue.Enqueue(hartRequest);

                return asyncResult;
            }
        }
        private readonly Queue<HartRequest> m_RequestQueue=new Queue<HartRequest>();

        /// <summary>
        /// Blocks the caller, polling every 5 ms, until the worker marks the request complete,
        /// either with a reply or after its retries run out. In the second case Response.Data is
        /// not set by this channel.
        /// </summary>
        public ChannelResponse ExecuteQuerySync(ChannelQuery query, int maxRetry,IOPriority priority)
        {
            AsyncQueryResult asyncResult = (AsyncQueryResult) ExecuteQuery(query, maxRetry, priority);

            while (asyncResult.IsCompleted == false)
            {
                Thread.Sleep(5);
            }

            return asyncResult.Response;
        }

        /// <summary>
        /// Asks the worker to stop, then waits while IsRunning is set, for at most 1000 on a fresh
        /// timer, and logs. It does not close the serial stream.
        /// </summary>
        public void Shutdown()
        {
            StopMaster = true;
            HiPerfTimer timer = new HiPerfTimer();
            timer.Start(1000);
            while (m_IsRunning && !timer.IsExpired)
            {
                Thread.Sleep(10);
            }
            log.Info("Shutting down the serial port master");
        }
        #endregion

        #region IChannel Members

        public NamedProperties Settings
        {
            get { return _ConnectionProperties; }
        }
        #endregion

        /// <summary>
        /// The last result handed out by ExecuteQuery; each call replaces it.
        /// </summary>
        private AsyncQueryResult asyncResult;
        /// <summary>
        /// Read by Shutdown and ReleaseChannel while they wait for the worker; it is set through
        /// IsRunning.
        /// </summary>
        private bool m_IsRunning;
        internal bool IsRunning
        {
            get { return m_IsRunning; } set { m_IsRunning = value; }
        }

        private int _ReferenceCount;

        private string m_Name;
        public string Name
        { get { return m_Name; } set { m_Name = value; } }

        /// <summary>
        /// Each data source that uses the channel adds one reference, and the list and count grow
        /// together.
        /// </summary>
        public void RequestChannel(IDataSource dataSource)
        {
            _Devices.Add(dataSource);
            _ReferenceCount++;
        }

        /// <summary>
        /// When the last reference goes, the worker is told to stop, the name is removed from the
        /// registry and the stream is closed. The call then waits, with no time limit, while
        /// IsRunning stays set. Releasing a source that is not in the list still lowers the count.
        /// </summary>
        public void ReleaseChannel(IDataSource dataSource)
        {
            _Devices.Remove(dataSource);
            _ReferenceCount--;
            if (_ReferenceCount<=0)
            {
                StopMaster = true;
                ObjectRegistry.RemoveComponentInstance(m_Name, typeof(IChannel));
                _SerialStream.Close();
                while (IsRunning)
                {
                    System.Threading.Thread.Sleep(10);
                }
            }
        }
        #endregion
    }
}
