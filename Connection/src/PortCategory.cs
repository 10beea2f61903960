/*
 * Internal enum of two port categories: serial port (0) and USB (1).
 */
namespace Connection
{
    internal enum PortCategory
    {
        SerialPort = 0,
        USB = 1
    }
}
