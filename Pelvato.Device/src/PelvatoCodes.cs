namespace Pelvato.Device
{
    /// <summary>
    /// TemperatureMode as the mediators compare it: 1 when a temperature sensor (RTD) is fitted, 0 without
    /// (CommunicationHARTVariableEnum and MassCompensationConfigurationMediator test the same numbers).
    /// </summary>
    public enum TemperatureMode
    {
        Without_RTD = 0,
        With_RTD = 1
    }

    /// <summary>
    /// DesiredCompensation choices, in the order of the device's values 0 to 3 that the compensation
    /// mediators switch on.
    /// </summary>
    public enum DesiredCompensation
    {
        None = 0,
        StandardStubbyDensity = 1,
        LiquidRtd = 2,
        ChosenLookupDensity = 3
    }

    /// <summary>
    /// ProcessFluid values: 0 none, and the two steam compensations 2 and 3, the fluids for which the
    /// display mediators show process density.
    /// </summary>
    public enum ProcessFluidCompensation
    {
        None = 0,
        MassCompSteam = 2,
        VolumeCompSteam = 3
    }

    /// <summary>
    /// mv_liquid: 1 when the liquid is user defined.
    /// </summary>
    public enum UserDefinedLiquid
    {
        False = 0,
        True = 1
    }

    /// <summary>
    /// HART density unit codes (the values GALRAVIO.Device.Unit_Code gives the same units).
    /// </summary>
    public enum NDDA_Engg_UNITS_CODE
    {
        GRAM_PER_CUBIC_CENTIMETER = 91,
        KG_PER_M3 = 92,
        POUND_PER_GALLON_US = 93,
        POUND_PER_CUBIC_FT = 94,
        GRAM_PER_MILLILITER = 95,
        KG_PER_LITER = 96,
        GRAM_PER_LITER = 97,
        POUND_PER_CUBIC_INCH = 98
    }

    /// <summary>
    /// Host communication codes.
    /// </summary>
    public static class HostCommunication
    {
        /// <summary>
        /// HART time unit codes of a special unit's base time unit, as the pulse scaling operations
        /// compare them (50 minute, 51 second, 52 hour, 53 day).
        /// </summary>
        public enum enumSpecialTimeUnit
        {
            PerMinute = 50,
            PerSecond = 51,
            PerHour = 52,
            PerDay = 53
        }
    }

    /// <summary>
    /// Transmitter kinds the commissioning wizard singles out. Their type codes are not in the code base:
    /// each holds a number no device reports (65201 and up), so those branches are not taken.
    /// </summary>
    public enum NDDADeviceType
    {
        RHC = 65201,
        RFT = 65202,
        IFT = 65203
    }

    /// <summary>
    /// Magmaster device type codes: not in the code base, so each holds a number no device reports.
    /// </summary>
    public static class DeviceTypeCode
    {
        public const int Magmaster4000 = 65211;
        public const int Magmaster4000Ex = 65212;
        public const int Magmaster4000Exd = 65213;
    }

    /// <summary>
    /// States of the universal trim's status control (shown by name).
    /// </summary>
    public enum UniversalTrimStatus
    {
        Started,
        InProgress,
        DeviceStucked,
        failed,
        Passed
    }

    /// <summary>
    /// States of the re-baseline status control (shown by name).
    /// </summary>
    public enum RebaselineStatus
    {
        Started
    }
}
