/*
 * Holds the string keys that the rest of the program uses to name device variables, so each lookup
 * goes through one shared constant rather than a literal typed at the call site. Every entry is a
 * public const string, so the compiler copies its value into each assembly that reads it, and a
 * changed value only takes effect in code rebuilt against this class. The class has no state,
 * methods or instance members, and nothing here checks that keys are unique. Apart from the few
 * entries noted below, each value is the same text as its constant's name.
 */
namespace ProLink.DeviceUI
{
    /// <summary>
    /// MVNDDANames has all the names of the NDDAModbusDevice variable names 
    /// </summary>
    public class MVNDDANames
    {
        /// <summary>
        /// Unlike most entries, the value differs from the identifier: it carries a "700" prefix
        /// that the name lacks, so the key text cannot be read off the constant name.
        /// </summary>
        public const string HartDevID = "700HartDevID";
        /// <summary>
        /// This is a different key from HartDevID: its value has both the "700" prefix and the
        /// "_700" suffix.
        /// </summary>
        public const string HartDevID_700 = "700HartDevID_700";
        /// <summary>
        /// The _Str8, _Str10, _Str16 and _Str32 endings on this and later keys are part of the key
        /// text itself. FieldbusTag further down is a separate key from FieldbusTag_Str32.
        /// </summary>
        public const string Tag_Str8 = "Tag_Str8";
        public const string FieldbusTag_Str32 = "FieldbusTag_Str32";
        public const string FinalAssemblyNumber = "FinalAssemblyNumber";
        public const string SensorSerialNumber = "SensorSerialNumber";
        public const string SensorType_Str16 = "SensorType_Str16";
        public const string FlowRateInternalDamping = "FlowRateInternalDamping";
        public const string FlowCalFactor_Str10 = "FlowCalFactor_Str10";
        public const string MassRateFactor = "MassRateFactor";
        public const string DensityFactor = "DensityFactor";
        public const string VolumeRateFactor = "VolumeRateFactor";
        public const string DensityInternalDamping = "DensityInternalDamping";
        public const string DensityTemperatureCoefficient = "DensityTemperatureCoefficient";
        public const string DensityCalConstant1 = "DensityCalConstant1";
        public const string DensityCalConstant2 = "DensityCalConstant2";
        public const string Density1 = "Density1";
        public const string Density2 = "Density2";
        public const string DensityFDCalibration = "DensityFDCalibration";
        public const string DensityValueForFDCal = "DensityValueForFDCal";
        /// <summary>
        /// This key and FactoryFlowSignalOffsetAtZeroFlow differ only by the Factory prefix, so
        /// they are two separate keys; FactoryZero further down is a third, unrelated string.
        /// </summary>
        public const string FlowSignalOffsetAtZeroFlow = "FlowSignalOffsetAtZeroFlow";
        public const string FactoryFlowSignalOffsetAtZeroFlow = "FactoryFlowSignalOffsetAtZeroFlow";
        public const string StiffnessLimitSetpoint = "StiffnessLimitSetpoint";
        /// <summary>
        /// The unit-code keys are separate strings from the measurement keys beside them, such as
        /// MassFlowRate, VolumeFlowRate, Density and Temperature; no measurement key carries its
        /// unit in its own text.
        /// </summary>
        public const string StdOrSpclMassFlowRateUnitCode = "StdOrSpclMassFlowRateUnitCode";
        public const string MassFlowRate = "MassFlowRate";
        public const string MassFlowCutoffForDigitalOutputs = "MassFlowCutoffForDigitalOutputs";
        public const string StdOrSpclVolumeFlowRateUnitCode = "StdOrSpclVolumeFlowRateUnitCode";
        public const string VolumeFlowRate = "VolumeFlowRate";
        public const string GSVRefVolumeFlowRate = "GSVRefVolumeFlowRate";
        public const string GSVFlowRateUnitCode = "GSVFlowRateUnitCode";
        public const string DensityUnitCode = "DensityUnitCode";
        public const string Density = "Density";
        public const string TemperatureUnitCode = "TemperatureUnitCode";
        public const string Temperature = "Temperature";
        public const string TemperatureInternalDamping = "TemperatureInternalDamping";
        public const string PressureUnitCode = "PressureUnitCode";
        /// <summary>
        /// External_PressureInput and PressureInput are two distinct keys, and the underscore in
        /// the first is part of its value.
        /// </summary>
        public const string External_PressureInput = "External_PressureInput";
        public const string PressureInput = "PressureInput";
        public const string PressureCorrectionFactorForFlow = "PressureCorrectionFactorForFlow";
        public const string PressureCorrectionFactorForDensity = "PressureCorrectionFactorForDensity";
        public const string FlowCalibrationPressure = "FlowCalibrationPressure";
        public const string EnableCoriolisPressureComp = "EnableCoriolisPressureComp";
        public const string StiffnessOutOfLimitsLPO = "StiffnessOutOfLimitsLPO";
        public const string StiffnessOutOfLimitsRPO = "StiffnessOutOfLimitsRPO";
        /// <summary>
        /// StiffnessLPO and StiffnessRPO each have six indexed keys, _0 through _5. The unsuffixed
        /// StiffnessLPO and StiffnessRPO further down are keys of their own, not aliases for index
        /// 0.
        /// </summary>
        public const string StiffnessLPO_0 = "StiffnessLPO_0";
        public const string StiffnessLPO_1 = "StiffnessLPO_1";
        public const string StiffnessLPO_2 = "StiffnessLPO_2";
        public const string StiffnessLPO_3 = "StiffnessLPO_3";
        public const string StiffnessLPO_4 = "StiffnessLPO_4";
        public const string StiffnessLPO_5 = "StiffnessLPO_5";
        public const string StiffnessRPO_0 = "StiffnessRPO_0";
        public const string StiffnessRPO_1 = "StiffnessRPO_1";
        public const string StiffnessRPO_2 = "StiffnessRPO_2";
        public const string StiffnessRPO_3 = "StiffnessRPO_3";
        public const string StiffnessRPO_4 = "StiffnessRPO_4";
        public const string StiffnessRPO_5 = "StiffnessRPO_5";
        /// <summary>
        /// The FRFCoeff keys form ten _Real/_Imag pairs, twenty keys in all: T1 to T4 plus Dr, once
        /// for LPO and once for RPO. Keep both halves of a pair together when renaming or removing
        /// one.
        /// </summary>
        public const string FRFCoeff_T1_LPO_Real = "FRFCoeff_T1_LPO_Real";
        public const string FRFCoeff_T1_LPO_Imag = "FRFCoeff_T1_LPO_Imag";
        public const string FRFCoeff_T2_LPO_Real = "FRFCoeff_T2_LPO_Real";
        public const string FRFCoeff_T2_LPO_Imag = "FRFCoeff_T2_LPO_Imag";
        public const string FRFCoeff_T3_LPO_Real = "FRFCoeff_T3_LPO_Real";
        public const string FRFCoeff_T3_LPO_Imag = "FRFCoeff_T3_LPO_Imag";
        public const string FRFCoeff_T4_LPO_Real = "FRFCoeff_T4_LPO_Real";
        public const string FRFCoeff_T4_LPO_Imag = "FRFCoeff_T4_LPO_Imag";
        public const string FRFCoeff_Dr_LPO_Real = "FRFCoeff_Dr_LPO_Real";
        public const string FRFCoeff_Dr_LPO_Imag = "FRFCoeff_Dr_LPO_Imag";
        public const string FRFCoeff_T1_RPO_Real = "FRFCoeff_T1_RPO_Real";
        public const string FRFCoeff_T1_RPO_Imag = "FRFCoeff_T1_RPO_Imag";
        public const string FRFCoeff_T2_RPO_Real = "FRFCoeff_T2_RPO_Real";
        public const string FRFCoeff_T2_RPO_Imag = "FRFCoeff_T2_RPO_Imag";
        public const string FRFCoeff_T3_RPO_Real = "FRFCoeff_T3_RPO_Real";
        public const string FRFCoeff_T3_RPO_Imag = "FRFCoeff_T3_RPO_Imag";
        public const string FRFCoeff_T4_RPO_Real = "FRFCoeff_T4_RPO_Real";
        public const string FRFCoeff_T4_RPO_Imag = "FRFCoeff_T4_RPO_Imag";
        public const string FRFCoeff_Dr_RPO_Real = "FRFCoeff_Dr_RPO_Real";
        public const string FRFCoeff_Dr_RPO_Imag = "FRFCoeff_Dr_RPO_Imag";
        /// <summary>
        /// There are four test-tone frequency keys, numbered 1 to 4 like the T1 to T4 coefficient
        /// keys above and the AmpCal_TestTone1 to 4 keys below.
        /// </summary>
        public const string TestToneFreq_1 = "TestToneFreq_1";
        public const string TestToneFreq_2 = "TestToneFreq_2";
        public const string TestToneFreq_3 = "TestToneFreq_3";
        public const string TestToneFreq_4 = "TestToneFreq_4";
        public const string CarrierFrequency = "CarrierFrequency";
        /// <summary>
        /// Pole has a single _Real/_Imag pair with no side suffix, while Residue has one pair for
        /// LPO and one for RPO, six keys across the three.
        /// </summary>
        public const string Pole_Real = "Pole_Real";
        public const string Pole_Imag = "Pole_Imag";
        public const string Residue_LPO_Real = "Residue_LPO_Real";
        public const string Residue_LPO_Imag = "Residue_LPO_Imag";
        public const string Residue_RPO_Real = "Residue_RPO_Real";
        public const string Residue_RPO_Imag = "Residue_RPO_Imag";
        public const string FrfToneLevel = "FrfToneLevel";
        
