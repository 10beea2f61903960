/*
 * Direction of an I/O request: Read is 0, Write is 1.
 */
namespace ProLink.Core
{
    public enum IOType
    {
        Read = 0,
        Write = 1
    }
}
