namespace ProLink.Core
{
    public enum PortAvaialblityType
    {
        Available = 0,
        InUseByServer,
        InUse
    }
}
