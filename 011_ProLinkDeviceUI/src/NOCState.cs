namespace ProLink.DeviceUI
{
    // TEMP other helper: NOCState belongs to the item value code tables another part adds (NOCDDOilActionMediator,
    // StartAveraging, ...); this copy holds only the member NOCDDOilMediator reads, and gives way to that one on merge.
    /// <summary>
    /// NOCState values. The code for a finished averaging is not in the code base: it holds a number the device does not
    /// report, so its branch is not taken until the table joins.
    /// </summary>
    public enum NOCState
    {
        AveragingComplete = 102061
    }
}
