// Stand-in for the GalravioDAHartDLLLib COM HART modem driver: no modem is attached, so Open reports
// failure (status 0) and IOTransmit receives nothing.
using System;

namespace GalravioDAHartDLLLib
{
    public class HartIOClass
    {
        public string Port { get; set; }
        public byte Parity { get; set; }
        public byte StopBits { get; set; }
        public byte ToggleRTS { get; set; }
        public uint BaudRate { get; set; }
        public byte MasterType { get; set; }

        public void Open(out uint openStatus, out uint preamble)
        {
            openStatus = 0;
            preamble = 0;
        }

        public void IOTransmit(ref Array transmit, int retries, out Array receive, out uint receivedBytes)
        {
            receive = null;
            receivedBytes = 0;
        }

        public void Close()
        {
        }
    }
}
