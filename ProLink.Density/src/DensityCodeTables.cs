namespace ProLink.Density
{
    // Code tables the density screens compare device values with. Where the code base gives a value it
    // is taken (each comment says where). The other values are not in the code base: each holds a number
    // no device reports (1000 and up, one apiece) until the device's code table joins, so the branches
    // for those values are not taken.

    /// <summary>
    /// Polled-variable codes of the four polling slots (PolledVariableCode1/2, DEN_PolledVariable_Code3/4):
    /// 55 the external temperature and 251 a free slot (the temperature source mediators' TemperatureVariableCode
    /// and FreeVariableCode).
    /// </summary>
    public enum Enum_PolledVariableCode
    {
        Temperature = 55,
        sampleTemperature = 1000,
        UserDefinedVariable = 1001
    }

    /// <summary>
    /// Polled-variable codes of the slots as the pressure and water cut mediators name them: 251 none (the
    /// code ClearSlots writes), 53 the external pressure (ExternalInputWidgetMediators' pressureVariableCode).
    /// </summary>
    public enum DensityDataItemPolledVariableCode
    {
        None = 251,
        External_PressurePV = 53,
        Standard_DensityPV = 1002
    }

    /// <summary>
    /// The water cut polled from a slot (the water cut mediator's polling-slot lookup).
    /// </summary>
    public enum AS880_TS_WC_DensityDataItemPolledVariableCode
    {
        PERC_WATER_CUT = 1003
    }

    /// <summary>
    /// The PTZ polled variables the PTZ density mediator looks for in the polling slots.
    /// </summary>
    public enum Parameter
    {
        PTZ4Pt = 1004,
        PTZ1Pt = 1005
    }

    /// <summary>
    /// Values of the item OutputType that show the water cut data.
    /// </summary>
    public enum OutputType
    {
        WaterCut_TS3 = 1006,
        WaterCut_TS3_TS3 = 1007,
        WaterCutWithPressure = 1008,
        WetGasWithPressure = 1009
    }

    /// <summary>
    /// Values of DEN_GasCompressibilityCalcType, as SetCompressibilityStatusMediator reads them: 0 AGA NX-19,
    /// 1 AGA NX-19 Mod, 2 AGA NX-19 Mod 3, 3 SGERG-88.
    /// </summary>
    public enum CompressibilityType
    {
        AGANX19 = 0,
        AGANX19Mod = 1,
        AGANX19Mod3 = 2,
        GERG88 = 3
    }

    /// <summary>
    /// An enable item's values: 0 disabled (SetCompressibilityStatusMediator's "0 //Disabled"), 1 enabled.
    /// </summary>
    public enum EnableType
    {
        Disable = 0,
        Enable = 1
    }

    /// <summary>
    /// The active calibration (ActiveCalibration) of a gas meter's four calibration ranges.
    /// </summary>
    public enum CalibrationPoint
    {
        One = 1010,
        Two = 1011,
        Three = 1012,
        Four = 1013
    }

    /// <summary>
    /// Item value codes of the pressure and mA input screens. The mA input source and the polling slots share
    /// the polled-variable codes: 53 pressure, 55 temperature, 251 none (as in Enum_PolledVariableCode and
    /// DensityDataItemPolledVariableCode).
    /// </summary>
    public static class Ftb1300FieldValues
    {
        public enum MilliAmpInput
        {
            Pressure = 53,
            Temperature = 55,
            NoInput = 1017,
            NoPollingVariable = 1018
        }

        public enum PolledVariable
        {
            Temperature = 55,
            None = 251
        }

        /// <summary>
        /// Values of PressureSource: the pressure taken from the external input.
        /// </summary>
        public enum PressureSourceForCoriolisMeasure
        {
            ExternalInput = 1019
        }
    }

    /// <summary>
    /// Constants of the viscosity screens.
    /// </summary>
    public static class MiscConstants
    {
        /// <summary>
        /// Values of DEN_ReferredViscMethod: 2 the matrix method (the referred method whose unit follows
        /// MatrixDataUnit in BindableViscosityUnitDataItem).
        /// </summary>
        public enum DensityViscosityMethod
        {
            Matrix = 2,
            ASTM_D_6822_02 = 1014,
            Float = 1015
        }
    }
}

namespace Peripheral.ModbusDevice
{
    /// <summary>
    /// Device type codes of the Modbus peripheral meters the pressure compensation mediator compares
    /// DeviceIdentity.DeviceTypeCode with (as short). The values are not in the code base: each holds a number
    /// no device reports (30001 and up, one apiece) until the device code table joins, so the branches for
    /// those products are not taken.
    /// </summary>
    public enum DeviceTypeCode
    {
        ELITE500 = 30001,
        FIT_451 = 30002,
        Mass500_FFI = 30003,
        MASS500_HART_ONLY = 30004,
        MASS500_INTRINSIC_APPROVED = 30005,
        MASS500_THREE_WIRE_INTRINSIC_APPROVED = 30006,
        MASS800 = 30007,
        Apex3 = 30008,
        Mass3000 = 30009,
        FlowGood100 = 30010,
        FirstGenN160L = 30011
    }
}