        public const string ToneRampTime = "ToneRampTime";
        public const string BLCoef = "BLCoef";
        public const string FRFDriveTarget = "FRFDriveTarget";
        public const string FRFDrivePCoefficient = "FRFDrivePCoefficient";
        
        /// <summary>
        /// The FCFVDatalog_ prefix is part of each value. FCFVDatalog_Index further down shares the
        /// prefix although it is declared apart; declaration order has no effect on constants.
        /// </summary>
        public const string FCFVDatalog_RunNumber = "FCFVDatalog_RunNumber";
        public const string FCFVDatalog_Status = "FCFVDatalog_Status";
        public const string FCFVDatalog_RPONormalizedData = "FCFVDatalog_RPONormalizedData";
        public const string FCFVDatalog_LPONormalizedData = "FCFVDatalog_LPONormalizedData";
        public const string FCFVDatalog_TimeInitiated = "FCFVDatalog_TimeInitiated";
        
        public const string AbortCode = "AbortCode";
        public const string StateAtAbort = "StateAtAbort";
        public const string FCFVToneSpacingMultiplier = "FCFVToneSpacingMultiplier";
        public const string FCFVFrequencyDriftLimit = "FCFVFrequencyDriftLimit";
        public const string FCFVMaxSensorCurrent = "FCFVMaxSensorCurrent";
        public const string FCFVKFQ2LinearCorrectionStiffness = "FCFVKFQ2LinearCorrectionStiffness";
        public const string TSeriesFTG = "TSeriesFTG";
        public const string TSeriesFFQ = "TSeriesFFQ";
        public const string TSeriesDTG = "TSeriesDTG";
        public const string TSeriesDFQ1 = "TSeriesDFQ1";
        public const string TSeriesDFQ2 = "TSeriesDFQ2";
        public const string StiffnessLPO = "StiffnessLPO";
        public const string StiffnessRPO = "StiffnessRPO";
        public const string MassLPO = "MassLPO";
        public const string MassRPO = "MassRPO";
        public const string ResonantFreqEstimate = "ResonantFreqEstimate";
        /// <summary>
        /// DriveCurrent and DeltaT are different keys from Drive_Current and Delta_T further down,
        /// because the underscore is part of the value. Likewise, Temperature_dfp and Density_dfp
        /// are distinct from Temperature and Density.
        /// </summary>
        public const string DriveCurrent = "DriveCurrent";
        public const string DeltaT = "DeltaT";
        public const string DriveFrequency = "DriveFrequency";
        public const string LPOFilter = "LPOFilter";
        public const string RPOFilter = "RPOFilter";

