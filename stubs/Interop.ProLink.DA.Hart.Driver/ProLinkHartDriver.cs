// Stand-in for the ProLink HART driver COM class (Interop.ProLink.DA.Hart.Driver): no driver is
// installed, so the port never opens and GetLastErrorCode gives 15 (port not available).
namespace Interop.ProLink.DA.Hart.Driver
{
    public class ProLinkHartDriver
    {
        private bool _Open;

        public void Open(string port)
        {
            _Open = false;
        }

        public bool IsOpen()
        {
            return _Open;
        }

        public void Configure(int channel, int masterType, int mode)
        {
        }

        public void SubscribeHartMessage(int messageType)
        {
        }

        public uint GetLastErrorCode()
        {
            return 15;
        }

        public void IOTransmit(ref byte[] transmit, int retries, int priority, int responseTimeout, int totalTimeout, out byte[] receive, out uint receivedBytes)
        {
            receive = null;
            receivedBytes = 0;
        }

        public void Close()
        {
        }
    }
}
