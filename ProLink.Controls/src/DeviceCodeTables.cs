namespace ProLink.Controls
{
    /// <summary>
    /// Device type codes the screens compare with DeviceIdentity.DeviceTypeCode, by product name. Where
    /// GALRAVIO.Device.GalravioTransmitter gives the product's code, that value is taken (Orion 61, 5700 70-74,
    /// 4200 75, 4700 76/82, 1600C 79, 2400S 52/54/55, 9739 22/57, ...). The other values are not in the code base:
    /// each holds a number no device reports (100000 and up, one apiece) until the device code table joins, so
    /// the branches for those products are not taken.
    /// </summary>
    public static class DeviceTypeCode
    {
        public const int ALTUS = 60;
        public const int ANT_2_Transmitter_Hart_7 = 100001;
        public const int ANT_Transmitter = 100002;
        public const int Alicanto = 100003;
        public const int Alto = 100004;
        public const int Apollo = 100005;
        public const int Beatrice = 100006;
        public const int Beatrice2400 = 100007;
        public const int Beatrice34 = 100008;
        public const int Beatrice35 = 100009;
        public const int Beatrice38 = 100010;
        public const int Beatrice39 = 100011;
        public const int Beatrice72 = 100012;
        public const int BeatriceA = 100013;
        public const int BeatriceFog = 100014;
        public const int BeatricePlus = 100015;
        public const int BlackHills = 100016;
        public const int BlackHillsPlus = 100017;
        public const int Blk25Application = 100018;
        public const int Blk75Application = 100019;
        public const int Comet = 100020;
        public const int Coriolis_Professional = 100021;
        public const int Donner70Series = 100022;
        public const int Dragon = 100023;
        public const int ECP820 = 100024;
        public const int ECP_Coriolis = 100025;
        public const int Elite3051S = 100026;
        public const int Hydra280Text = 100027;
        public const int Hydra290 = 100028;
        public const int Hydra70Series = 100029;
        public const int HydraPO_A = 100030;
        public const int HydraPO_M = 100031;
        public const int HydraPO_S = 100032;
        public const int HydraPO_T = 100033;
        public const int I_Series = 100034;
        public const int K_Series_Channel = 100035;
        public const int MVD2700_Coriolis_Modbus = 100036;
        public const int Menta = 100037;
        public const int Micro_Motion_Interface_Unit_9701_9703 = 30;
        public const int Modbus_Coriolis_Transmitter = 100038;
        public const int Orion_Hart = 61;
        public const int Pelvato_Coriolis = 100039;
        public const int Pikachu = 100040;
        public const int Promass_A = 100041;
        public const int Promass_E = 100042;
        public const int Promass_E_Balance_Link = 100043;
        public const int RFT9739 = 22;
        public const int Series_3000_Coriolis = 65;
        public const int Sierra = 100044;
        public const int Steam15W = 100045;
        public const int Synergy = 100046;
        public const int Tauro = 100047;
        public const int Transmitter_1500_MVD = 37;
        public const int Transmitter_1600_Coriolis_Fieldbus = 100048;
        public const int Transmitter_1600_Coriolis_HART = 79;
        public const int Transmitter_1700_MVD = 100049;
        public const int Transmitter_2200S_Coriolis = 58;
        public const int Transmitter_2400SA_Coriolis = 52;
        public const int Transmitter_2400SD_Coriolis = 54;
        public const int Transmitter_2400SP_Coriolis = 55;
        public const int Transmitter_2500_MVD = 361;
        public const int Transmitter_2700_Fieldbus = 43;
        public const int Transmitter_2700_Foundation = 100050;
        public const int Transmitter_2700_MVD = 100051;
        public const int Transmitter_4200PA_Coriolis = 75;
        public const int Transmitter_4700_Coriolis_HART = 76;
        public const int Transmitter_4700_Coriolis_HART_Intrinsically_Safe = 82;
        public const int Transmitter_5700C_Coriolis = 70;
        public const int Transmitter_5700E_Coriolis = 72;
        public const int Transmitter_5700F_Coriolis_ISD = 73;
        public const int Transmitter_5700I_Coriolis_ISD = 71;
        public const int Transmitter_5700PA = 74;
        public const int Transmitter_5900 = 100052;
        public const int Transmitter_8800D_Hart_7 = 100053;
        public const int Transmitter_9739 = 57;
        public const int Transmitter_FMT_4wire = 100054;
        public const int Transmitter_RFT9712 = 7;
        public const int Transmitter_RFT9739_HART = 100055;
        public const int Trinity = 100056;
        public const int Tuner = 100057;
        public const int VFFMT = 100058;
        public const int ZenbeLio = 100059;
        // Codes of the 5700 variants, Sigma and H2O/CO2 devices and the configurator that the device info and external
        // compensation screens compare with; not in the code base either (100060 and up).
        public const int Configurator = 100060;
        public const int Gen5BookEpoxyISeries = 100061;
        public const int Gen5Direct4WireRTD = 100062;
        public const int Gen5Hart = 100063;
        public const int Gen5Hybrid = 100064;
        public const int Gen5HybridFf = 100065;
        public const int Gen5HybridPlus = 100066;
        public const int Gen5HybridProf = 100067;
        public const int Gen5Me400WithHybrid = 100068;
        public const int Gen5Modbus = 100069;
        public const int Gen5NE53 = 100070;
        public const int Gen5Profibus = 100071;
        public const int Gen5SiemensFctFm = 100072;
        public const int Gen5SiemensME400 = 100073;
        public const int Gen5SiemensME400Fm = 100074;
        public const int Gen5SiemensME400Hart = 100075;
        public const int Gen5SiemensME400Prof = 100076;
        public const int H2O_CO2 = 100077;
        public const int SigmaCoriolis = 100078;
        public const int SigmaDensity = 100079;
        public const int SigmaMassFlow = 100080;
        // The legacy mass transmitter of the frequency output trim, the low power transmitters of the RF
        // report: not in the code base either.
        public const int LegacyMassTransmitter = 100081;
        // 79: FixDiscreteOutputOperation lists the DO1 register-bit types 70, 71, 78, 76, 79, 82, 75 in the order
        // FixDiscreteOutputMediator names RFT9739ENTF, RFT9739TC3, FPT, Mass6000, PFPPulseTransmitter, PulseTransmitterGen4, LPSPulseDensityMeter.
        public const int PFPPulseTransmitter = 79;
        public const int Ma04ModbusLowPowerTransmitter = 100083;
        public const int Ma04RfLowPowerTransmitter = 100084;
        public const int Ma04WifiLowPowerTransmitter = 100085;
        // FixDiscreteOutputMediator's types. Its DO1 register-bit list is FixDiscreteOutputOperation's 70, 71, 78, 76, 79, 82, 75
        // in the same order (see PFPPulseTransmitter), its DO2 list the Gen5 types 70-74 and 78, and both name 57 and 59
        // where FixOutputTo2 is the first precision output; ETypeMeter is 65, the type whose fix waits while
        // DiscreteBatchBatching runs (FixMilliamp1Operation, FixMilliamp3Operation).
        public const int ETypeMeter = 65;
        public const int RFT9739ENTF = 70;
        public const int RFT9739TC3 = 71;
        public const int RFT9739TC4 = 72;
        public const int RFT9739TC5 = 73;
        public const int RFT9739TC6 = 74;
        public const int FPT = 78;
        public const int Mass6000 = 76;
        public const int PulseTransmitterGen4 = 82;
        public const int LPSPulseDensityMeter = 75;
        public const int PrecisionMeter = 57;
        public const int CTypeMeter = 59;
        // The legacy FPT and the NGC / PGM BV4 development types (FixDiscreteOutputMediator, CommunicationModbusPrintSetting,
        // WaterCutPollingPrint): not in the code base, so each holds a number no device reports (101201 and up) until
        // the table joins; their branches are not taken.
        public const int LegacyFPT = 101201;
        public const int NGCDevelopment = 101202;
        public const int PGMBV4Development = 101203;
    }

    /// <summary>
    /// Device type codes of the file transfer screens: the RFT9739 (22, GalravioTransmitter.TYPE_MVD_9739) and the MVD
    /// direct connect (78, as AdvancePhaseMeasurementFeature names it); the others are not in the code base and hold
    /// numbers no device reports.
    /// </summary>
    public static class TransmitterType
    {
        public const int RFT9739 = 22;
        public const int MVD_DIRECT_CONNECT = 78;
        public const int RFT9732 = 100201;
        public const int RFT9742 = 100202;
        public const int MVD_DC_ATEX = 100203;
        public const int MVD_CORIOLIS = 100204;
    }

    /// <summary>
    /// Vendor codes by vendor name: the two vendors of GALRAVIO.Device.VendorCode (31 and 38).
    /// </summary>
    public static class VendorCode
    {
        public const int Micro_Motion = 31;
        public const int PelvaTo = 38;
        public const int Pelvato_8732 = 38;
    }

    /// <summary>
    /// Device types by electronics (the batching types of the toggle image control, the MV electronics of the
    /// wizards): their codes are not in the code base, so each holds a number no device reports (65001 and up).
    /// </summary>
    public static class DeviceType
    {
        public const int ISDDevice = 65001;
        public const int MintonDevice = 65002;
        public const int BlackmerDevice = 65003;
        public const int ISDStop = 65004;
        public const int BlackmerStop = 65005;
        public const int MVCoriolisMTypeElectronics = 65006;
        public const int MVMassFlowElectronics = 65007;
    }

    /// <summary>
    /// What IDataSource.GetCommunicationStatus reports: 1 when the link to the device failed (as
    /// ClientNDDADevice compares it).
    /// </summary>
    public static class CommunicationStatus
    {
        public const int Failed = 1;
        // The name the HART protocol switch gives the failed link when it disconnects the device.
        public const int Error = Failed;
    }

    /// <summary>
    /// Vendors the wizards single out: Talvalor's code is not in the code base, so it holds a number no device
    /// reports.
    /// </summary>
    public static class VendorID
    {
        public const int Talvalor = 65101;
    }
}
