namespace ProLink.ServiceTool
{
    /// <summary>
    /// The service tool's device list, named by ServiceFilesControl (ServiceDevice.SupportedDevice)
    /// for the devices whose raw historian file is always transferred.
    /// </summary>
    public static class Device
    {
        /// <summary>
        /// The device type codes of Eclipse and Sigma are not known in this code base; these values
        /// match no device type code, so no device gets that rule until they are filled in.
        /// </summary>
        public enum SupportedDevice
        {
            Eclipse = -1,
            Sigma = -2
        }
    }
}
