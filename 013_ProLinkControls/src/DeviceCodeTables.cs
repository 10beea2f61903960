namespace ProLink.Controls
{
    /// <summary>
    /// Device type codes the screens compare with DeviceIdentity.DeviceTypeCode, by product name. The code base
    /// gives the value of Orion_Hart only (61, the Orion board type); the other values are not in the code
    /// base, so each holds a number no device reports (100000 and up, one apiece) until the device code
    /// table joins: the branches for those products are not taken.
    /// </summary>
    public static class DeviceTypeCode
    {
        public const int ALTUS = 100001;
        public const int ANT_2_Transmitter_Hart_7 = 100002;
        public const int ANT_Transmitter = 100003;
        public const int Alicanto = 100004;
        public const int Alto = 100005;
        public const int Apollo = 100006;
        public const int Beatrice = 100007;
        public const int Beatrice2400 = 100008;
        public const int Beatrice34 = 100009;
        public const int Beatrice35 = 100010;
        public const int Beatrice38 = 100011;
        public const int Beatrice39 = 100012;
        public const int Beatrice72 = 100013;
        public const int BeatriceA = 100014;
        public const int BeatriceFog = 100015;
        public const int BeatricePlus = 100016;
        public const int BlackHills = 100017;
        public const int BlackHillsPlus = 100018;
        public const int Blk25Application = 100019;
        public const int Blk75Application = 100020;
        public const int Comet = 100021;
        public const int Coriolis_Professional = 100022;
        public const int Donner70Series = 100023;
        public const int Dragon = 100024;
        public const int ECP820 = 100025;
        public const int ECP_Coriolis = 100026;
        public const int Elite3051S = 100027;
        public const int Hydra280Text = 100028;
        public const int Hydra290 = 100029;
        public const int Hydra70Series = 100030;
        public const int HydraPO_A = 100031;
        public const int HydraPO_M = 100032;
        public const int HydraPO_S = 100033;
        public const int HydraPO_T = 100034;
        public const int I_Series = 100035;
        public const int K_Series_Channel = 100036;
        public const int MVD2700_Coriolis_Modbus = 100037;
        public const int Menta = 100038;
        public const int Micro_Motion_Interface_Unit_9701_9703 = 100039;
        public const int Modbus_Coriolis_Transmitter = 100040;
        public const int Orion_Hart = 61;
        public const int Pelvato_Coriolis = 100041;
        public const int Pikachu = 100042;
        public const int Promass_A = 100043;
        public const int Promass_E = 100044;
        public const int Promass_E_Balance_Link = 100045;
        public const int RFT9739 = 100046;
        public const int Series_3000_Coriolis = 100047;
        public const int Sierra = 100048;
        public const int Steam15W = 100049;
        public const int Synergy = 100050;
        public const int Tauro = 100051;
        public const int Transmitter_1500_MVD = 100052;
        public const int Transmitter_1600_Coriolis_Fieldbus = 100053;
        public const int Transmitter_1600_Coriolis_HART = 100054;
        public const int Transmitter_1700_MVD = 100055;
        public const int Transmitter_2200S_Coriolis = 100056;
        public const int Transmitter_2400SA_Coriolis = 100057;
        public const int Transmitter_2400SD_Coriolis = 100058;
        public const int Transmitter_2400SP_Coriolis = 100059;
        public const int Transmitter_2500_MVD = 100060;
        public const int Transmitter_2700_Fieldbus = 100061;
        public const int Transmitter_2700_Foundation = 100062;
        public const int Transmitter_2700_MVD = 100063;
        public const int Transmitter_4200PA_Coriolis = 100064;
        public const int Transmitter_4700_Coriolis_HART = 100065;
        public const int Transmitter_4700_Coriolis_HART_Intrinsically_Safe = 100066;
        public const int Transmitter_5700C_Coriolis = 100067;
        public const int Transmitter_5700E_Coriolis = 100068;
        public const int Transmitter_5700F_Coriolis_ISD = 100069;
        public const int Transmitter_5700I_Coriolis_ISD = 100070;
        public const int Transmitter_5700PA = 100071;
        public const int Transmitter_5900 = 100072;
        public const int Transmitter_8800D_Hart_7 = 100073;
        public const int Transmitter_9739 = 100074;
        public const int Transmitter_FMT_4wire = 100075;
        public const int Transmitter_RFT9712 = 100076;
        public const int Transmitter_RFT9739_HART = 100077;
        public const int Trinity = 100078;
        public const int Tuner = 100079;
        public const int VFFMT = 100080;
        public const int ZenbeLio = 100081;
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
}
