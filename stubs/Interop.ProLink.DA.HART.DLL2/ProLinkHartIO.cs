// Stand-in for the ProLink HART I/O COM interface (Interop.ProLink.DA.HART.DLL2): the members this
// program calls; the COM class behind it is the modem's and is not here.
namespace Interop.ProLink.DA.HART.DLL2
{
    public interface ProLinkHartIO
    {
        string Port { get; set; }
        byte Parity { get; set; }
        byte StopBits { get; set; }
        byte ToggleRTS { get; set; }
        uint BaudRate { get; set; }
        byte MasterType { get; set; }

        void Open(out uint masterHandle, out uint result);
        void IOTransmit(ref byte[] transmit, int retries, int priority, out byte[] receive, out uint receivedBytes);
        void Close();
    }
}
