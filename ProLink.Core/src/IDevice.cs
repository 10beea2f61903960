using System;

namespace ProLink.Core
{
    /// <summary>
    /// Defines the super type for any device data source. The Idevice interface declares methods to read and write
    /// and any event/notification mechanism besides allowing the user to disconnect the device operation.
    /// </summary>
    public interface IDevice :IDisposable 
    {
        
        #region Methods
        /// <summary>
        /// Collection forms return whole result collections through out parameters; the single-item
        /// forms return one result and one diagnostic.
        /// </summary>
        StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo);
        string DeviceID
        {
            get;
        }

        /// <summary>
        ///  Returns the identity details of this device.
        /// </summary>
        DeviceIdentity Identity
        {
            get;
        }

        /// <summary>
        /// Per-item outcomes come back in results even when the returned status is not good.
        /// </summary>
        StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo);

        /// <summary>
        /// Ends the session with the device; the device object stays and can still be disposed.
        /// </summary>
        void Disconnect();

        StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult resultValue, out DiagnosticInfo diagnosticInfo);
        StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo);
        
        #endregion

        #region Properties

        /// <summary>
        /// The data source that the read and write calls here go through.
        /// </summary>
        IDataSource DataSource
        {
            get;
        }
     
        #endregion


}
}
