namespace GALRAVIO.Device
{
    public static class VendorCode
    {
        /// <summary>
        /// Vendor identifiers as devices report them.
        /// </summary>
        public const int ZenbeLio = 31;
        public const int Pelvato = 38;
    }
}
