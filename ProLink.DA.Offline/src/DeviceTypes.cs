// Written for the build: the device type, vendor, board and milliamp-source codes that the offline data source
// names and no part defines. NetworkDeviceType, VendorCode, OrionBoardType and MilliampInputSource take the numbers
// that the same rules use where the code writes them as numbers: Save (OfflineDataSource.Save) handles types 70-82
// and 22 where ReadFromDB names the eleven Altus-compatible types (type 78 reads no polled codes like FstIvr; 75,
// 76 and 79 skip the milliamp input like FSTSefNanoS200, T4THub05 and T4TIMV), the legacy types
// 37/361/36/42/65/41/39/38 in the order of the H-MV group, and vendor 31 type 61 with boards 23, 21 and 22 for the
// line temperature source; the milliamp codes 55 and 53 are those the HART and Save code write. PLDeviceType's
// names have no numeric twin in the code base: its values follow the type-code groups of InitializeParameters and
// are to be checked when those devices' definitions come in.
namespace ProLink.DA.Offline
{
    /// <summary>Network device type codes that ReadFromDB compares with Identity.DeviceTypeCode.</summary>
    public enum NetworkDeviceType : ushort
    {
        PelvatoCoriolisRFT9739 = 22,
        MassFlow = 24,
        Hector14V3 = 36,
        HMV = 37,
        GV20Hector14V3 = 38,
        GV80HG3 = 39,
        GV40HMV = 41,
        GV60Sef = 42,
        MVTDensitoViscometer = 61,
        Discrete = 65,
        Hector10 = 70,
        FSTSefNanoMV = 71,
        FSTCorolisMV = 72,
        FSTCoriolisS200 = 73,
        FSTCoriolisS100 = 74,
        T4THub05 = 75,
        FSTSefNanoS200 = 76,
        FstIvr = 78,
        T4TIMV = 79,
        T4TIMI = 82,
        HG3 = 361
    }

    /// <summary>Device type codes that the feature-key rules compare with Identity.DeviceTypeCode.</summary>
    public static class PLDeviceType
    {
        // The seven codes that InitializeParameters gives the revision-77 sensor features.
        public const int MVD2700 = 36;
        public const int MVD2700_HART = 37;
        public const int Simulation_2731 = 38;
        public const int MVD5700 = 39;
        public const int MVD5000 = 41;
        public const int MVD5700_SIL3 = 42;
        public const int MVD5000_SIL3 = 361;
        // The ten codes that InitializeParameters gives the custody-transfer, API, SIL and NOC features.
        public const int MVD3700 = 70;
        public const int MVD3700_HART = 71;
        public const int MVD5700_HART = 72;
        public const int MVD3610 = 73;
        public const int MVD3610_HART = 74;
        public const int Series1500 = 75;
        public const int Series1500_HART = 76;
        public const int MVD7800 = 78;
        public const int MVD7800_HART = 79;
        public const int MVD7800_SIL3 = 82;
        // Codes of InitializeParameters' other rules: 40 (CEM), 50 (API MVD), 57 and 59 (isolated meters), and 24,
        // the sensor-indexed type of Write and Save.
        public const int MVD1500 = 40;
        public const int MVD1500_HART = 50;
        public const int Series1500_SIL3 = 57;
        public const int Series1500_SIL3_HART = 59;
        public const int Simulation_1241 = 24;
    }

    /// <summary>Vendor codes as devices report them.</summary>
    public enum VendorCode : ushort
    {
        Zenbelio = 31
    }

    /// <summary>Orion output option board types (Save: boards 23, 21 and 22 of vendor 31 type 61).</summary>
    public static class OrionBoardType
    {
        public const int MVT = 23;
        public const int Densitio = 21;
        public const int RQ = 22;
    }

    /// <summary>MilliampInputSource codes: the input feeds temperature (55) or pressure (53).</summary>
    public enum MilliampInputSource
    {
        PressureInput = 53,
        RTDInput = 55
    }
}
