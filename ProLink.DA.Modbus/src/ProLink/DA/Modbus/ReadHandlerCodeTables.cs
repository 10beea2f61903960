using ProLink.Core;

namespace ProLink.DA.Modbus
{
    // Code tables the temperature, pressure and calorific value source read handlers compare item values
    // with. Where the code base gives a value it is taken (each comment says where); the others hold a
    // number no device reports (103001 and up, one apiece) until the device's code table joins, so those
    // branches are not taken. Internal: ProLink.Controls has a public DeviceTypeCode of its own.

    /// <summary>
    /// The status code a read result starts with (Core's StatusCode.GoodCode).
    /// </summary>
    internal static class StatusCodes
    {
        public const uint Good = StatusCode.GoodCode;
    }

    /// <summary>
    /// Device type codes the source read handlers compare DeviceIdentity.DeviceTypeCode with.
    /// </summary>
    internal static class DeviceTypeCode
    {
        // The type whose slots 3 and 4 (DEN_PolledVariable_Code3/4) are read: 61, as PressureSourceReadHandler and
        // TemperaturePollingSlotReadHandler test the same rule.
        public const int MPFM = 61;
        // MVD direct connect: 78, ProLink.Controls' TransmitterType.MVD_DIRECT_CONNECT.
        public const int MvdDirectConnect = 78;
        public const int TwoVariable = 103001;
        public const int Mvd = 103002;
    }

    /// <summary>
    /// Polled-variable codes of the slots: 55 the external temperature, 53 the external pressure (Core's
    /// PolledVariableCodes; the HART polling source commands and the Gen5 source write handlers use the same).
    /// </summary>
    internal enum PollingVariableTypes
    {
        TempOut = (int)PolledVariableCodes.PVC_TEMPERATURE,
        PressOut = (int)PolledVariableCodes.PVC_PRESSURE
    }

    /// <summary>
    /// The temperature code of the density meters' four slots (Core's PolledVariableCodes, 55, as
    /// TemperatureSource_BaseDenReadHandler compares them).
    /// </summary>
    internal enum DenPolledVariablesType
    {
        TempOut = (int)PolledVariableCodes.PVC_TEMPERATURE
    }

    /// <summary>
    /// A slot's polling control code: 0 does not poll (HART's PollingTempSourceGen5ReadCommand counts a slot
    /// only with a nonzero control code; the Gen5 source write handlers write 0 to free one).
    /// </summary>
    internal enum PollingControlCodes
    {
        DoNotPoll = 0
    }

    /// <summary>
    /// Values of MilliampInputSource: the polled-variable codes 55 temperature and 53 pressure (Core's
    /// PolledVariableCodes), as the HART PollingSourceGen5ReadCommand reads and the Gen5 write handlers write them.
    /// </summary>
    internal enum MilliAmpSourceTypes
    {
        TempExtRTD = (int)PolledVariableCodes.PVC_TEMPERATURE,
        PressEntExternal = (int)PolledVariableCodes.PVC_PRESSURE
    }

    /// <summary>
    /// Values of the temperature source item: 0 no slot, 1 a slot, 2 external temperature off, 3 the mA input
    /// (HART's PollingSourceGen5ReadCommand, TemperatureSource_BaseDenReadHandler, TemperatureSourceGen5WriteHandler's options).
    /// </summary>
    internal enum ExternalRTDIunputStatus
    {
        NoSlotAssigned = 0,
        SlotAssigned = 1,
        Disable = 2,
        RTDAssigned = 3
    }

    /// <summary>
    /// Values of the pressure source item: 0 off or no slot, 1 a slot, 3 the mA input (HART's
    /// PollingSourceGen5ReadCommand for PressureSource, PressureSourceGen5WriteHandler's options 0 and 3).
    /// </summary>
    internal enum ExternalPressureIunputStatus
    {
        Disable = 0,
        NoSlotAssigned = 0,
        SlotAssigned = 1,
        ExPressAssigned = 3
    }

    /// <summary>
    /// The calorific value's polled-variable code: 157, the code CalorificValuePollingSlotWriteHandler writes
    /// into a slot and HART's PollingVariables looks for.
    /// </summary>
    internal static class CalorificValuePollVariable
    {
        public enum Mapping
        {
            Calorific_Value = 157
        }
    }

    /// <summary>
    /// The polling control code of a slot that does not poll (PollingControlCodes.DoNotPoll).
    /// </summary>
    internal static class CalorificValuePollingMode
    {
        public enum Constants
        {
            PollControlDoesNotPoll = (int)PollingControlCodes.DoNotPoll
        }
    }

    /// <summary>
    /// The polling slot reported when no slot holds the calorific value: -1, as HART's GetPollingSlot returns
    /// and StandardCalorificValuePollingConfiguration reads it.
    /// </summary>
    internal static class CalorificValuePollingSlot
    {
        public enum Constants
        {
            UndefinedPollControlPolltoNone = -1
        }
    }

    /// <summary>
    /// The MilliampInputSource value of the calorific value from the mA input: 157, which
    /// CalorificValueSourceWriteHandler writes and HART's PollingSourceGen5ReadCommandForCalorificValue reads.
    /// </summary>
    internal static class MassFlowRateUnit
    {
        public enum Constants
        {
            CalorificValueSourceInputMA = (int)CalorificValuePollVariable.Mapping.Calorific_Value
        }
    }

    /// <summary>
    /// Values of CalorificValueSource: 0 entered manually, 3 the mA input (1 a slot), as
    /// CalorificValueSourceWriteHandler's options and StandardCalorificValuePollingConfiguration read them.
    /// </summary>
    internal static class CalorificValueSource
    {
        public enum Mapping
        {
            Manually = 0,
            MilliAmp = 3
        }
    }

    /// <summary>
    /// The overall status DeviceFaultReadHandler reports, in the codes the device tab reads (ProLink.Controls'
    /// DEVICE_STATUS): 0 good, 1 fault (HART's DeviceFaultStatus gives "1" for a faulted device), 2 maintenance and
    /// 3 advisory of the older set, and the NE107 states 4 out of specification, 5 function check, 6 failure, 7
    /// maintenance required (DEVICE_STATUS's OUT_OF_SPEC, FUNCTION_CHECK, FAILURE, MAINTENANCE_REQUIRED; the
    /// simulated device's DeviceFaultStatusSimulator gives the same). The state of a device that does not answer is
    /// not in the code base: it holds a number no device reports (within the short the tab compares).
    /// </summary>
    internal enum DeviceFaultState
    {
        NoFailure = 0,
        Failure = 1,
        Alert = 2,
        Information = 3,
        OutofSpecification = 4,
        FunctionCheck = 5,
        Failed = 6,
        MaintenanceRequired = 7,
        NotConnected = 30101
    }
}
