/*
 * A serial channel that routes HART frames through a native HART driver and is shared by several
 * data sources. The constructor checks the serial settings and names the channel from
 * CONNECTION_TYPE and PORT. Connect opens and configures the driver and registers the channel
 * under that name. ExecuteQuery sends a frame and returns the reply already completed. Data
 * sources attach with RequestChannel and detach with ReleaseChannel; the last release unregisters
 * the channel and closes the driver, so Connect must run before any query or shutdown.
 */
using System;

using System.Collections.Generic;
using System.Threading;
using Interop.ProLink.DA.Hart.Driver;
using NLog;
using ProLink.Core;
using ProLink.Core.Util;
using ProLink.DA.Modbus;


namespace ProLink.DA.HART
{
    public class HartDriverChannelMaster : IChannel
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        public static readonly int MAX_BUFFER = 1024;

        private readonly List<IDataSource> _Devices = new List<IDataSource>();
        /// <summary>
        /// Set when opening the port fails with a recognised driver error; while it is non-zero,
        /// every query returns it as the response status without touching the driver.
        /// </summary>
        private uint _DriverLastErrorCode;
        private ProLinkHartDriver _Hart;
        /// <summary>
        /// Counts RequestChannel calls minus ReleaseChannel calls.
        /// </summary>
        private int _ReferenceCount;
        private readonly NamedProperties _ConnectionProperties;
        public string Name { get; set; }


        public void RequestChannel(IDataSource dataSource)
        {
            _Devices.Add(dataSource);
            _ReferenceCount++;
        }

        public void ReleaseChannel(IDataSource dataSource)
        {
            _Devices.Remove(dataSource);
            --_ReferenceCount;
            // Reaching zero or below removes the registry entry made in Connect and closes the
            // driver; a later RequestChannel does not reopen it.
            if (_ReferenceCount <= 0)
            {
                ObjectRegistry.RemoveComponentInstance(Name, typeof(IChannel));
                Shutdown();
            }
        }

        public HartDriverChannelMaster(NamedProperties connectionProperties)
        {
            Guard.ArgumentNotNull(connectionProperties, "connectionProperties");
            Guard.CollectionNotNullOrEmpty(connectionProperties, "connectionProperties");
            Guard.ExpectedKeysPresentInDictionary(connectionProperties, "connectionProperties", new object[]
                                                                                            {
                                                                                                "PORT", 
                                                                                                "BAUDRATE",
                                                                                                "PARITY",
                                                                                                "STOP_BITS"
                                                                                            });
            _ConnectionProperties = connectionProperties;
            // Example: a CONNECTION_TYPE of "Serial" and a PORT of "COM3" give the name
            // "SerialCOM3", which is used as the registry key.
            Name = _ConnectionProperties["CONNECTION_TYPE"].ToString() + _ConnectionProperties["PORT"].ToString();
        }

