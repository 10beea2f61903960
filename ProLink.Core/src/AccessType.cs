namespace ProLink.Core
{
    /// <summary>
    /// Enumeration of access permissions for values.
    /// </summary>
    public enum AccessType
    {
        /// <summary>
        /// Read-only access to value.
        /// </summary>
        Read = 0,
        /// <summary>
        /// Write-only access to value.
        /// </summary>
        Write = 1,
        /// <summary>
        /// Read-Write access to value.
        /// </summary>
        ReadWrite = 2
    }
}
