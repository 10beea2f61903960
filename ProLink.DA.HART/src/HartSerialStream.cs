using System;
using System.IO;
using System.IO.Ports;
using System.Threading;

namespace ProLink.DA.HART
{
    /// <summary>
    /// The serial line of HartChannelMaster2. Settings are given in the device-control-block form
    /// (ParityScheme 0-4 = none, odd, even, mark, space; StopBits 0, 1, 2 = one, one and a half,
    /// two; DtrControl and RtsControl 0 = off, 1 = on, 3 = RTS only while sending; the port
    /// checks parity whenever it sends it, whatever ParityCheck says) between
    /// BeginCommStateUpdate and CompleteCommStateUpdate, which applies them to the open port.
    /// </summary>
    public class HartSerialStream
    {
        private const int RTS_CONTROL_TOGGLE = 3;
        private readonly SerialPort _Port;
        private int _UpdateCount;

        /// <summary>
        /// Opens the port at once; a port that does not exist or is in use throws here.
        /// </summary>
        public HartSerialStream(string portName, FileAccess access)
        {
            if (string.IsNullOrEmpty(portName))
            {
                throw new ArgumentException("A port name is needed", "portName");
            }
            _Port = new SerialPort(portName) { Handshake = Handshake.None, ReadTimeout = 500, WriteTimeout = 2000 };
            _Port.Open();
            ReadState();
        }

        /// <summary>
        /// An RS-485 converter that sends only while RTS is high: RTS is raised for each write and
        /// dropped once the bytes have left.
        /// </summary>
        public bool ConverterTogglesRTS { get; set; }

        public uint BaudRate { get; set; }
        public byte ByteSize { get; set; }
        public bool Null { get; set; }
        public bool Binary { get; set; }
        public bool OutxCtsFlow { get; set; }
        public bool ParityCheck { get; set; }
        public byte ParityScheme { get; set; }
        public byte StopBits { get; set; }
        public byte DtrControl { get; set; }
        public byte RtsControl { get; set; }

        public void BeginCommStateUpdate()
        {
            if (_UpdateCount == 0)
            {
                ReadState();
            }
            _UpdateCount++;
        }

        /// <summary>
        /// The outermost call applies the settings to the port.
        /// </summary>
        public void CompleteCommStateUpdate()
        {
            if (_UpdateCount == 0 || --_UpdateCount > 0)
            {
                return;
            }
            _Port.BaudRate = (int)BaudRate;
            _Port.DataBits = ByteSize;
            _Port.DiscardNull = Null;
            _Port.Parity = (Parity)ParityScheme;
            _Port.StopBits = StopBits == 2 ? System.IO.Ports.StopBits.Two
                           : StopBits == 1 ? System.IO.Ports.StopBits.OnePointFive : System.IO.Ports.StopBits.One;
            _Port.Handshake = OutxCtsFlow ? Handshake.RequestToSend : Handshake.None;
            _Port.DtrEnable = DtrControl == 1;
            if (!OutxCtsFlow)
            {
                _Port.RtsEnable = RtsControl == 1 && !TogglesRts;
            }
        }

        private bool TogglesRts
        {
            get { return ConverterTogglesRTS || RtsControl == RTS_CONTROL_TOGGLE; }
        }

        private void ReadState()
        {
            BaudRate = (uint)_Port.BaudRate;
            ByteSize = (byte)_Port.DataBits;
            Null = _Port.DiscardNull;
            Binary = true;
            ParityScheme = (byte)_Port.Parity;
            ParityCheck = _Port.Parity != Parity.None;
            StopBits = _Port.StopBits == System.IO.Ports.StopBits.Two ? (byte)2 : _Port.StopBits == System.IO.Ports.StopBits.OnePointFive ? (byte)1 : (byte)0;
            OutxCtsFlow = _Port.Handshake == Handshake.RequestToSend;
            DtrControl = _Port.DtrEnable ? (byte)1 : (byte)0;
            RtsControl = _Port.RtsEnable ? (byte)1 : (byte)0;
        }

        /// <summary>
        /// The number of received bytes waiting to be read; 0 once the port is closed (the master's
        /// thread may still ask after ReleaseChannel has closed it).
        /// </summary>
        public int ReadBufferQueueLength()
        {
            try
            {
                return _Port.IsOpen ? _Port.BytesToRead : 0;
            }
            catch (Exception e) when (e is InvalidOperationException || e is IOException)
            {
                return 0;
            }
        }

        /// <summary>
        /// Reads what is waiting, up to count bytes, into buffer + offset; waits up to the read
        /// timeout for the first byte and gives 0 when none comes or the port has been closed.
        /// </summary>
        public unsafe int Read(byte* buffer, int offset, int count)
        {
            if (count <= 0)
            {
                return 0;
            }
            byte[] received = new byte[count];
            int read;
            try
            {
                read = _Port.Read(received, 0, Math.Max(1, Math.Min(count, _Port.BytesToRead)));
            }
            catch (Exception e) when (e is TimeoutException || e is InvalidOperationException || e is IOException)
            {
                return 0;
            }
            for (int i = 0; i < read; i++)
            {
                buffer[offset + i] = received[i];
            }
            return read;
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            bool toggle = TogglesRts && !OutxCtsFlow;
            if (toggle)
            {
                _Port.RtsEnable = true;
            }
            _Port.Write(buffer, offset, count);
            if (toggle)
            {
                // RTS drops once the last character, start and stop bits included, is on the line.
                while (_Port.BytesToWrite > 0)
                {
                    Thread.Sleep(1);
                }
                int bitsPerChar = 1 + ByteSize + (ParityScheme != 0 ? 1 : 0) + (StopBits == 2 ? 2 : 1);
                Thread.Sleep(Math.Max(1, (int)Math.Ceiling(bitsPerChar * 1000.0 / Math.Max(1u, BaudRate))));
                _Port.RtsEnable = false;
            }
        }

        public void Close()
        {
            if (_Port.IsOpen)
            {
                _Port.Close();
            }
            _Port.Dispose();
        }
    }
}
