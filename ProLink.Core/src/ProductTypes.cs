namespace ProLink.Core
{
    /// <summary>
    /// Basic is 0 and is the default of an unset value.
    /// </summary>
    public enum ProductTypes
    {
        Basic = 0,
        Professional,
        /// <summary>The dual-core edition: the MC flow range and multiphase history screens are left out.</summary>
        DualCore,
        // The edition under which the connection screen offers Modbus TCP; no licence service here gives it.
        POWER
    }
}
