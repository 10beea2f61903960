namespace GALRAVIO.Device
{
    public static class VendorCode
    {
        /// <summary>
        /// Vendor identifiers as devices report them.
        /// </summary>
        public const int ZenbeLio = 31;
        // GALRAVIODevice's name for vendor 31 (the vendor of its transmitters, as in the simulated device's definition).
        public const int MicroMotion = 31;
        public const int Pelvato = 38;
    }
}