        /// <summary>
        /// These are five _Real/_Imag pairs, ten keys in all: one pair for the drive tone and one
        /// for each of the four test tones.
        /// </summary>
        public const string AmpCal_DriveTone_Real = "AmpCal_DriveTone_Real";
        public const string AmpCal_DriveTone_Imag = "AmpCal_DriveTone_Imag";
        public const string AmpCal_TestTone1_Real = "AmpCal_TestTone1_Real";
        public const string AmpCal_TestTone1_Imag = "AmpCal_TestTone1_Imag";
        public const string AmpCal_TestTone2_Real = "AmpCal_TestTone2_Real";
        public const string AmpCal_TestTone2_Imag = "AmpCal_TestTone2_Imag";
        public const string AmpCal_TestTone3_Real = "AmpCal_TestTone3_Real";
        public const string AmpCal_TestTone3_Imag = "AmpCal_TestTone3_Imag";
        public const string AmpCal_TestTone4_Real = "AmpCal_TestTone4_Real";
        public const string AmpCal_TestTone4_Imag = "AmpCal_TestTone4_Imag";

        public const string Damping = "Damping";
        public const string AbortStatus = "AbortStatus";
        public const string MVState = "MVState";
        public const string FactoryZero = "FactoryZero";
        public const string TransModel = "TransModel";
        public const string ConfigChanged = "ConfigChanged";
        public const string ZeroChanged = "ZeroChanged";
        public const string MVCalType = "MVCalType";

