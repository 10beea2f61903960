namespace ProLink.DeviceUI
{
    /// <summary>
    /// Values of the item NOCState that the net oil density determination screens compare with. These codes are not
    /// in the code base (its literal twins name only 2 and 3, the purge and the running well test): each holds a
    /// number no device reports until the table joins, so their branches are not taken.
    /// </summary>
    public enum NOCState
    {
        AveragingComplete = 104001,
        Idle = 104002,
        PreferenceForIntermediateWaterCutOrOilSamplDens = 104003,
        PreferenceForWaterDetAverage = 104004,
        WaterCalibrating = 104005
    }
}
