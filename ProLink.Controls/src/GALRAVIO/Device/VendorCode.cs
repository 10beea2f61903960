namespace GALRAVIO.Device
{
    public static class VendorCode
    {
        /// <summary>
        /// Vendor identifiers as devices report them.
        /// </summary>
        public const int ZenbeLio = 31;
        /// <summary>The same vendor (31) under the name GALRAVIODevice reads.</summary>
        public const int MicroMotion = ZenbeLio;
        public const int Pelvato = 38;
    }
}
