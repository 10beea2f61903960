namespace ProLink.DeviceUI
{
    /// <summary>
    /// Device type codes (DeviceIdentity.DeviceTypeCode) under the model names the meter verification screens use.
    /// Each value is the code the code base gives that model elsewhere: the transmitter table
    /// (ProLink.Core.GALRAVIOTransmitter) and the screens that handle the same models with literal codes
    /// (BaseLineReportControlViewModel's mask switch and core processor revision rule for MVReportPage's, MVGraphSetting
    /// and MCMeterHistory's model names, MVStartPage's and BaseLineReportControlViewModel's 4200 rules).
    /// </summary>
    public static class DeviceType
    {
        // MVReportPage: BaseLineReportControlViewModel assigns the same mask sets to 50; 37; 39, 41; 36, 38, 42, 361;
        // 52; 54, 55; 43, 44; 70, 75, 76, 79; 73, 74; 72, 78 (in the same order), and names 70 "Gen5Meter", 71 "5700IS",
        // 76 "4700Device" and 79 "1600CDevice" as MVReportPage names these members (MVGraphSetting, MCMeterHistory).
        public const int ModelELTMA800 = 50;
        public const int ModelELTMA1500 = 37;
        public const int ModelELTMA1700 = 39;
        public const int ModelELTMA1500FRP = 41;
        public const int ModelELTMA2500 = 36;
        public const int ModelELTMA2700 = 38;
        public const int ModelELTMA2500FRP = 42;
        public const int LF2XO = 361;
        public const int ModelELTMA2400A = 52;
        /// <summary>The fourth 2400 code besides 52, 54 and 55: 53, TYPE_2400_FIELDBUS (the 800/2400 list of the core processor revision rule).</summary>
        public const int ModelELTMA2400Standardui = 53;
        public const int ModelELTMA2400N = 54;
        public const int ModelELTMA2400P = 55;
        public const int ModelELTMA2700F = 43;
        public const int ModelELTMA2700P = 44;
        public const int Model5700IS = 70;
        public const int ModelGen5FIP = 71;
        public const int Model5700Ethernet = 72;
        public const int Model5700Fieldbus = 73;
        public const int Model5700Profibus = 74;
        /// <summary>75, the 4200: its as-left factors come from the DB_FRF water stiffness items, and it shows no flow range.</summary>
        public const int ModelELTMA2500FRPLEGACY = 75;
        public const int ModelGen5FRP = 76;
        public const int ModelELTMA1600Ethernet = 78;
        public const int ModeEcoMassELTM00800 = 79;

        // MVStartPageViewModel: the transmitter models it names (70 "5700 Configurable I/O", 71 "5700 Intrinsically Safe
        // I/O", 72 "5700 Ethernet", 73 "5700 Foundation Fieldbus", 74 "5700 PROFIBUS-PA", as
        // RunMVOperationFromFieldBaselineOperation does; 76 the 4700, 78 the 1600 Ethernet, 79 the 1600 configurable
        // I/O), 75 (the 4200, MVStartPage's Modbus software revision rule and its water stiffness factors) and 50 (the 800
        // ECP, whose meter verification EnhancedCoreProcDeviceInfoMediator tests with the same ETO features).
        public const int at410MeterDevice = 50;
        public const int at410Device5700ConfigIO = 70;
        public const int at410Device5700IS4WIO = 71;
        public const int at410Device5700Ethernet = 72;
        public const int at410Device5700DP = 73;
        public const int at410Device5700PoficubusPA = 74;
        public const int at410Device5700 = 75;
        public const int at410FRPDevice = 75;
        public const int at410Device4700 = 76;
        public const int at410Device1600Ethernet = 78;
        public const int at410Device1600ConfigIO = 79;

        /// <summary>50, the 800 ECP: the type whose sensor serial number is read as SensorSerialNumber_UINT32 (MVReportPage).</summary>
        public const int DTgeneric3700 = 50;
        /// <summary>75, the 4200 (MVSimulationStartPage hides the continue-measuring option for it).</summary>
        public const int DTgeneric4200 = 75;

        // MVStartPageViewModel's other device types (live zero, PA Coriolis, ultrasonic, FM, NCMET, Ignitrol, compact
        // prover emulation): not in the code base, so each holds a number no device reports (100000 and up, one apiece)
        // until the device type table joins; their branches are not taken.
        public const int at410LiveZeroDevice = 100501;
        public const int at410PACoriolisDevice = 100502;
        public const int at410GasUltrasonicDevice = 100503;
        public const int at410LiquidUltrasonicDevice = 100504;
        public const int at410FMDevice = 100505;
        public const int NCMETDevice = 100506;
        public const int at410IgnitrolDevice = 100507;
        public const int e490UltrasonicDevice = 100508;
        public const int CompactProverEmuationDevice = 100509;

        // InputScreenMediator's device types (it named them as DeviceIdentity.DeviceType, which is DeviceIdentity's
        // string property): Orion is 61 (GalravioTransmitter.TYPE_ORION); the LM series' and the first MVD generation's
        // codes are not in the code base, so they hold numbers no device reports.
        public const int Orion = 61;
        public const int LMSeries = 100510;
        public const int MVDGen1 = 100511;

        // CoreProcessorDiagnosticsMediator's and CoreProcessorDiagnosticsOperation's types. Neptune is 24
        // (GalravioTransmitter.TYPE_Neptune_LNG, the type whose sensor index and RTD items XmlDeviceDataUpload writes),
        // the T700 40 (TYPE_700_CORE, labelled 700CPLabel), Atlas 50 (TYPE_800_ECP, labelled 800ECPLabel); the Gemini 2000
        // is 76 with the 77 core (TYPE_824_ACP), labelled 824ACPLabel as InformationalParameters_5700Mediator labels them.
        // RFT9709 and RFT9712 are TYPE_RFT_9709 and TYPE_RFT_9712. ProLinkIDataUploadOperation's RFT9739 and
        // RFT9739_FrequencyInputOnly are 40 and 65, as ProLinkIIDataUploadOperation.GetCPRevString tests them.
        public const int eNeptune = 24;
        public const int eT700 = 40;
        public const int eAtlas = 50;
        public const int eGemini2000 = 76;
        public const int eGemini2000Clean = 77;
        public const int RFT9709 = 33;
        public const int RFT9712 = 7;
        public const int RFT9739 = 40;
        public const int RFT9739_FrequencyInputOnly = 65;
        // The MVU, MVU 750, low flow 730 and the other RFT97xx types: not in the code base, so each holds a number no
        // device reports (101001 and up, one apiece) until the device type table joins; their branches are not taken.
        public const int eMVU = 101001;
        public const int eMVU750 = 101002;
        public const int eLow_Flow_730 = 101003;
        public const int RFT9710 = 101004;
        public const int RFT9711 = 101005;
        public const int RFT9713 = 101006;
        public const int RFT9715 = 101007;
        public const int RFT9718 = 101008;

        // Device types of the Ethernet settings, external compensation print, density meter print and CM curve load
        // screens. The Orion CM and Orion FvM take the codes that the twin CMCurveLoadWidgetOperation compares in the
        // same places of the same rule (0x3d, TYPE_ORION; 0x28, TYPE_700_CORE); Sierra is the product that
        // ProLink.Controls.DeviceTypeCode names. The others are not in the code base: each holds a number no device
        // reports (102000 and up, one apiece), so their branches are not taken until the device type table joins.
        public const int OrionCM = 0x3d;
        public const int OrionFvM = 0x28;
        public const int Sierra = ProLink.Controls.DeviceTypeCode.Sierra;
        public const int TT = 102001;
        public const int FT = 102002;
        public const int Enhanced_Orion = 102003;
        public const int Cobalt = 102004;
        public const int Cobalt_Aplus = 102005;
        public const int Cobalt_block_bleed = 102006;
        public const int Cobalt_Density_Meter = 102007;
        public const int Cobalt_block_bleed_Density_Meter = 102008;
        public const int Density_Meter_Modbus = 102009;
        public const int Density_Meter_Customer = 102010;
        public const int Enhanced_Density_Meter_Modbus = 102011;
        public const int PremierDM = 102012;
        public const int PremierVM = 102013;
        public const int PremierVMCeramic = 102014;
        public const int PremierVMHastelloy = 102015;

        // DeviceInfoMediator's types, the codes of the twin code's same rules: the enhanced core processor 65 (the marine
        // bunkering rule from software revision 78 that MeterInfoMediator, TransmitterOptionOperation,
        // TransmitterOptionsConfigurationMediator and MeterPrintableItemsImpl test with 65), Coriolis 50
        // (EnhancedCoreProcDeviceInfoMediator's meter verification rule on the same ETO features), PM_Coriolis 40 (the
        // simulation sets the same EnableEnhancedDensity, EnableAPI2540 and EnableMVDTBR from type 40's key bits),
        // ZenbeLio_F_Series_Pulse 43 (the type the process variable screens test with an attached type-61 core). The core
        // processor of the fuel consumption rule is not in the code base (not 40, which leaves before that rule): it holds
        // a number no device reports, so its branch is not taken until the device type table joins.
        public const int Enhanced_Core_Processor = 65;
        public const int Coriolis = 50;
        public const int PM_Coriolis = 40;
        public const int ZenbeLio_F_Series_Pulse = 43;
        public const int Core_Processor = 102101;
    }
}
