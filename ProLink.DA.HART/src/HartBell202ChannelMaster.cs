/*
 * Wraps a HART serial master, reached through a COM object, as an IChannel that several data
 * sources share. Devices join with RequestChannel and leave with ReleaseChannel, and a reference
 * count tells when the last one has left. At that point the channel is removed from ObjectRegistry
 * and the master is closed. Connect must run before ExecuteQuery or Shutdown, because it creates
 * the COM object, applies the port settings and opens the master. It registers the channel under
 * Name only when the open returns a nonzero handle. ExecuteQuery sends raw command bytes with a
 * bounded retry loop and hands back a result that is already complete.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Diagnostics;

using Interop.ProLink.DA.HART.DLL2;

using ProLink.Core;
using ProLink.Core.Util;
using NLog;

namespace ProLink.DA.HART
{
    class HartBell202ChannelMaster : IChannel
    {
        #region Fields

        /// <summary>
        /// Registry key for this channel: the CONNECTION_TYPE property followed by the PORT
        /// property, set in the constructor.
        /// </summary>
        public string Name { get; set; }

        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public static readonly int MAX_BUFFER = 1024;
        /// <summary>
        /// Pinned by _Initialize for the life of the instance, so the address kept in _ReadBuffer
        /// stays valid.
        /// </summary>
        private readonly byte[] _DataBuffer = new byte[MAX_BUFFER];

        private ProLinkHartIO _Hart;
        private GCHandle _gchBuffer;
        private unsafe byte* _ReadBuffer;
        /// <summary>
        /// Counts RequestChannel calls minus ReleaseChannel calls; it is kept apart from _Devices,
        /// so a release of a source that was never requested still decrements it.
        /// </summary>
        private int _ReferenceCount;

        private readonly List<IDataSource> _Devices = new List<IDataSource>();

        private readonly NamedProperties _ConnectionProperties;

        #endregion

        #region Public Interface

        public void RequestChannel(IDataSource dataSource)
        {
            _Devices.Add(dataSource);
            _ReferenceCount++;
        }

        public void ReleaseChannel(IDataSource dataSource)
        {
            _Devices.Remove(dataSource);
            _ReferenceCount--;
            // Uses <= 0, so releases past zero also unregister and call Shutdown, which uses
            // _Hart; _Hart exists only after Connect.
            if (_ReferenceCount <= 0)
            {
                ObjectRegistry.RemoveComponentInstance(Name, typeof (IChannel));

                Shutdown();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HartBell202ChannelMaster"/> class.
        /// </summary>
        /// <param name="connectionProperties">The connection properties.</param>
        /// <exception cref="ArgumentNullException">connectionProperties</exception>
        /// <exception cref="ArgumentException">Empty properties</exception>
        public HartBell202ChannelMaster(NamedProperties connectionProperties)
        {
            Guard.ArgumentNotNull(connectionProperties, "connectionProperties");
            Guard.CollectionNotNullOrEmpty(connectionProperties, "connectionProperties");
            // Connect reads these four keys plus MASTER_TYPE, and it reads TOGGLES_RTS only when
            // that key is present.
            Guard.ExpectedKeysPresentInDictionary(connectionProperties, "connectionProperties", new object[] { 
                "PORT", "BAUDRATE", "PARITY", "STOP_BITS" });
            _ConnectionProperties = connectionProperties;
            Name = _ConnectionProperties["CONNECTION_TYPE"].ToString() + _ConnectionProperties["PORT"].ToString();
            _Initialize();
        }

        protected unsafe void _Initialize()
        {
            // Pins the buffer so the garbage collector cannot move it, then keeps a raw pointer to
            // it; the pin lives in _gchBuffer.
            _gchBuffer = GCHandle.Alloc(_DataBuffer, GCHandleType.Pinned);
            _ReadBuffer = (byte*)_gchBuffer.AddrOfPinnedObject();
        }

        /// <summary>
        /// Connects the specified diagnostic info.
        /// </summary>
        /// <param name="diagnosticInfo">The diagnostic info.</param>
        /// <returns></returns>
        public StatusCode Connect(out DiagnosticInfo diagnosticInfo)
        {
            //code to create dynamically
            _Hart = (ProLinkHartIO)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("94F35130-DA95-4541-B17D-324DF4223475")));

            StatusCode status = StatusCode.Good;
            diagnosticInfo = new DiagnosticInfo();
            diagnosticInfo.AdditionalInfo = "Connection to serial port";

            if (_ConnectionProperties == null)
                throw new ArgumentNullException("connectionProperties");

            if (_ConnectionProperties.Count == 0)
                throw new ArgumentException("Empty properties", "connectionProperties");

            string port = "";
            uint baudRate = 0;
            byte parity;
            byte stopBits;

            try
            {
                // A missing key or a value that cannot be converted is logged and rethrown, so
                // Connect throws rather than returning a bad status.
                port = (string)_ConnectionProperties["PORT"];
                baudRate = Convert.ToUInt32(_ConnectionProperties["BAUDRATE"]);
                parity = Convert.ToByte(_ConnectionProperties["PARITY"]);
                stopBits = Convert.ToByte(_ConnectionProperties["STOP_BITS"]);
            }
            catch (Exception ex)
            {
                log.Error("Error while initializing modbus channel. " + ex.Message);
                log.Debug("Exception occured during connection parameter parsing : ", ex);
                throw;
            }

            // Adds the Win32 device namespace prefix \\.\ when it is absent, so "COM3" becomes
            // "\\.\COM3"; a port that already has the prefix is left unchanged.
            if(!port.StartsWith("\\\\.\\"))
                port = "\\\\.\\" + port;

            _Hart.Port = port;
            _Hart.Parity = parity;
            _Hart.StopBits = stopBits;
            // Defaults to 0, so RTS toggling stays off unless TOGGLES_RTS is present and converts
            // to true.
            _Hart.ToggleRTS = 0;

            if (_ConnectionProperties.ContainsKey(ConnectionParams.TOGGLES_RTS))
            {
                _Hart.ToggleRTS = Convert.ToBoolean(_ConnectionProperties[ConnectionParams.TOGGLES_RTS]) ? (byte)1 : (byte)0;
            }
            
            _Hart.BaudRate = baudRate;

            _Hart.MasterType = Convert.ToByte(this._ConnectionProperties[ConnectionParams.MASTER_TYPE]);

            // Open the channel
            uint hartMasterHandle = 0;
            uint hartMasterResult = 0;

            // On entry, hartMasterHandle is equal to 00000000. On exit, hartMasterHandle contains the number of the
            // channel to be used in subsequent operations.
            _Hart.Open(out hartMasterHandle, out hartMasterResult);
            Thread.Sleep(50);

            // A zero handle after Open is the only failure test here; hartMasterResult is not
            // examined.
            if (hartMasterHandle == 0)
            {
                status = StatusCode.Bad;
            }

            // If everything went fine then Register this channel with the object registry.
            if (StatusCode.IsGood(status))
            {
                // Registration happens only on success, so Connect never registers a channel whose
                // open returned a zero handle.
                ObjectRegistry.RegisterComponentInstance(Name, typeof(IChannel), this);
            }

            Thread.Sleep(50);

            return status;
        }

        /// <summary>
        /// Executes the query.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <param name="maxRetry">The max retry.</param>
        /// <param name="priority">The priority.</param>
        /// <returns></returns>
        public IAsyncResult ExecuteQuery(ChannelQuery query, int maxRetry, IOPriority priority)
        {
            Guard.ArgumentNotNull(query, "ChannelQuery");
            Guard.ArgumentNotNull(query.Data, "query.data");

            AsyncQueryResult result = new AsyncQueryResult();
            
            byte [] bytes = null;

            byte[] cmdData = query.Data;

            uint bytesReceived = 0;

            // Retry until response comes, at most maxRetry times.
            for (int i = 0; i < maxRetry; i++)
            {
                // Execute on the HART master.
                
                _Hart.IOTransmit(ref cmdData, 3, (int)priority, out bytes, out bytesReceived);

                // A non-null reply ends the loop early; with a maxRetry of 0 or less nothing is
                // transmitted at all.
                if (bytes != null)
                {
                    break;
                }

                // Wait for some duration before attempting to send / receive again.
                Thread.Sleep(84);
            }

            result.Response = new ChannelResponse();

            // Starts as BadCommunicationCode and becomes GoodCode only once reply bytes exist, so
            // running out of retries reports a communication failure with no Data.
            result.Response.StatusCode = StatusCode.BadCommunicationCode;
            
            if (bytes != null)
            {
                // Copies the reply element by element through GetValue and Convert.ToByte into a
                // new managed array, which becomes Response.Data.
                byte[] responseBytes = new byte[bytes.Length];

                for (int k = 0; k < bytes.Length; k++)
                {
                    responseBytes[k] = Convert.ToByte(bytes.GetValue(k));
                }

                result.Response.Data = responseBytes;
                result.Response.StatusCode = StatusCode.GoodCode;
            }

            // The transmit call returns the reply directly, so the result is marked complete
            // before it is returned.
            result.IsCompleted = true;
            return result;
        }

        public ChannelResponse ExecuteQuerySync(ChannelQuery query, int maxRetry, IOPriority priority)
        {
            Guard.ArgumentNotNull(query, "ChannelQuery");
            Guard.ArgumentNotNull(query.Data, "ChannelQuery");

            AsyncQueryResult result = ExecuteQuery(query, maxRetry, priority) as AsyncQueryResult;

            // ExecuteQuery returns a result that is already complete, so this loop exits at once.
            while (!result.IsCompleted)
            {
                Thread.Sleep(10);
            }

            return result.Response;
        }

        public void Shutdown()
        {
            _Hart.Close();
            // Cleared after Close; a later Connect creates a new COM object.
            _Hart = null;
        }

        public NamedProperties Settings
        {
            get
            {
                return _ConnectionProperties;
            }
        }

        #endregion
    }

}
