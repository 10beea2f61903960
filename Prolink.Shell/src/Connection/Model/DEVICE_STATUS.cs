using System;
using Prolink.Shell.Connection.LocalizationResources;
namespace Prolink.Shell.Connection.Model
{
    // Enum for device conditon value as stored in the device
    [Serializable]
    public enum DEVICE_STATUS
    {
        /// <summary>
        /// Values match what is stored in the device, so existing numbers must not change.
        /// </summary>
        GOOD = 0,
        FAULT = 1,
        MAINTENANCE = 2,
        ADVISORY = 3,
        Off_Specification = 4,
        CHECK_FUNCTION = 5,
        Error_Status = 6,
        NE107_Maintenance = 7
    }
}
