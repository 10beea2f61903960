/*
 * Each value is a distinct power of two, so the codes can be combined with bitwise OR and tested
 * with AND.
 */
namespace ProLink.DeviceUI
{
    /// <summary>
    /// Specifies the printer configuration flags.
    /// </summary>
    internal enum PrinterConfigCode
    {
        ProcessMonitor = 1,

        BatchTicket = 2,

        AllConfigurationData = 4,

        AlarmHistory = 8,

        ActiveAlarmLog = 16,

        AuditTrailEventLog = 32,

        EnablePrinterTest = 64,

        MonitorScreen1 = 128,

        MonitorScreen2 = 256,

        MonitorScreen3 = 512,

        MonitorScreen4 = 1024,

        MonitorScreen5 = 2048,

        /// <summary>
        /// Bits 4096 through 16384 are unassigned, so this jumps to 32768, bit 15.
        /// </summary>
        AlarmEventLog = 32768,
    }
}
