namespace ProLink.DeviceUI
{
    // The fingerprint selections MVStartPageViewModel writes before reading the factory fingerprint average
    // (FingerPrintType, MeterFingerPrintUnits, MeterFingerPrintPVIndex). Their codes are not in the code base, so each
    // holds a number no device accepts for these items (100000 and up) until the fingerprint tables join: the writes
    // are refused and the factory zero is not computed from a wrong selection.

    /// <summary>Which fingerprint is read (FingerPrintType).</summary>
    public enum Disposition
    {
        Factory = 100701
    }

    /// <summary>The units of the fingerprint values (MeterFingerPrintUnits).</summary>
    public enum UnitCategory
    {
        Process = 100702
    }

    /// <summary>The process variable whose fingerprint is read (MeterFingerPrintPVIndex).</summary>
    public enum IndexSelection
    {
        PVMassFlow = 100703
    }
}
