namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Names of register map items that handlers read on their own; the handlers use each name's
    /// text (ToString) as the item name.
    /// </summary>
    public enum ProtocolItemName
    {
        EnableUseExternalTempForCalcs,
        EnableCoriolisPressureComp,
        MilliampInputSource,
        PolledVariableCode1,
        PolledVariableCode2,
        PollingControlCode1,
        PollingControlCode2,
        DEN_PolledVariable_Code3,
        DEN_PolledVariable_Code4,
        DSPBasicCalcUpdateRate,
    }
}
