/*
 * Keys for the parts of a physical link: transmitter, converter and COM port names, control names
 * and types, numbered 0 to 8.
 */
namespace Connection.View
{
    public enum PhysicalConnectionInfo
    {
        TransmitterName = 0,
        TransmitterControlName = 1,
        ConverterName = 2,
        ConverterControlName = 3,
        ConverterType = 4,
        ConverterCategory = 5,
        ComPortType = 6,
        ComPortControlName = 7,
        ComPortName = 8
    }
}
