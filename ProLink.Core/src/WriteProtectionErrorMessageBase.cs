/*
 * Chooses a write-protection message string from a device type code, and returns a non-empty one
 * only when write protection is enabled.
 */
namespace ProLink.Core
{
    public class WriteProtectionErrorMessageBase
    {
        /// <summary>
        /// Indicates whether write protection is enabled.
        /// </summary>
        public bool IsWriteProtectionEnabled;

        public int DeviceTypeCode
        {
            get; set;
        }

        /// <summary>
        /// Gets the write protection error message.
        /// </summary>
        /// <returns></returns>
        public string GetWriteProtectionErrorMessage()
        {
            if (IsWriteProtectionEnabled)
            {
                // Codes 76 and 78 each get their own string and any other code gets the shared
                // default; e.g. code 78 returns the 1600E string.
                switch (DeviceTypeCode)
                {
                    case 76:
                        return "WriteProtectionErrorMessage_4700";    
                    case 78:
                        return "WriteProtectionErrorMessage_1600E";
                    default:
                        return "WriteProtectionErrorMessageNew";
                }
            }
            else
            {
                // Disabled protection yields an empty string whatever the device code.
                return string.Empty;
            }
        }
    }
}
