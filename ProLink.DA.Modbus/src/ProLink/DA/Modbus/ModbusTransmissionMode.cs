/*
 * The modes are static readonly ints, not an enum, so any int passes where a mode is expected.
 */
namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Modbus TransmissionModes
    /// </summary>
    public static class ModbusTransmissionMode
    {
        public static readonly int RTU = 0;
        public static readonly int ASCII = 1;
    }
}
