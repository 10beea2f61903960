using System;
using ProLink.Core.Client;
using System.Runtime.CompilerServices;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    /// <summary>
    /// Defines an source of data. Data can be written to and read from.
    /// Implementers of this interface will implement the logic for how
    /// to read/write values. 
    /// 
    /// Instances of this class are typically obtained via IDataSourceProvider implementations.
    /// </summary>
    public interface IDataSource : IDisposable
    {
        /// <summary>
        /// Performs a read operations of a collection of items. Results is returned
        /// as a collection of ItemValues.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="itemsToRead"></param>
        /// <param name="values"></param>
        ///  /// <param name="diagnosticInfo"></param>
        /// <returns></returns>
        StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo);

        /// <summary>
        /// Performs a read operations of a collection of items. Results is returned
        /// as a array of ItemvalueResult
        /// </summary>
        /// <param name="context"></param>
        /// <param name="itemsToRead"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        StatusCode Read(OperationContext context, ItemCollection itemsToRead, ItemValueResult[] values,DiagnosticInfo[] diagnosticInfos);

        /// <summary>
        /// Performs a read operations of a collection of items. Results is returned
        /// as a array of ItemvalueResult
        /// </summary>
        /// <param name="context"></param>
        /// <param name="itemsToRead"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        StatusCode Read(OperationContext context, ItemCollection itemsToRead, ItemValueResult[] values, DiagnosticInfo[] diagnosticInfos, int address);

        /// <summary>
        /// Performs a read operation of a single item. Results is returned
        /// as a single ItemResultValue.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="itemToRead"></param>
        /// <param name="resultValue"></param>
        ///  /// <param name="diagnosticInfo"></param>
        /// <returns></returns>
        StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult resultValue, out DiagnosticInfo diagnosticInfo);

        /// <summary>
        /// Performs a write operation of a collection of items i.e writes  one or more
        /// item values to the Device. Result of the write operation is returned in the results array.        
        /// </summary>
        /// <param name="context"></param>
        /// <param name="itemsToWrite"></param>        
        /// <param name="results"></param>
        StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, ItemResult[] results, DiagnosticInfo[] diagnosticInfos);

        /// <summary>
        /// Performs a write operation of a collection of items i.e writes  one or more
        /// item values to the Device. Result of the write operation is returned in the results array.        
        /// </summary>
        /// <param name="context"></param>
        /// <param name="itemsToWrite"></param>        
        /// <param name="results"></param>
        StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, ItemResult[] results, DiagnosticInfo[] diagnosticInfos, int address);

        /// <summary>
        /// Performs a write operation to the device by writting a item value to
        /// the device and returning the result in ItemResult.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="itemToWrite"></param>
        /// <param name="result"></param>
        ///  /// <param name="diagnosticInfo"></param>
        /// <returns></returns>
        StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo);

        /// <summary>
        /// Returns the Asset Tag for this device data source
        /// </summary>
        string DeviceID { get; set; }

        /// <summary>
        /// Returns the identity details of this device data source.
        /// </summary>
        DeviceIdentity Identity { get; set; }

        ItemValueResultCollection ReadonLoadValueResultCollection { get; set; }

        IConfiguration DeviceConfiguration { get; }
        bool isManualDisconnect { get; set; }
        int GetCommunicationStatus();
        void SetCommunicationStatus(int status);

        /// <summary>
        /// Disconnects the device or connection channels that it has, for example if it 
        /// connected to a channel it would inform it of its disconnection.
        /// </summary>
        void Disconnect();

        NamedProperties ConnectionProperties { get; set; }
        void SetConnectionParameters(NamedProperties properties);
        void Initialize(DeviceDefinition definition);
        FloatingPointByteorderSettings FloatingPointByteorderSettings { get; set; }
        DoubleFloatingPointByteorderSettings DoubleFloatingPointByteorderSettings { get; set; }
    }
}
