/*
 * Serial converter kinds: RS-232 or USB to RS-485 or Bell 202.
 */
namespace ProLink.Core
{
    public enum ConverterType
    {
        RS232to485 = 0,
        RS232toBell202 = 1,
        USBto485 = 2,
        USBtoBell202 = 3
    }
}
