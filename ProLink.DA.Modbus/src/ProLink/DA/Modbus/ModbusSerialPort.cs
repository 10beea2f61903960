#region Using Directives

using NLog;

using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;

#endregion

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// The ModbusSerialPort class represents a communication port
    /// </summary>
    public class ModbusSerialPort
        : ISerialPort
    {

        #region Private Data

        /// <summary>
        /// Name of device file.
        /// </summary>
        private string m_FileName;

        #endregion

        #region API1 - Common

        /// <summary>
        /// Gets the device file name
        /// </summary>
        public string FileName
        {
            get { return m_FileName; }
        }

        /// <summary>
        /// Locks the serial port config so that several changes can be
        /// committed together by a call to CompleteCommStateUpdate
        /// </summary>
        /// <returns></returns>
        public bool BeginCommStateUpdate()
        {
			// Calls may nest. Only the outermost Begin reads the device state into _CommState, and
			// only the outermost Complete writes it back. The count is incremented even when
			// GetCommState fails, so every Begin must be paired with a Complete.
			bool rc = true;

            // if we're NOT inside an update block then lock the COMM state
            // so we can perform multiple updates and then release the lock
            if (_CommStateUpdateLockCount == 0)
            {
                // This read replaces the whole cached DCB, so property changes made before the
                // outermost Begin are discarded here.
                rc = GetCommState(m_FileHandle, ref _CommState);
                if (rc)
                {
                    // Marking the state dirty as soon as it is read means the outermost Complete
                    // always calls SetCommState, even if no property was changed.
                    _CommStateDirty = true;
                }
            }
            // now increment our lock count
            _CommStateUpdateLockCount++;
            return rc;
        }

        /// <summary>
        /// Unlocks the serial port and commits the config if any changes made
        /// since the call to BeginCommStateUpdate
        /// </summary>
        /// <returns></returns>
        public bool CompleteCommStateUpdate()
        {
			if (m_FileHandle == IntPtr.Zero)
				throw new System.IO.IOException("Invalid handle. Port is not opened");

            bool rc = true;

            // if there is no outstanding BeginCommStateUpdate call,
            // then return false
            if (_CommStateUpdateLockCount == 0)
            {
                // An unmatched Complete leaves the count at zero and commits nothing.
                return false;
            }
            // decrement the count
            _CommStateUpdateLockCount--;
            // if we're back to 0
            if (_CommStateUpdateLockCount == 0)
            {
                // and we're dirty
                if (_CommStateDirty)
                {
                    // then commit our changes
                    rc = SetCommState(m_FileHandle, ref _CommState);
                }
            }

            return rc;
        }


        private int _CommStateUpdateLockCount;
        private bool _CommStateDirty;
        private DCB _CommState;

        /// <summary>
        /// The property setters below only change the cached DCB. They reach the device only when
        /// the outermost CompleteCommStateUpdate runs, and the getters show device values only
        /// after a BeginCommStateUpdate.
        /// </summary>
        public uint BaudRate
        {
            get { return _CommState.BaudRate; }
            set
            {
                _CommState.BaudRate = value;
                _CommStateDirty = true;
            }
        }

        public bool Binary
        {
            get { return _CommState.fBinary != 0; }
            set
            {
                _CommState.fBinary = value ? (uint)1 : (uint)0;
                _CommStateDirty = true;
            }
        }

        public bool ParityCheck
        {
            get { return _CommState.fParity != 0; }
            set
            {
                _CommState.fParity = value ? (uint)1 : (uint)0;
                _CommStateDirty = true;
            }
        }

        public bool OutxCtsFlow
        {
            get { return _CommState.fOutxCtsFlow != 0; }
            set
            {
                _CommState.fOutxCtsFlow = value ? (uint)1 : (uint)0;
                _CommStateDirty = true;
            }
        }

        public bool OutxDsrFlow
        {
            get { return _CommState.fOutxDsrFlow != 0; }
            set
            {
                _CommState.fOutxDsrFlow = value ? (uint)1 : (uint)0;
                _CommStateDirty = true;
            }
        }

        /// <summary>
        /// The value is stored in a two-bit field, so only 0 to 3 are kept apart from neighbouring
        /// flags.
        /// </summary>
        public byte DtrControl
        {
            get { return (byte)_CommState.fDtrControl; }
            set
            {
                _CommState.fDtrControl = value;
                _CommStateDirty = true;
            }
        }

        public bool OutX
        {
            get { return _CommState.fOutX != 0; }
            set
            {
                _CommState.fOutX = value ? (uint)1 : (uint)0;
                _CommStateDirty = true;
            }
        }

        public bool InX
        {
            get { return _CommState.fInX != 0; }
            set
            {
                _CommState.fInX = value ? (uint)1 : (uint)0;
                _CommStateDirty = true;
            }
        }

        public bool Null
        {
            get { return _CommState.fNull != 0; }
            set
            {
                _CommState.fNull = value ? (uint)1 : (uint)0;
                _CommStateDirty = true;
            }
        }

        /// <summary>
        /// The value is stored in a two-bit field, so only 0 to 3 are kept apart from neighbouring
        /// flags.
        /// </summary>
        public byte RtsControl
        {
            get { return (byte)_CommState.fRtsControl; }
            set
            {
                _CommState.fRtsControl = value;
                _CommStateDirty = true;
            }
        }

        /// <summary>
        /// Gets or sets the Data Bits for this port
        /// </summary>
        public byte ByteSize
        {
            get { return _CommState.ByteSize; }
            set
            {
                _CommState.ByteSize = value;
                _CommStateDirty = true;
            }
        }

        public byte Parity
        {
            get { return _CommState.Parity; }
            set
            {
                _CommState.Parity = value;
                _CommStateDirty = true;
            }
        }

        public byte StopBits
        {
            get { return _CommState.StopBits; }
            set
            {
                _CommState.StopBits = value;
                _CommStateDirty = true;
            }
        }

        #endregion
        #region API2 - Modbus specific

        private IntPtr m_FileHandle = IntPtr.Zero;

        /// <summary>
        /// ModbusSerialPort constructor
        /// </summary>
        /// <param name="fileName">name of device file</param>
        public ModbusSerialPort(string fileName)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }
            if (fileName == String.Empty)
            {
                throw new ArgumentException("fileName should not empty", "fileName");
            }
            m_FileName = fileName;
            // The \\.\ device-namespace prefix lets CreateFile open any COM name, including COM10
            // and above, which are not reachable by plain name. For example, "COM3" becomes
            // "\\.\COM3". A name that already has the prefix is left as is.
            if (!m_FileName.StartsWith(@"\\.\"))
            {
                this.m_FileName = @"\\.\" + this.m_FileName;
            }
            // The port is opened in the constructor, so a failure to open surfaces as an exception
            // from construction.
            this.Open();
        }

        /// <summary>
        /// Open the serial device.
        /// </summary>
        internal void Open()
        {
            // A share mode of 0 opens the port exclusively. Flags of 0 mean non-overlapped I/O, so
            // ReadFile and WriteFile below block and are given no OVERLAPPED pointer.
            m_FileHandle = CreateFile(m_FileName,
                         GENERIC_READ | GENERIC_WRITE,
                         0,
                         0, OPEN_EXISTING,
                         0,
                         0);

            // CreateFile signals failure with INVALID_HANDLE_VALUE (-1), not zero. The handle is
            // reset to zero so the zero-handle checks elsewhere treat the port as unopened.
            if (m_FileHandle.ToInt64() == -1)
            {
                m_FileHandle = IntPtr.Zero;
                // The parameterless Win32Exception takes the error code recorded by the failed
                // call, because the import sets SetLastError.
                throw new Win32Exception();
            }
            // MAXDWORD for both the read interval and the read multiplier, with a nonzero
            // constant, makes ReadFile return at once with whatever is already buffered; if
            // nothing is buffered it waits for the first byte and returns as soon as one arrives,
            // giving up after the constant of 0x101 = 257 ms. Zero write multiplier and constant
            // mean writes have no total timeout and block until the driver accepts the data.
            this.SetTimeouts(UInt32.MaxValue, UInt32.MaxValue, 0x101, 0, 0);
        }

        /// <summary>
        /// Set the serial read/write timeouts.
        /// </summary>
        /// <param name="ReadIntervalTimeout"> </param>
        /// <param name="ReadTotalTimeoutMultiplier"> </param>
        /// <param name="ReadTotalTimeoutConstant"> </param>
        /// <param name="WriteTotalTimeoutMultiplier"> </param>
        /// <param name="WriteTotalTimeoutConstant"></param>
        public void SetTimeouts(UInt32 ReadIntervalTimeout, UInt32 ReadTotalTimeoutMultiplier, UInt32 ReadTotalTimeoutConstant, UInt32 WriteTotalTimeoutMultiplier, UInt32 WriteTotalTimeoutConstant)
        {
			if (m_FileHandle == IntPtr.Zero)
				throw new System.IO.IOException("Invalid handle. Port is not opened");

			SerialTimeouts timeouts = new SerialTimeouts(
                    ReadIntervalTimeout, ReadTotalTimeoutMultiplier, ReadTotalTimeoutConstant, WriteTotalTimeoutMultiplier, WriteTotalTimeoutConstant);
            SetCommTimeouts(m_FileHandle, ref timeouts);
        }

        /// <summary>
        /// Only change the ReadIntervalTimeout;
        /// </summary>
        public void SetReadIntervalTimeout(UInt32 ReadIntervalTimeout)
        {
			if (m_FileHandle == IntPtr.Zero)
				throw new System.IO.IOException("Invalid handle. Port is not opened");
			// The current timeouts are read first so that only the interval field changes and the
			// other four keep their values.
			SerialTimeouts timeouts;
			GetCommTimeouts(m_FileHandle, out timeouts);
			timeouts.ReadIntervalTimeout = ReadIntervalTimeout;
			SetCommTimeouts(m_FileHandle, ref timeouts);
        }

        /// <summary>
        /// Closes the communication port
        /// </summary>
        public void Close()
        {
            // Afterwards the handle is zero, so methods that check it throw IOException, and
            // FileName returns null.
            CloseHandle(m_FileHandle);
            m_FileHandle = IntPtr.Zero;
            m_FileName = null;
        }

        /// <summary>
        /// Indicates whether the serial port is closed.
        /// </summary>
        public bool IsClosed
        {
            get
            {
                // Zero and negative handle values count as closed. This covers both the reset
                // value of zero and -1.
                return ((int)m_FileHandle) <= 0;
            }
        }

        /// <summary>
        /// Sets the Data Terminal Ready flag for the serial port
        /// </summary>
        /// <param name="value">flag value</param>
        public void SetDtr(bool value)
        {
            if (!EscapeCommFunction(m_FileHandle, value ? SETDTR : CLRDTR))
            {
                throw new Win32Exception();
            }
        }

        /// <summary>
        /// Sets the Request To Send flag for the serial port
        /// </summary>
        /// <param name="value">flag value</param>
        public void SetRts(bool value)
        {
            if (!EscapeCommFunction(m_FileHandle, value ? SETRTS : CLRRTS))
            {
                throw new Win32Exception();
            }
        }

        /// <summary>
        /// Purge Receive queue
        /// </summary>
        public bool PurgeRead()
        {
            return PurgeComm(m_FileHandle, PURGE_RXCLEAR);
        }

        /// <summary>
        /// Purge Transmit queue
        /// </summary>
        public bool PurgeWrite()
        {
            return PurgeComm(m_FileHandle, PURGE_TXCLEAR);
        }

        /// <summary>
        /// Purge both Receive and Transmit buffers
        /// </summary>
        public bool Purge()
        {
            // The results of the two purges are ignored, and true is always returned.
            this.PurgeRead();
            this.PurgeWrite();
            return true;
        }

        /// <summary>
        /// Cancel Receive operation
        /// </summary>
        public bool CancelRead()
        {
            return PurgeComm(m_FileHandle, PURGE_RXABORT);
        }
        
        /// <summary>
        /// Cancel Transmit operation
        /// </summary>
        public bool CancelWrite()
        {
            return PurgeComm(m_FileHandle, PURGE_TXABORT);
        }

        /// <summary>
        /// Cancel Receive and Transmit operations
        /// </summary>
        public bool CancelAll()
        {
            // The results of the two cancels are ignored, and true is always returned.
            this.CancelRead();
            this.CancelWrite();
            return true;
        }

        /// <summary>
        /// Reads from communication port
        /// </summary>
        /// <param name="buffer">Where to put the retrieved data</param>
        /// <param name="index">The offset in buffer at which the read data is placed</param>
        /// <param name="count">The maximum number of bytes to read</param>
        /// <returns>Bytes number actual retrieved</returns>
        public virtual int Read(byte[] buffer, int index, int count)
        {
            if (m_FileHandle == IntPtr.Zero)
            	throw new System.IO.IOException("Invalid handle. Port is not opened");

            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            if (buffer.Length == 0)
            {
                throw new ArgumentException("buffer", "buffer should not empty");
            }
            // The index must lie inside the buffer even when count is 0.
            if (index < 0 || index >= buffer.Length)
            {
                throw new ArgumentOutOfRangeException("index", "index out of range");
            }
            if (count < 0 || count > buffer.Length)
            {
                throw new ArgumentOutOfRangeException("count", "insufficient count");
            }
            // For example, with a 10-byte buffer, index 8 and count 3 give 11 and are rejected,
            // while index 8 and count 2 are accepted.
            if ((index + count) > buffer.Length)
            {
                throw new ArgumentOutOfRangeException("buffer", "insufficient memory");
            }

            UInt32 numBytes = 0;

            unsafe
            {
                // The buffer is pinned so the GC cannot move it while the native read writes into
                // it.
                fixed (byte* p = buffer)
                {
                    if (!ReadFile(m_FileHandle, p + index, (uint)count, out numBytes, IntPtr.Zero))
                    {
                        throw new Win32Exception();
                    }
                }
            }
            // Under the timeouts set at open, this can be fewer than count, or 0 when nothing
            // arrived within the constant timeout.
            return (int)numBytes;
        }

        public int ReadBufferQueueLength()
        {
            UInt32 errors;
            COMSTAT comStat = new COMSTAT();
            // ClearCommError also clears any pending line error, which lets I/O continue. The
            // returned count is the number of bytes waiting in the driver's receive queue. Its
            // boolean result is ignored.
            ClearCommError(m_FileHandle, out errors, ref comStat);
            return (int)comStat.CbInQue;
        }

        /// <summary>
        /// Write to communication port
        /// </summary>
        public void Write(byte[] buffer, int offset, int count)
        {
			if (m_FileHandle == IntPtr.Zero)
				throw new System.IO.IOException("Invalid handle. Port is not opened");

            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            if (buffer.Length == 0)
            {
                throw new ArgumentException("buffer", "buffer should not empty");
            }
            if (offset < 0 || offset >= buffer.Length)
            {
                throw new ArgumentOutOfRangeException("offset", "offset out of range");
            }
            if (count < 0 || count > buffer.Length)
            {
                throw new ArgumentOutOfRangeException("count", "insufficient count");
            }
            // The same bounds rule as in Read: offset plus count may not pass the end of the
            // buffer.
            if ((offset + count) > buffer.Length)
            {
                throw new ArgumentOutOfRangeException("buffer", "insufficient memory");
            }

            UInt32 numBytes = 0;

            unsafe
            {
                // The buffer is pinned for the duration of the blocking native write.
                fixed (byte* p = buffer)
                {
                    // The number of bytes written is stored in numBytes but not returned to the
                    // caller.
                    if (!WriteFile(m_FileHandle, p + offset, (uint)count, out numBytes, IntPtr.Zero))
                    {
                        throw new Win32Exception();
                    }
                }
            }
        }

       
        #endregion

        #region Native API
        [DllImport("kernel32.dll", EntryPoint = "CreateFileW", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode)]
        static extern IntPtr CreateFile(string filename,
                                      uint access,
                                      uint sharemode,
                                      uint security_attributes,
                                      uint creation,
                                      uint flags,
                                      uint template);

        [DllImport("kernel32.dll", SetLastError = true)]
        static unsafe extern bool WriteFile(IntPtr hFile,
                                          byte* dataBuffer,
                                          uint nNumberOfBytesToWrite,
                                          out uint lpNumberOfBytesWritten,
                                          IntPtr lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        static unsafe extern bool ReadFile(IntPtr hFile,
                                          byte* dataBuffer,
                                          uint nNumberOfBytesToRead,
                                          out uint lpNumberOfBytesRead,
                                          IntPtr lpOverlapped);


        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool CloseHandle(IntPtr handle);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool SetCommTimeouts(IntPtr hFile,
                                           ref SerialTimeouts lpCommTimeouts);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool GetCommTimeouts(IntPtr hFile,
                                           out SerialTimeouts lpCommTimeouts);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool SetCommState(IntPtr hFile,
                                        ref DCB lpDCB);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool GetCommState(IntPtr hFile,
                                        ref DCB lpDCB);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool EscapeCommFunction(IntPtr hFile,
                                              uint dwFunc);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool PurgeComm(IntPtr hFile,
                                     uint dwFlags);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool ClearCommError(IntPtr hFile,
                                          out UInt32 error,
                                          ref COMSTAT commStatus);
        
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern int GetLastError();
        #endregion

        #region Win32 Serial Port APIs

        #region CreateFile flags

        const uint GENERIC_READ = 0x80000000;      // Read access
        const uint GENERIC_WRITE = 0x40000000;     // Write access
        const uint OPEN_EXISTING = 3;              // Open an existing device
        #endregion

        #region Escape Codes

        const uint CLRDTR = 6;              // Clear DTR
        const uint CLRRTS = 4;              // Clear RTS
        const uint SETDTR = 5;              // Set DTR
        const uint SETRTS = 3;              // Set RTS
        #endregion

        #region PurgeComm flags

        const int PURGE_RXABORT = 0x0002;           // Kill the pending/current reads to the comm port.
        const int PURGE_RXCLEAR = 0x0008;           // Kill the rx buffer.
        const int PURGE_TXABORT = 0x0001;           // Kill the pending/current writes to the comm port.
        const int PURGE_TXCLEAR = 0x0004;           // Kill the tx buffer.
        #endregion

        /// <summary>
        /// The field order and sizes must match the native DCB exactly, because the struct is
        /// passed by reference to GetCommState and SetCommState. The named flag properties are
        /// views onto the bits of Flags.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DCB
        {
            /// <summary>
            /// The length of the structure, in bytes
            /// </summary>
            public int DCBlength;

            /// <summary>
            /// The baud rate at which the communications device
            /// operates.
            /// </summary>
            public uint BaudRate;
            /// <summary>
            /// bit fields
            /// </summary>
            public uint Flags;
            /// <summary>
            /// unused reserved word
            /// </summary>
            public ushort wReserved;
            /// <summary>
            /// The minimum number of bytes in use allowed in the input buffer
            /// before the XON character is sent.
            /// </summary>
            public ushort XonLim;
            /// <summary>
            /// The minimum number of free bytes allowed in the 
            /// input buffer before the XOFF character is sent.
            /// </summary>
            public ushort XoffLim;
            /// <summary>
            /// The number of bits in the bytes transmitted and
            /// received.
            /// </summary>
            public byte ByteSize;
            /// <summary>
            /// The parity scheme to be used.
            /// </summary>
            public byte Parity;
            /// <summary>
            /// The number of stop bits to be used.
            /// </summary>
            public byte StopBits;
            /// <summary>
            /// The value of the XON character for both transmission
            /// and reception.
            /// </summary>
            public sbyte XonChar;
            /// <summary>
            /// The value of the XOFF character for both transmission
            /// and reception.
            /// </summary>
            public sbyte XoffChar;
            /// <summary>
            /// The value of the character used to signal an error.
            /// </summary>
            public sbyte ErrorChar;
            /// <summary>
            /// The value of the character used to signal the end of data.
            /// </summary>
            public sbyte EofChar;
            /// <summary>
            /// The value of the character used to signal an event.
            /// </summary>
            public sbyte EvtChar;

            /// <summary>
            /// unused reserved word 1
            /// </summary>
            public ushort wReserved1;

            /// <summary>
            /// Each setter ORs the value in without masking it. Single-bit fields must receive 0 or
            /// 1, and two-bit fields 0 to 3, or the extra bits land in the next flags.
            /// </summary>
            public uint fBinary
            {
                get { return (Flags & 0x00000001U); }
                set { Flags = ((Flags & 0xFFFFFFFEU) | value); }
            }

            public uint fParity
            {
                get { return ((Flags >> 1) & 0x00000001U); }
                set { Flags = ((Flags & 0xFFFFFFFDU) | (value << 1)); }
            }

            public uint fOutxCtsFlow
            {
                get { return ((Flags >> 2) & 0x00000001U); }
                set { Flags = ((Flags & 0xFFFFFFFBU) | (value << 2)); }
            }

            public uint fOutxDsrFlow
            {
                get { return ((Flags >> 3) & 0x00000001U); }
                set { Flags = ((Flags & 0xFFFFFFF7U) | (value << 3)); }
            }

            /// <summary>
            /// Bits 4 and 5. Setting 2 clears them with 0xFFFFFFCF and ORs in 2 &lt;&lt; 4 = 0x20.
            /// </summary>
            public uint fDtrControl
            {
                get { return ((Flags >> 4) & 0x00000003U); }
                set { Flags = ((Flags & 0xFFFFFFCFU) | (value << 4)); }
            }

            public uint fDsrSensitivity
            {
                get { return ((Flags >> 6) & 0x00000001U); }
                set { Flags = ((Flags & 0xFFFFFFBFU) | (value << 6)); }
            }

            public uint fTXContinueOnXoff
            {
                get { return ((Flags >> 7) & 0x00000001U); }
                set { Flags = ((Flags & 0xFFFFFF7FU) | (value << 7)); }
            }

            public uint fOutX
            {
                get { return ((Flags >> 8) & 0x00000001U); }
                set { Flags = ((Flags & 0xFFFFFEFFU) | (value << 8)); }
            }

            public uint fInX
            {
                get { return ((Flags >> 9) & 0x00000001U); }
                set { Flags = ((Flags & 0xFFFFFDFFU) | (value << 9)); }
            }
            public uint fErrorChar
            {
                get { return ((Flags >> 10) & 0x00000001U); }
                set { Flags = ((Flags & 0xFFFFFBFFU) | (value << 10)); }
            }

            public uint fNull
            {
                get { return ((Flags >> 11) & 0x00000001U); }
                set { Flags = ((Flags & 0xFFFFF7FFU) | (value << 11)); }
            }

            /// <summary>
            /// Bits 12 and 13. Setting 1 clears them with 0xFFFFCFFF and ORs in 1 &lt;&lt; 12 =
            /// 0x1000.
            /// </summary>
            public uint fRtsControl
            {
                get { return ((Flags >> 12) & 0x00000003U); }
                set { Flags = ((Flags & 0xFFFFCFFFU) | (value << 12)); }
            }

            public uint fAbortOnError
            {
                get { return ((Flags >> 14) & 0x00000001U); }
                set { Flags = ((Flags & 0xFFFFBFFFU) | (value << 14)); }
            }

            public override string ToString()
            {
                return "DCBlength: " + DCBlength + "\r\n" +
                    "BaudRate: " + BaudRate + "\r\n" +
                    "fBinary: " + fBinary + "\r\n" +
                    "fParity: " + fParity + "\r\n" +
                    "fOutxCtsFlow: " + fOutxCtsFlow + "\r\n" +
                    "fOutxDsrFlow: " + fOutxDsrFlow + "\r\n" +
                    "fDtrControl: " + fDtrControl + "\r\n" +
                    "fDsrSensitivity: " + fDsrSensitivity + "\r\n" +
                    "fTXContinueOnXoff: " + fTXContinueOnXoff + "\r\n" +
                    "fOutX: " + fOutX + "\r\n" +
                    "fInX: " + fInX + "\r\n" +
                    "fErrorChar: " + fErrorChar + "\r\n" +
                    "fNull: " + fNull + "\r\n" +
                    "fRtsControl: " + fRtsControl + "\r\n" +
                    "fAbortOnError: " + fAbortOnError + "\r\n" +
                    "XonLim: " + XonLim + "\r\n" +
                    "XoffLim: " + XoffLim + "\r\n" +
                    "ByteSize: " + ByteSize + "\r\n" +
                    "Parity: " + Parity + "\r\n" +
                    "StopBitsType: " + StopBits + "\r\n" +
                    "XonChar: " + XonChar + "\r\n" +
                    "XoffChar: " + XoffChar + "\r\n" +
                    "EofChar: " + EofChar + "\r\n" +
                    "EvtChar: " + EvtChar + "\r\n";
            }
        }

        /// <summary>
        /// The field order must match the native COMMTIMEOUTS structure. All values are in
        /// milliseconds.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SerialTimeouts
        {
            public UInt32 ReadIntervalTimeout;
            public UInt32 ReadTotalTimeoutMultiplier;
            public UInt32 ReadTotalTimeoutConstant;
            public UInt32 WriteTotalTimeoutMultiplier;
            public UInt32 WriteTotalTimeoutConstant;
            public SerialTimeouts(UInt32 r1, UInt32 r2, UInt32 r3, UInt32 w1, UInt32 w2)
            {
                this.ReadIntervalTimeout = r1;
                this.ReadTotalTimeoutMultiplier = r2;
                this.ReadTotalTimeoutConstant = r3;
                this.WriteTotalTimeoutMultiplier = w1;
                this.WriteTotalTimeoutConstant = w2;
            }
            public override string ToString()
            {
                return "ReadIntervalTimeout: " + ReadIntervalTimeout + "\r\n" +
                "ReadTotalTimeoutMultiplier: " + ReadTotalTimeoutMultiplier + "\r\n" +
                "ReadTotalTimeoutConstant: " + ReadTotalTimeoutConstant + "\r\n" +
                "WriteTotalTimeoutMultiplier: " + WriteTotalTimeoutMultiplier + "\r\n" +
                "WriteTotalTimeoutConstant: " + WriteTotalTimeoutConstant + "\r\n";
            }
        }

        /// <summary>
        /// The layout must match the native COMSTAT: one word of status bits, then the input and
        /// output queue byte counts.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct COMSTAT
        {
            private UInt32 flags;
            private UInt32 cbInQue;
            private UInt32 cbOutQue;
            
            public UInt32 CbInQue
            {
                get { return cbInQue; }
                set { cbInQue = value; }
            }
            public UInt32 CbOutQue
            {
                get { return cbOutQue; }
                set { cbOutQue = value; }
            }
        }
        #endregion
    }
}
