namespace ProLink.DeviceUI
{
    /// <summary>
    /// Bits of the licence key codes (FeatureKeyCodeLicense, FeatureKeyCodePermanentLicense) the Gen5 licence screen tests,
    /// by the row each bit shows. The licence write operation of the same screen
    /// (LicenseGenerationWriteHotItemsOperation, CalibrationSkipOptionsLicenseOperations) gives the bits of the rows it shares:
    /// weights and measures 0x1, gas linearization 0x2, API referral 0x8, CM curve 0x10, batcher 0x20, SIL 0x40,
    /// historian download 0x200, meter verification 0x800, wet gas 0x2000, marine bunkering 0x4000, fuel efficiency 0x8000,
    /// channels A-E 0x10000-0x100000 and the Modbus channel A row 0x40000. The others are the feature key bits of the code
    /// base's feature key tables (ProLink.Controls.ViewModels.FeatureKeyList, the simulation's FeatureKeyItems, the
    /// offline OfflineFeatureKeyItems): NOC multi-well FK_NOCMULTIWELL 0x4, APM manual only FK_APMManualOnly 0x80, APM single
    /// liquid (transient bubble remediation) FK_TRANSIENT_BUBBLE_REMEDIATION 0x100, net oil computer FK_NOC 0x400, TMR
    /// FK_TRANSIENT_MIST_REMEDIATION 0x1000, fast fill FK_FASTFILL 0x400000 and flow-only outputs FK_FLOW_ONLY_DEVICE 0x2
    /// (the bit gas linearization has on the 5700, FK_5700PWL; the tables note that a bit's meaning depends on the device).
    /// </summary>
    public enum LicensedFeatureId : uint
    {
        WeightsAndMeasures = 0x1,
        GasLinearization = 0x2,
        FlowOnlyOutputs = 0x2,
        NOCMultiWell = 0x4,
        APIReferralWeightsMeasures = 0x8,
        CurveBlender = 0x10,
        Batcher = 0x20,
        SIL = 0x40,
        APMManual = 0x80,
        APMSingle = 0x100,
        HistorianDownload = 0x200,
        NetOilComputer = 0x400,
        MeterVerification = 0x800,
        TMR = 0x1000,
        WetGasMeasurement = 0x2000,
        MarineBunkering = 0x4000,
        FuelEfficiency = 0x8000,
        ChannelA = 0x10000,
        ChannelB = 0x20000,
        ChannelC = 0x40000,
        TemperaturePressueCompensationModbus = 0x40000,
        ChannelD = 0x80000,
        ChannelE = 0x100000,
        FastFill = 0x400000
    }
}
