/*
 * Drives one serial HART port through a HartIOClass object and shares it among data sources by
 * reference count. The constructor checks the required settings and derives the channel name.
 * Connect must run before any query or shutdown, because it creates the port object, configures
 * and opens it, and on success registers the channel under that name. ExecuteQuery sends raw frame
 * bytes with retries and wraps the reply. When the last data source releases the channel, the
 * channel is unregistered and the port closed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ProLink.Core;
using ProLink.Core.Util;
using NLog;
using GalravioDAHartDLLLib;
using System.Runtime.InteropServices;

namespace ProLink.DA.HART
{
    public class HartChannelMaster : IChannel
    {
        private HartIOClass _Hart;
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        private readonly byte[] _DataBuffer = new byte[MAX_BUFFER];
        private GCHandle _gchBuffer;
        private unsafe byte* _ReadBuffer;
        private string m_Name;
        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                m_Name = value;
            }
        }
        public static readonly int MAX_BUFFER = 1024;
        /// <summary>
        /// Holds the number of RequestChannel calls minus ReleaseChannel calls.
        /// </summary>
        private int _ReferenceCount = 0;
        private readonly NamedProperties _ConnectionProperties;

        private readonly List<IDataSource> _Devices = new List<IDataSource>();

        /// <summary>
        /// Adding the same data source twice adds and counts it twice, so each request needs its
        /// own release.
        /// </summary>
        public void RequestChannel(IDataSource dataSource)
        {
            _Devices.Add(dataSource);
            _ReferenceCount++;
        }

        public void ReleaseChannel(IDataSource dataSource)
        {
            _Devices.Remove(dataSource);
            _ReferenceCount--;

            // Unregisters under the name Connect used and closes the port. The count is not
            // clamped, so any further release drives it below zero and repeats this step.
            if (_ReferenceCount <= 0)
            {
                ObjectRegistry.RemoveComponentInstance(m_Name, typeof(IChannel));
                Shutdown();
            }
        }

        public HartChannelMaster(NamedProperties connectionProperties)
        {
            Guard.ArgumentNotNull(connectionProperties, "connectionProperties");
            Guard.CollectionNotNullOrEmpty(connectionProperties, "connectionProperties");
            Guard.ExpectedKeysPresentInDictionary(connectionProperties, "connectionProperties",
                "PORT", "BAUDRATE", "PARITY", "STOP_BITS");

           
            _ConnectionProperties = connectionProperties;
            // The name is the connection type followed by the port with no separator: "HART" and
            // "COM3" give "HARTCOM3". The registry uses this name as its key.
            this.m_Name = _ConnectionProperties["CONNECTION_TYPE"].ToString() + _ConnectionProperties["PORT"].ToString();
            _Initialize();
        }

        /// <summary>
        /// Pins _DataBuffer so the garbage collector cannot move it, and stores its fixed address
        /// in _ReadBuffer.
        /// </summary>
        protected unsafe void _Initialize()
        {
            _gchBuffer = GCHandle.Alloc(_DataBuffer, GCHandleType.Pinned);
            _ReadBuffer = (byte*)(IntPtr)_gchBuffer.AddrOfPinnedObject();
        }

        /// <summary>
        /// Creates a new HartIOClass on each call and applies port, parity, stop bits, RTS
        /// toggling, baud rate and master type before opening it. Returns Bad when the open status
        /// is zero and Good otherwise.
        /// </summary>
        public StatusCode Connect(out DiagnosticInfo diagnosticInfo)
        {
            _Hart = new HartIOClass();
            StatusCode result = StatusCode.Good;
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
            
            string PORT = "";
            uint BAUD_RATE = 0;
            byte PARITY;
            byte STOP_BITS;
            try
            {
                // PORT is cast directly and must already be a string. The other values go through
                // Convert, so numeric strings such as "9600" also work. Any failure is logged and
                // rethrown.
                PORT = (string)_ConnectionProperties["PORT"];       
                BAUD_RATE = Convert.ToUInt32(_ConnectionProperties["BAUDRATE"]);
                PARITY = Convert.ToByte(_ConnectionProperties["PARITY"]);
                STOP_BITS = Convert.ToByte(_ConnectionProperties["STOP_BITS"]);
            }
            catch (Exception exp)
            {
                log.Error("Error while initializing modbus channel. " + exp.Message);
                log.Debug<Exception>("Exception occured during connection parameter parsing : ", exp);
                throw;
            }

            
            // Adds the Win32 device prefix, so "COM3" becomes "\\.\COM3". A port that already has
            // the prefix is left unchanged.
            if (!PORT.StartsWith("\\\\.\\"))
            {
                PORT = "\\\\.\\" + PORT;
            }
            
            _Hart.Port = PORT;
            _Hart.Parity = PARITY;
            _Hart.StopBits = STOP_BITS;
            _Hart.ToggleRTS = (byte)0;

            // RTS toggling is off unless TOGGLES_RTS converts to true.
            if (_ConnectionProperties.ContainsKey(ConnectionParams.TOGGLES_RTS))
            {
                _Hart.ToggleRTS = Convert.ToBoolean(_ConnectionProperties[ConnectionParams.TOGGLES_RTS]) ? (byte)1 : (byte)0;
            }

            _Hart.BaudRate = BAUD_RATE;
            _Hart.MasterType = (byte)Convert.ToByte(_ConnectionProperties[ConnectionParams.MASTER_TYPE]);

            
            UInt32 pOpenStatus = 0; UInt32 pPreamble = 0;
            _Hart.Open(out pOpenStatus, out pPreamble);

            // Whatever the outcome, Connect blocks for two seconds after opening and another half
            // second before returning.
            Thread.Sleep(2000);
            if (pOpenStatus == 0)
            {
                result = StatusCode.Bad;
            }
            if (StatusCode.IsGood(result))
            {
                // Only channels that opened are registered, and this is the entry ReleaseChannel
                // later removes.
                ObjectRegistry.RegisterComponentInstance(this.m_Name, typeof(IChannel), this);
            }

            System.Threading.Thread.Sleep(500);
            return result;
        }
        
        /// <summary>
        /// Runs entirely on the calling thread and returns a result that is already completed. Each
        /// attempt stops at the first non-null reply; after every failed attempt it sleeps 85 ms.
        /// With maxRetry 3 and no reply, that means three sends and 255 ms of sleep. A maxRetry of
        /// zero or less sends nothing and reports BadCommunicationCode.
        /// </summary>
        public IAsyncResult ExecuteQuery(ChannelQuery query, int maxRetry, IOPriority priority)
        {
            Guard.ArgumentNotNull(query, "ChannelQuery");
            Guard.ArgumentNotNull(query.Data, "query.data");
            
            AsyncQueryResult result = new AsyncQueryResult();
            
            
            Array pReceive = null;
            Array pTransmit = System.Array.CreateInstance(typeof(byte), query.Data.Length);
            
            for (int i = 0; i < query.Data.Length; i++)
            {
                pTransmit.SetValue(query.Data[i], i);
            }

            uint pRxBytes = 0;
            for (int j = 0; j < maxRetry; j++)
            {
                _Hart.IOTransmit(ref pTransmit, 3, out pReceive, out pRxBytes);

                if (pReceive != null) break;
                System.Threading.Thread.Sleep(85);
            }

            // The status becomes GoodCode only when a reply arrived. On failure, Data is left
            // unset.
            result.Response = new ChannelResponse();
            result.Response.StatusCode = StatusCode.BadCommunicationCode;

            if (pReceive != null)
            {
                byte[] buffer = new byte[pReceive.Length];           
                for (int j = 0; j < pReceive.Length; j++)
                {
                    buffer[j] = Convert.ToByte(pReceive.GetValue(j));
                }
                result.Response.Data = buffer;
                result.Response.StatusCode = StatusCode.GoodCode;               
            }
            result.IsCompleted = true;
            return result;
        }

        public ChannelResponse ExecuteQuerySync(ChannelQuery query, int maxRetry, IOPriority priority)
        {
            Guard.ArgumentNotNull(query, "ChannelQuery");
            Guard.ArgumentNotNull(query.Data, "ChannelQuery");

            // ExecuteQuery already sets IsCompleted, so this wait loop is never entered.
            AsyncQueryResult result = ExecuteQuery(query, maxRetry, priority) as AsyncQueryResult;
            while (!result.IsCompleted)
            {
                System.Threading.Thread.Sleep(10);
            }
            return result.Response;
        }

        public void Shutdown()
        {
            _Hart.Close();
        }

        /// <summary>
        /// Returns the same collection passed to the constructor.
        /// </summary>
        public NamedProperties Settings
        {
            get
            {
                return _ConnectionProperties;
            }
        }
    }
}