        public const string Source = "Source";
        public const string FCFVerificationDataSetIndex = "FCFVerificationDataSetIndex";
        public const string FCFVDatalog_Index = "FCFVDatalog_Index";
        public const string FCFValidationCounter = "FCFValidationCounter";
        public const string AlgorithmProgress = "AlgorithmProgress";
        public const string AlgorithmState = "AlgorithmState";
        public const string EnableFCFVerification = "EnableFCFVerification";
        public const string OutputStateDuringFCFV = "OutputStateDuringFCFV";
        public const string DeviceTypeCodeForAttachedCore = "DeviceTypeCodeForAttachedCore";

        
         
        public const string Model700SoftwareRevision = "Model700SoftwareRevision";
        public const string MeterFingerPrintUnits = "MeterFingerPrintUnits";
        public const string MeterFingerPrintPVIndex = "MeterFingerPrintPVIndex";
        public const string FingerPrintType = "FingerPrintType";
        public const string FingerPrintVarAverage = "FingerPrintVarAverage";

        /// <summary>
        /// The value is "SensorSerialNumber", the same text as SensorSerialNumber above, so the two
        /// constants give one identical key despite their different names; a lookup cannot tell
        /// which constant was used.
        /// </summary>
        public const string RFSensorSerialNumber = "SensorSerialNumber";
        public const string FCFVTimer_TimeUntilNextRunHours = "FCFVTimer_TimeUntilNextRunHours";
        /// <summary>
        /// These keys are named only by register number. Register433 and Register424 are separate
        /// strings from StatusWord433 and StatusWord424 below.
        /// </summary>
        public const string Register433 = "Register433";
        public const string Register420 = "Register420";
        public const string Register421 = "Register421";
        public const string Register422 = "Register422";
        public const string Register424 = "Register424";
        public const string Register419 = "Register419";

        /// <summary>
        /// The byStatus keys are declared out of numeric order, with 15 before 14, which changes
        /// nothing for constants; there are no keys for 06 through 13.
        /// </summary>
        public const string byStatus00 = "byStatus00";
        public const string byStatus01 = "byStatus01";
        public const string byStatus02 = "byStatus02";
        public const string byStatus03 = "byStatus03";
        public const string byStatus04 = "byStatus04";
        public const string byStatus05 = "byStatus05";
        public const string byStatus15 = "byStatus15";
        public const string byStatus14 = "byStatus14";
        public const string byStatus16 = "byStatus16";
        public const string StatusWord424 = "StatusWord424";
        public const string StatusWord433 = "StatusWord433";

        public const string DeviceFaultStatus = "DeviceFaultStatus";
        public const string DeviceTypeCode = "DeviceTypeCode";
        public const string TransmitterSoftwareVersionNumber = "TransmitterSoftwareVersionNumber";
        public const string TransmitterSoftwareRevision = "TransmitterSoftwareRevision";
        public const string A034_MeterVerificationFailed_Active = "A034_MeterVerificationFailed_Active";
        public const string A035_MeterVerificationAborted_Active = "A035_MeterVerificationAborted_Active";


