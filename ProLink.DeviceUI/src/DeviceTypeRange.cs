namespace ProLink.DeviceUI
{
    /// <summary>
    /// Device type codes of the commissioning wizard's loop test and mA trim steps. LFInlineMeter3050 is 58, TYPE_2200S:
    /// the trim step launches the "2200SmATrim1Wizard" for it and gives it the 2200S single-output rule, as
    /// Task6StatusOperation does for 58; C4400 is 61, TYPE_ORION (the trim step's UpdateStatusForOrion runs for it alone).
    /// The others are not in the code base: each holds a number no device reports, so their branches are not taken until
    /// the device type table joins. The screens cast them to a byte, so they are 200 and up rather than 102000 and up
    /// (ProLink.Core.DeviceTypeCodes' CMF100/CMF400 placeholders do not fit one).
    /// </summary>
    public static class DeviceTypeRange
    {
        public enum DeviceTypeCodes
        {
            LFInlineMeter3050 = 58,
            C4400 = 61,
            B3500E = 200,
            C300 = 201,
            C300_POM = 202,
            CMF050 = 203,
            CMF100 = 204,
            CMF200 = 205,
            CMF200P = 206,
            CMF300 = 207,
            CMF400 = 208,
            CMF400P = 209,
            CMFS200 = 210,
            CMFS300 = 211,
            Corsemount10 = 212,
            Enhanced3500 = 213,
            H3500B = 214,
            H3500D = 215,
            LFInlineMeter2400GIG = 216,
            LFInlineMeter2400GIP = 217
        }
    }
}
