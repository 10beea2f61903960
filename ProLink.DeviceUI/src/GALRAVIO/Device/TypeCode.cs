// Written for the build: the device type codes GALRAVIODevice compares with Identity.DeviceTypeCode, which no part
// defines; it sits next to GALRAVIODevice, its only user. Each takes the number that the same rule uses where other
// code writes it as a number: 61 is the device with the output option boards 21, 22 and 23 (ConnectionService,
// ClientNDDADevice, GalravioTransmitter.TYPE_ORION); 30 and 7 read their tag from Tag_Str8_9701 (TYPE_IFT_9701_03,
// TYPE_RFT_9712); 72, 73, 74 and 78 from FieldbusTag, and 78 reports its channel assignment through
// OutputChannelBTypeAssignment (Gen5ProLinkGradientInputWaveLabel); 42 with board type 24 is named "2700A CN" (the
// HART and Modbus device finders); 65 is the frequency-input device.
namespace GALRAVIO.Device
{
    /// <summary>Device type codes that GALRAVIODevice compares with Identity.DeviceTypeCode.</summary>
    public static class TypeCode
    {
        public const int Orion = 61;
        public const int Orion_2500 = 61;
        public const int Orion_2700 = 42;
        public const int OrionST800Analog = 30;
        public const int OrionST800Plus = 7;
        public const int OrionST800ISFFisfaultTolerant = 72;
        public const int OrionST800ISFFphase2 = 73;
        public const int OrionST800ISFFphase2Plus = 74;
        public const int Orion_2550 = 78;
        public const int Coriolis_Specialty = 65;
    }
}
