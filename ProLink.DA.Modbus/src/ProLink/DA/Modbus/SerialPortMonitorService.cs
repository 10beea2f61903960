using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Whether serial ports appeared or went away.
    /// </summary>
    public enum EventType
    {
        Added,
        Removed,
    }

    /// <summary>
    /// The change and the serial ports present after it.
    /// </summary>
    public class PortsChangedEventArgs : EventArgs
    {
        public PortsChangedEventArgs(EventType eventType, string[] serialPorts)
        {
            EventType = eventType;
            SerialPorts = serialPorts;
        }

        public EventType EventType { get; private set; }

        public string[] SerialPorts { get; private set; }
    }

    /// <summary>
    /// Watches the system's serial port names (once a second, while anyone listens) and tells the
    /// listeners when ports are plugged in or pulled out, so a channel can close and reopen its port.
    /// </summary>
    public static class SerialPortMonitorService
    {
        private static readonly object s_Lock = new object();
        private static EventHandler<PortsChangedEventArgs> s_PortsChanged;
        private static Timer s_Timer;
        private static string[] s_Ports = new string[0];

        public static event EventHandler<PortsChangedEventArgs> PortsChanged
        {
            add
            {
                lock (s_Lock)
                {
                    s_PortsChanged += value;
                    if (s_Timer == null)
                    {
                        s_Ports = SerialPort.GetPortNames();
                        s_Timer = new Timer(Poll, null, 1000, 1000);
                    }
                }
            }
            remove
            {
                lock (s_Lock)
                {
                    s_PortsChanged -= value;
                    if (s_PortsChanged == null && s_Timer != null)
                    {
                        s_Timer.Dispose();
                        s_Timer = null;
                    }
                }
            }
        }

        private static void Poll(object state)
        {
            string[] ports = SerialPort.GetPortNames();
            string[] previous;
            EventHandler<PortsChangedEventArgs> handlers;
            lock (s_Lock)
            {
                previous = s_Ports;
                s_Ports = ports;
                handlers = s_PortsChanged;
            }
            if (handlers == null)
            {
                return;
            }
            if (previous.Except(ports).Any())
            {
                handlers(null, new PortsChangedEventArgs(EventType.Removed, ports));
            }
            if (ports.Except(previous).Any())
            {
                handlers(null, new PortsChangedEventArgs(EventType.Added, ports));
            }
        }
    }
}
