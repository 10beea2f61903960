namespace ProLink.Core
{
    public enum PortAvaialblityType
    {
        Available = 0,
        InUseByServer,
        InUse,
        // The connection screens' names for an available port.
        Normal = Available,
        AVAILABLE = Available
    }
}
