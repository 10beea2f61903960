namespace ProLink.DeviceUI
{
    /// <summary>
    /// Values of MilliampInputSource: 53 pressure, 55 temperature, 251 none (the codes the HART polling and
    /// temperature source write commands put in MilliampInputSource; ProLink.Density's MilliAmpInput). The density
    /// input's code is not in the code base: it holds a number no device reports until the table joins, so its
    /// branch is not taken. The caller casts it to short, so it is 10404 instead of 104000 and up.
    /// </summary>
    public enum MilliAMPInput
    {
        PressureAI = 53,
        TemperatureAI = 55,
        NotUsed = 251,
        DensityAI = 10404
    }
}
