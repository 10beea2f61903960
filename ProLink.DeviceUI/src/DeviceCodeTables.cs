namespace ProLink.DeviceUI
{
    /// <summary>
    /// Polled variable codes of the external pressure polling slots (PolledVariableCode1/2, DEN_PolledVariable_Code3/4), as
    /// PressureCompensationConfiguration's GetPressureAvaialableSlot and GetAvailableDefaultSlot compare them: 53 the
    /// pressure, 251 a free slot.
    /// </summary>
    public enum PolledVaribale
    {
        PressureAI = 53,
        ProcessPressure = 251
    }

    /// <summary>
    /// SensorFailed value of a configured sensor: 0 (the value PressureCompensationConfiguration and ProLink.Density's
    /// ExternalCompensationConfiguration show the recommended values for).
    /// </summary>
    public enum SensorStatus
    {
        Normal = 0
    }

    /// <summary>
    /// PressurePollingSlot value of no slot: -1 (PressureCompensationHandlerConfiguration, ProLink.Density's
    /// ExternalCompensationConfiguration).
    /// </summary>
    public enum PollingSlotStatus
    {
        NotAvailable = -1
    }

    /// <summary>
    /// Values of SGMDeviceSelect, as SensorSimulationMediator writes them: 1 specific gravity, 2 relative density, 4 molecular
    /// weight.
    /// </summary>
    public enum SGMDeviceSelect
    {
        SpecificGravity = 1,
        RelativeDensity = 2,
        MolecularWeight = 4
    }

    /// <summary>
    /// Assignments of output channels B and C the milliamp fault action tests (as Enums.ChannelType): 1 frequency output,
    /// 4 discrete output.
    /// </summary>
    public enum ChannelAssignment
    {
        FrequencyOutput = 1,
        DiscreteOutput = 4
    }

    /// <summary>
    /// IDataSource.GetCommunicationStatus values (ProLink.Core.ConnectionStatus): 0 connected, 1 not connected.
    /// </summary>
    public static class DeviceCommunicationStatus
    {
        public const int OK = global::ProLink.Core.ConnectionStatus.Connected;
    }

    /// <summary>
    /// IDataSource.GetCommunicationStatus values (ProLink.Core.ConnectionStatus): 0 connected, 1 not connected.
    /// </summary>
    public static class CommunicationStatusCode
    {
        public const int Good = global::ProLink.Core.ConnectionStatus.Connected;
    }

    /// <summary>
    /// IDataSource.GetCommunicationStatus values (ProLink.Core.ConnectionStatus): 0 connected, 1 not connected.
    /// </summary>
    public static class CommunicationState
    {
        public const int Failed = global::ProLink.Core.ConnectionStatus.NotConnected;
    }

    /// <summary>
    /// IDataSource.GetCommunicationStatus values (ProLink.Core.ConnectionStatus): 0 connected, 1 not connected.
    /// </summary>
    public static class CommunicationMode
    {
        public const int Offline = global::ProLink.Core.ConnectionStatus.NotConnected;
    }

    /// <summary>
    /// Keys of the data source's identity dictionary; each value is the key (ProLink.Core.Constants.ModemType).
    /// </summary>
    public static class DeviceIdentityKeys
    {
        public const string ModemType = global::ProLink.Core.Constants.ModemType;
    }

    /// <summary>
    /// Sources of hot items (GetHotItemsBySource, ClearHotItemsBySource): "Screen", as the licence operation names it.
    /// </summary>
    public static class OperationSource
    {
        public const string Screen = "Screen";
    }

    /// <summary>
    /// Sources of hot items, by name (ViewModules.Screen.ToString() is "Screen").
    /// </summary>
    public enum ViewModules
    {
        Screen
    }

    /// <summary>
    /// File transfer states the service and historical file screens show by name (StatusEnum.ReadyToTransfer.ToString()).
    /// </summary>
    public enum StatusEnum
    {
        ReadyToTransfer
    }

    /// <summary>
    /// Names of the elements of a data item definition; each value is the element's name.
    /// </summary>
    public static class ElementDefinitionTypes
    {
        public const string Unit = "Unit";
    }

    /// <summary>
    /// TypeOf names of the data item definitions; each value is the type name as the definitions give it.
    /// </summary>
    public static class TypesOf
    {
        public const string DataItem = "DataItem";
        public const string EnumUnitDataItem = "EnumUnitDataItem";
    }

    /// <summary>
    /// Polled variable codes of the polling slots (PolledVariableCode1/2), as GSVSourceLegacyExternalinputsMediator's
    /// GetAvailableDefaultSlot and GetPressureAvaialableSlot compare them (the same methods of the external input and
    /// standard gas density / calorific value polling screens use this table): a free slot holds 251 or 250, the gas
    /// density 178; 157 is the calorific value code the Modbus and HART calorific value polling handlers write.
    /// </summary>
    public enum ProcessVariableCode
    {
        Temperature = 251,
        GasDensity = 250,
        Pressure = 178,
        CalorificValue = 157
    }

    /// <summary>
    /// DensityUnitCode of g/cm3: 90, the unit ProLink.Density's WetGasMeasurementMediator shows the compared-to-water note for.
    /// </summary>
    public enum EDensityUnits
    {
        si_g_cm3 = 90
    }

    /// <summary>
    /// ForkType values, as ProLink.Density's CDMCalibrationDataConfigurationMediator tests them: 2 shows the viscosity and
    /// density factor groups, 4 and 8 the calculated density.
    /// </summary>
    public enum ForkType
    {
        SplitGasDensityVisc = 2,
        CoriolisDensityOnly = 4,
        GasDensityViscOnly = 8
    }

    /// <summary>
    /// OptionBoardCode of the CDM sensor board: 23 (ProLink.Density's CDMCalibrationDataConfigurationMediator).
    /// </summary>
    public enum OptionBoard
    {
        CDMSensor = 23
    }

    /// <summary>
    /// InterfaceType of the 7835/7845 Modbus format: 0 (ProLink.Density's CDMCalibrationDataConfigurationMediator).
    /// </summary>
    public enum OrionTransmitterCommType
    {
        Modbus7845Protocol = 0
    }

    /// <summary>
    /// CalibrationType that locks the gas medium limits: 2 (ProLink.Density's CDMCalibrationDataConfigurationMediator).
    /// </summary>
    public enum ActiveGasCalibration
    {
        FlowCalQt = 2
    }
}
