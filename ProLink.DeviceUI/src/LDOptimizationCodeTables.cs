namespace ProLink.DeviceUI
{
    /// <summary>
    /// SensorType values that allow the non-ideal fluids option (LDOptimizationMediator): not in the code base, so each
    /// holds a number no device reports (103000 and up, one apiece) until the table joins; their branches are not taken.
    /// </summary>
    public enum ISensorType
    {
        Coriolis = 103010,
        Elite75 = 103011,
        FastEliteII = 103012,
        ESensor = 103013,
        ENSensor = 103014
    }

    /// <summary>
    /// LDOptimizationType value of the gas standard density: not in the code base, so it holds a number no device
    /// reports until the table joins (the mediator treats 0 as no type set).
    /// </summary>
    public enum ILDOptimizationType
    {
        GasStandardDensity = 103015
    }

    /// <summary>
    /// Value of a disabled enable/disable selection: 0, as the same screen reads EnableDisableLDOptimization
    /// (Convert.ToBoolean: 0 is off).
    /// </summary>
    public enum IEnabledisableselection
    {
        Disable = 0
    }
}
