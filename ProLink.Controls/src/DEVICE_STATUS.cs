namespace ProLink.Controls
{
    //=================================================================================
    //============================ Device status codes ================================
    //=================================================================================
    public enum DEVICE_STATUS
    {
        /// <summary>
        /// Status values from 0 to 7; use the named members, since several names differ only in
        /// case.
        /// </summary>
        GOOD = 0,
        FAULT = 1,
        MAINTENANCE = 2,
        ADVISORY = 3,
        Off_Specification = 4,
        CHECK_FUNCTION = 5,
        Error_Status = 6,
        NE107_Maintenance = 7,
        // The NE107 states under the names the home screen reads.
        FAILURE = Error_Status,
        OUT_OF_SPEC = Off_Specification,
        FUNCTION_CHECK = CHECK_FUNCTION,
        MAINTENANCE_REQUIRED = NE107_Maintenance,
        // Status codes the calibration and overall status screens compare with: not in the code base, so each holds
        // a number no device reports (30001 and up, within the short that DeviceStatus is) until the table joins.
        DRIVEOVER = 30001,
        SECURITYBREACH = 30002,
        ReadOnly = 30003,
        AuditOnly = 30004,
        EMERG_SHUT_OFF = 30005,
        IN_ALARM = 30006,
        DEVICE_ACTIVE_ALERTS = 30007,
        DEVICE_NO_ALERTS = 30008
    };
}
