namespace GALRAVIO.Device
{
    /// <summary>
    /// Device type codes GALRAVIODevice compares with DeviceIdentity.DeviceTypeCode. Orion is 61
    /// (GalravioTransmitter.TYPE_ORION); the other models' codes are not in the code base, so each holds a number no
    /// device reports (100000 and up, one apiece) until the device type table joins, and their branches are not taken.
    /// </summary>
    public static class TypeCode
    {
        public const int Orion = 61;
        public const int Orion_2500 = 100301;
        public const int Orion_2550 = 100302;
        public const int Orion_2700 = 100303;
        public const int OrionST800Analog = 100304;
        public const int OrionST800Plus = 100305;
        public const int OrionST800ISFFisfaultTolerant = 100306;
        public const int OrionST800ISFFphase2 = 100307;
        public const int OrionST800ISFFphase2Plus = 100308;
        public const int Coriolis_Specialty = 100309;
    }
}
