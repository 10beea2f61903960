namespace ProLink.DeviceUI
{
    /// <summary>
    /// Values of the item OutputType that show the water cut data group. These codes are not in the code base: each
    /// holds a number no device reports until the table joins, so the group stays hidden.
    /// </summary>
    public enum WaterCutSignalSelect
    {
        Inverted = 104007,
        Invert_Reverse = 104008,
        Invert_WC = 104009
    }
}
