/*
 * Gathers item names as string constants so the compensation and wet gas code refers to each
 * device data item by one shared literal. Each value repeats its identifier exactly. As const
 * fields, the values are copied into calling code at compile time, so callers must be rebuilt to
 * see a changed value.
 */
namespace ProLink.DeviceUI
{
    /// <summary>
    /// Names of the device data items that the pressure compensation, external compensation (mass and
    /// volume flow) and wet gas measurement mediators read, write, show and hide; each value is the item's
    /// name.
    /// </summary>
    public static class DD_ItemNames
    {
        public const string APMSetup = "APMSetup";
        public const string DEN_BasePressure = "DEN_BasePressure";
        public const string DEN_BasePressureAbsolute = "DEN_BasePressureAbsolute";
        public const string DEN_BasePressureGauge = "DEN_BasePressureGauge";
        /// <summary>
        /// The third and fourth HART polling slots use DEN_-prefixed names for their control code,
        /// tag and polled variable. The first and second slots use PolledVariableCode1/2 and
        /// PollingTag1_Str8/2 instead, so code that walks the slots must switch naming between slot
        /// 2 and slot 3.
        /// </summary>
        public const string DEN_HARTPollControlCode3 = "DEN_HARTPollControlCode3";
        public const string DEN_HARTPollControlCode4 = "DEN_HARTPollControlCode4";
        public const string DEN_HARTPollingTag3 = "DEN_HARTPollingTag3";
        public const string DEN_HARTPollingTag4 = "DEN_HARTPollingTag4";
        public const string DEN_PolledVariable_Code3 = "DEN_PolledVariable_Code3";
        public const string DEN_PolledVariable_Code4 = "DEN_PolledVariable_Code4";
        public const string DEN_PressureOffset = "DEN_PressureOffset";
        public const string DensityUnitCode = "DensityUnitCode";
        /// <summary>
        /// Each Enable item names its own switch and is its own string. EnableMassFlowCalcFrmHART
        /// and EnableCorrectedVolFrmHART belong to mass flow and volume flow external compensation
        /// respectively, alongside the Coriolis pressure and wet gas switches.
        /// </summary>
        public const string EnableCoriolisPressureComp = "EnableCoriolisPressureComp";
        public const string EnableCorrectedVolFrmHART = "EnableCorrectedVolFrmHART";
        public const string EnableMassFlowCalcFrmHART = "EnableMassFlowCalcFrmHART";
        public const string EnableWetGasMeasurement = "EnableWetGasMeasurement";
        public const string External_PressureInput = "External_PressureInput";
        public const string GSVFlowCutOff = "GSVFlowCutOff";
        public const string GSVFlowRateUnitCode = "GSVFlowRateUnitCode";
        public const string GasStandardVolume = "GasStandardVolume";
        public const string LiquidVolume = "LiquidVolume";
        public const string MassFlowPollingSlot = "MassFlowPollingSlot";
        public const string MassFlowSource = "MassFlowSource";
        public const string PolledVariableCode1 = "PolledVariableCode1";
        public const string PolledVariableCode2 = "PolledVariableCode2";
        public const string Polling = "Polling";
        public const string PollingTag1_Str8 = "PollingTag1_Str8";
        public const string PollingTag2_Str8 = "PollingTag2_Str8";
        public const string PressurePollingSlot = "PressurePollingSlot";
        public const string PressureSource = "PressureSource";
        public const string PressureSourceDataGroup = "PressureSourceDataGroup";
        public const string PressureType = "PressureType";
        public const string PressureUnitCode = "PressureUnitCode";
        /// <summary>
        /// Pressure unit appears under three item names: PressureUnitCode, PressureUnit_Gas and
        /// PressureUnit_Orion. They are separate strings, so each lookup reaches only the item it
        /// names.
        /// </summary>
        public const string PressureUnit_Gas = "PressureUnit_Gas";
        public const string PressureUnit_Orion = "PressureUnit_Orion";
        public const string SGUComparedtoWater = "SGUComparedtoWater";
        public const string TemparatureSource = "TemparatureSource";
        public const string VolumeFlowPollingSlot = "VolumeFlowPollingSlot";
        public const string VolumeFlowSource = "VolumeFlowSource";
        public const string WaterCutDataGroup = "WaterCutDataGroup";
    }
}
