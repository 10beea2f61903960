namespace ProLink.Core
{
    /// <summary>
    /// Performs device specific setup using an initialized connector.
    /// </summary>
    public interface IDeviceSetup
    {
        /// <summary>
        /// Expects a connector that has already passed Initialize, and usually Connect.
        /// </summary>
        void SetupDevice(IDataSourceConnector connector);
    }
}
