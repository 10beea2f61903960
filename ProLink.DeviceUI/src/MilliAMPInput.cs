using ProLink.Core;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Values of MilliampInputSource: the polled-variable codes 53 pressure, 55 temperature and 251 none (Core's
    /// PolledVariableCodes, which the HART polling and temperature source write commands put in MilliampInputSource). The
    /// density input's code is not in the code base: it holds a number no device reports until the table joins, so its
    /// branch is not taken. The caller casts it to short, so it is 10404 instead of 104000 and up.
    /// </summary>
    public enum MilliAMPInput
    {
        PressureAI = (int)PolledVariableCodes.PVC_PRESSURE,
        TemperatureAI = (int)PolledVariableCodes.PVC_TEMPERATURE,
        NotUsed = (int)PolledVariableCodes.NOT_USED,
        DensityAI = 10404
    }
}