        /// <summary>
        /// Bit-suffixed register keys such as this one are separate strings from the plain
        /// Register5590 and Register5591 keys below, and nothing in this class ties a bit key to
        /// its register key.
        /// </summary>
        public const string Register5590Bit3 = "Register5590Bit3";
        public const string Register5590Bit1 = "Register5590Bit1";
        public const string Register5591Bit4 = "Register5591Bit4";
        public const string FieldbusTag = "FieldbusTag";

        /// <summary>
        /// Conditionword2 is declared further down, apart from 4 to 6; all four follow the same
        /// name-equals-value pattern.
        /// </summary>
        public const string Conditionword4 = "Conditionword4";
        public const string Conditionword5 = "Conditionword5";
        public const string Conditionword6 = "Conditionword6";
        public const string Register5589 = "Register5589";
        public const string Register5590 = "Register5590";
        public const string Register5591 = "Register5591";
        public const string Register5588Bit15 = "Register5588Bit15";
        public const string AltusCompatibleFlowTempCoeff = "AltusCompatibleFlowTempCoeff";
        public const string SpecialMassFlowUnit_Str8 = "SpecialMassFlowUnit_Str8";
        public const string SpecialVolumeFlowUnit_Str8 = "SpecialVolumeFlowUnit_Str8";
        public const string SpecialGSVFlowUnit_Str8 = "SpecialGSVFlowUnit_Str8";

        public const string FRF_DS_LPO_STIFF = "FRF_DS_LPO_STIFF";
        public const string FRF_DS_RPO_STIFF = "FRF_DS_RPO_STIFF";
        public const string FRF_Uncertainty = "FRF_Uncertainty";
        public const string FRF_MV_Output_State = "FRF_MV_Output_State";
        public const string FRF_Std_LPO_Dev = "FRF_Std_LPO_Dev";
        public const string FRF_Std_RPO_Dev = "FRF_Std_RPO_Dev";
        public const string FRF_LPO_RPO_Norm = "FRF_LPO_RPO_Norm";
        public const string FRF_Std_LPO_RPO_Dev = "FRF_Std_LPO_RPO_Dev";

        public const string MVMode = "MVMode";
        public const string SensorTypeCode = "SensorTypeCode";
        public const string PhaseGeniusFlowSeverity = "PhaseGeniusFlowSeverity";
        public const string MC_FlowRange_Status = "MC_FlowRange_Status";
        public const string Register5587 = "Register5587";
        public const string Conditionword2 = "Conditionword2";
        // Used to indicate that simulated sensors are used.
        public const string SimulatedSensorModel = "Simulated";
        /// <summary>
        /// Unlike its neighbours, the value is not the constant's name but a dotted string, so the
        /// identifier cannot be used to infer the key text.
        /// </summary>
        public const string Simulation = "galravio.simulation";
        public const string SMVLPOMeterFactor = "SMVLPOMeterFactor";
        public const string SMVRPOMeterFactor = "SMVRPOMeterFactor";
        public const string AIDriveGain = "AIDriveGain";
        public const string DriveGain = "DriveGain";
        /// <summary>
        /// The DB_ prefix is part of both the name and the value, making these keys distinct from
        /// the FRF_DS_ stiffness keys above.
        /// </summary>
        public const string DB_FRF_LPO_WATER_STIFF = "DB_FRF_LPO_WATER_STIFF";
        public const string DB_FRF_RPO_WATER_STIFF = "DB_FRF_RPO_WATER_STIFF";
        public const string FRF_Std_Pooled_Stiff = "FRF_Std_Pooled_Stiff";

        public const string Drive_Current = "Drive_Current";
        public const string Delta_T = "Delta_T";
        public const string Temperature_dfp = "Temperature_dfp";
        public const string Density_dfp = "Density_dfp";

        /// <summary>
        /// The three formatter keys follow the same name-equals-value pattern as the variable keys,
        /// and nothing in this class sets them apart from those keys.
        /// </summary>
        public const string SWRevisionFormatter = "SWRevisionFormatter";
        public const string ThreeDecimalVersionFormatter = "ThreeDecimalVersionFormatter";
        public const string TwoDecimalVersionFormatter = "TwoDecimalVersionFormatter";




        /// <summary>
        /// LPOAmplitude and RPOAmplitude close the list. New keys can go anywhere in the class,
        /// because declaration order has no effect.
        /// </summary>
        public const string LPOAmplitude = "LPOAmplitude";
        public const string RPOAmplitude = "RPOAmplitude";

       




    }
}