        public StatusCode Connect(out DiagnosticInfo diagnosticInfo)
        {
            _Hart = new ProLinkHartDriver();
            var result = StatusCode.Good;
            diagnosticInfo = new DiagnosticInfo();
         
            diagnosticInfo.AdditionalInfo = "Connection to serial port";
            if (null == _ConnectionProperties)
            {
                throw new ArgumentNullException("connectionProperties");
            }
            if (_ConnectionProperties.Count == 0)
            {
                throw new ArgumentException("Empty properties", "connectionProperties");
            }
            var port = "";
            try
            {
                // The converted values are discarded; the conversions only make malformed baud
                // rate, parity or stop-bit settings throw here, after logging.
                port = (string) _ConnectionProperties["PORT"];
                Convert.ToUInt32(_ConnectionProperties["BAUDRATE"]);
                Convert.ToByte(_ConnectionProperties["PARITY"]);
                Convert.ToByte(_ConnectionProperties["STOP_BITS"]);
            }
            catch (Exception ex)
            {
                log.Error("Error while initializing modbus channel. " + ex.Message);
                log.Debug("Exception occured during connection parameter parsing : ", ex);
                throw;
            }

            // A MASTER_TYPE of 1 selects 2 * 64 = 128 for Configure; any other value selects 0.
            var masterTye = Convert.ToInt32(_ConnectionProperties[ConnectionParams.MASTER_TYPE]) == 1 ? 2 * 64 : 0;
            _Hart.Open(port);
            if (_Hart.IsOpen())
            {
                _Hart.Configure(0, masterTye, 1);
                _Hart.SubscribeHartMessage(2);
                
            }
            else
            {
                result = StatusCode.Bad;
                uint driveErrorCode = _Hart.GetLastErrorCode();
                // Codes 14 and 15 are stored as channel status codes that block later queries; any
                // other code only fails this Connect, so later queries still reach the driver.
                switch (driveErrorCode)
                {
                    case 14:
                        {
                            _DriverLastErrorCode = 0x8100001B;
                            log.Error("Error encountered while opening HART COM port from HART driver... ProLink HART driver is disabled. Enable hart driver from device manager application.");
                        }
                        break;

                    case 15:
                        {
                            _DriverLastErrorCode = 0x8100001A;
                            log.Error("Error encountered while opening HART COM port from HART driver... Specified port is not available");
                        }
                        break;

                    default:
                        {
                            log.Error("Error encountered while opening HART COM port from HART driver... HART driver error code is " + driveErrorCode.ToString());
                            result = StatusCode.Bad;
                        }
                        break;
                }              
            }
            if (StatusCode.IsGood(result))
            {
                // Registration happens only after the port opened, so other components find the
                // channel by Name only in that case.
                ObjectRegistry.RegisterComponentInstance(Name, typeof(IChannel), this);
                Thread.Sleep(500);
            }
            return result;

        }

        public IAsyncResult ExecuteQuery(ChannelQuery query, int maxRetry, IOPriority priority)
        {
            Guard.ArgumentNotNull(query, "ChannelQuery");
            Guard.ArgumentNotNull(query.Data, "query.data");

            var atResult = new AsyncQueryResult();
            atResult.Response = new ChannelResponse();
            // Stays BadCommunicationCode unless the driver hands back reply data.
            atResult.Response.StatusCode = StatusCode.BadCommunicationCode;

            //If driver returned error, don't query driver further.
            //Return error response
            if (_DriverLastErrorCode != 0)
            {
                atResult.Response.StatusCode = _DriverLastErrorCode;
                atResult.IsCompleted = true;
                return atResult;
            }
            
            byte[] outData = null;
            uint responseLength = 0;
            var temp = query.Data;
            // The call returns only once the driver has produced its output, so the result is
            // complete before it is handed back.
            _Hart.IOTransmit(ref temp, 2, (int)priority, 3000, 5000, out outData, out responseLength);
            if (outData != null)
            {
                var byteResponse = new byte[outData.Length];
                // Copies each returned element into a new byte array, converting through
                // Array.GetValue.
                for (var i = 0; i < outData.Length; ++i)
                {
                    byteResponse[i] = Convert.ToByte(((Array)outData).GetValue(i));
                }
                atResult.Response.Data = byteResponse;
                atResult.Response.StatusCode = StatusCode.GoodCode;
            }
            atResult.IsCompleted = true;
            return atResult;
        }

        public ChannelResponse ExecuteQuerySync(ChannelQuery query, int maxRetry, IOPriority priority)
        {
            Guard.ArgumentNotNull(query, "ChannelQuery");
            Guard.ArgumentNotNull(query.Data, "ChannelQuery");
            var atResult = ExecuteQuery(query, maxRetry, priority) as AsyncQueryResult;
            // ExecuteQuery sets IsCompleted before returning, so this loop exits at once.
            while (!atResult.IsCompleted) { Thread.Sleep(10); }
            return atResult.Response;
        }
        
        public void Shutdown()
        {
            // Closes the driver created by Connect.
            _Hart.Close();
        }

        public NamedProperties Settings { get { return _ConnectionProperties; } }

    }
}
