/*
 * Lists the machine's serial ports and marks each one as available, locked or occupied by a
 * registered channel. Ports come from ComPortHelper, or from SerialPort.GetPortNames when the
 * helper returns null. A pass under a static lock then adds one PortStatus per port to the out
 * list. Errors come back as an error status code instead of an exception.
 */
using System;
using NLog;
using ProLink.Core;
using ProLink.Core.Util;
using System.Collections.Generic;

namespace ProLink.Core.Util
{
    public class PortStatusFinder
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Static, and overwritten by each call, so all instances use the provider passed to the
        /// latest GetPortStatus.
        /// </summary>
        public static IResourceProvider _StringProvider;
        /// <summary>
        /// The out list is created before any work. Callers therefore always get a list: empty when
        /// enumeration fails, and holding only the ports already handled when a channel lookup
        /// fails.
        /// </summary>
        public StatusCode GetPortStatus(OperationContext context, out PortStatusList portStatusList ,IResourceProvider _ResourceProvider)
        {
            Guard.ArgumentNotNull(context, "context");
            StatusCode portStatusResult = StatusCode.Good;
            portStatusList = new PortStatusList();
            _StringProvider = _ResourceProvider;

            List<PortInfo> portInfoList = new List<PortInfo>();

            try
            {
                portInfoList = ComPortHelper.GetPortInformation();

                if (portInfoList != null)
                foreach (PortInfo _PortInfo in portInfoList)
                {
                    // Ports whose description contains this text get a localized description from
                    // the resource provider instead.
                    if (_PortInfo.Description.Contains("Micro Motion 5700 USB Port"))
                    {
                        _PortInfo.Description = _StringProvider.GetString("VelledexUSBPort");
                    }
                }
            }

            catch (Exception ex)
            {
                log.Error("Error while getting Port information in GetPortStatus", ex);
                portStatusResult = new StatusCode(0x80000000);
                DiagnosticInfo _DI = new DiagnosticInfo();
                _DI.StatusCode = portStatusResult;
                _DI.AdditionalInfo = "Error while getting Port information " + ex.Message;

                return portStatusResult;
            }


            // Only names are available here, so Description repeats the name and every port is
            // typed as Serial.
            if (portInfoList == null)
            {
                //WMI -Win32_SerialPort is not registered do the old way
                portInfoList = new List<PortInfo>();
                foreach (string portName in System.IO.Ports.SerialPort.GetPortNames())
                {
                    PortInfo pInfo = new PortInfo();
                    pInfo.Type = PortType.Serial;
                    pInfo.Description = portName;
                    pInfo.Name = portName;
                    portInfoList.Add(pInfo);
                }
            }
            // The lock is static, so only one call at a time, across all instances, runs the
            // status pass.
            lock (_lock)
            {
                //until now we have found out all the port on the system.
                //now for each port we will find out the status.
                foreach (PortInfo _portInfo in portInfoList)
                {
                    PortStatus portStatus = new PortStatus();

                    portStatus.Name = _portInfo.Name;
                    // Description takes the port name, while FriendlyName takes the detected
                    // description.
                    portStatus.Description = _portInfo.Name;
                    portStatus.FriendlyName = _portInfo.Description;
                    portStatus.VendorID = _portInfo.VendorID;
                    portStatus.ProductID = _portInfo.ProductID;
                    portStatus.PortType = _portInfo.Type;
                    // The channel check below can still change Locked or Available to Occupied.
                    if (ComPortHelper.IsInUse(_portInfo.Name))
                    {
                        portStatus.Status = PortAvailability.Locked;
                    }
                    else
                    {
                        portStatus.Status = PortAvailability.Available;
                    }

                    try
                    {
                        foreach (IChannel channel in ObjectRegistry.GetAll<IChannel>())
                        {
                            object obj;
                            // Any registered channel whose PORT setting equals this port's name
                            // marks the port Occupied.
                            if (channel.Settings.TryGetValue("PORT", out obj) && _portInfo.Name == obj.ToString())
                            {
                                portStatus.Status = PortAvailability.Occupied;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Debug("Error while getting Port information ", ex);
                        portStatusResult = new StatusCode(0x80000000);
                        DiagnosticInfo _DI = new DiagnosticInfo();
                        _DI.StatusCode = portStatusResult;
                        _DI.AdditionalInfo = "Error while getting Port information " + ex.Message;

                        return portStatusResult;
                    }

                    portStatusList.Add(portStatus);
                }
            }
            return portStatusResult;
        }

        static object _lock = new object();
    }
}
