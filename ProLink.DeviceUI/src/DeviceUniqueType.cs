namespace ProLink.DeviceUI
{
    /// <summary>
    /// Device type codes (DeviceIdentity.DeviceTypeCode) as the diagnostic variable, outputs and AOC calibration screens
    /// name them. Where the code base gives the code, it is taken:
    /// DiagnosticVariableMediator.GetCPRevision repeats ProLink.Controls' DeviceUI.GetCPRevision and GALRAVIO.Device's
    /// CPRevisionFeature.GetCPRevision, which test 40 for the two-decimal revision read again as three decimals from 3.1,
    /// and 50, 80, 51, 52, 998, 57, 53, 54, 58, 55, 59, 22, 61 (in that order) for the three-decimal version number;
    /// the 1500 SEC is 37, the type whose filling software is revision 43-44 (DiscreteIOMediator, MeterPrintableItemsImpl),
    /// which ProcessVariableWidgetNew pairs with 57 and 59 as OutputsScreenWidgetMediator pairs it with
    /// CoriolisEnhancedSeriesBasic and Enhanced1700.
    /// </summary>
    public static class DeviceUniqueType
    {
        public const int Enhanced5700 = 40;
        public const int Analog1000 = 50;
        public const int Analog3700 = 80;
        public const int MultiVariable3700 = 51;
        public const int MultiFrequency3700 = 52;
        public const int PressureDensityTemperature = 998;
        public const int CoriolisEnhancedSeriesBasic = 57;
        public const int CoriolisRHEnhancedSeriesBasic = 53;
        public const int Enhanced1500 = 54;
        public const int Model9F = 58;
        public const int Analog1700 = 55;
        public const int Enhanced1700 = 59;
        public const int Analog2000 = 22;
        public const int Enhanced1500_RHCT = 61;
        public const int Enhanced1500_SEC = 37;

        // Not in the code base: each holds a number no device reports (101101 and up, one apiece) until the device
        // type table joins, so their branches are not taken.
        public const int Enhanced1600 = 101101;
        public const int Enhanced1600_SER = 101102;
        public const int CoriolisBaseSeriesBasic = 101103;
        public const int Model7821 = 101104;
        public const int BaseGALRAVIO = 101105;
        public const int CoriolisEnhanced2500 = 101106;
        public const int Enhanced1700_1200_SECFilling = 101107;
        public const int Analog2000RH = 101108;
    }
}
