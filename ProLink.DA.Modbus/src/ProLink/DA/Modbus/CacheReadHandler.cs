using System;
using System.Linq;
using ProLink.Core;

/// <summary>
/// Modbus Device Access module includes components to identify and connect to a device and read/write 
/// values from/to a device.
/// </summary>
namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Contains methods for caching items requested to the device.
    /// </summary>
    public class CacheReadHandler : ReadHandlerBase, IReadHandler
    {
        /// <summary>
        /// Constructor for class.
        /// </summary>
        /// <param name="dataSource">IModbusDataSource</param>
        public CacheReadHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
            
        }

        /// <summary>
        /// Reading by address is not supported for cached data.
        /// </summary>
        /// <param name="context">OperationContext</param>
        /// <param name="itemsToRead">ItemCollection</param>
        /// <param name="values">ItemValueResultCollection</param>
        /// <param name="diagnosticInfoCollection">DiagnosticInfoCollection</param>
        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection, int address)
        {
            // Cached values are looked up by item name only, so the address overload always
            // throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Function to read RAM and some RCM Params from Cache Raw data.
        /// </summary>
        /// <param name="context">OperationContext</param>
        /// <param name="itemsToRead">ItemCollection</param>
        /// <param name="values">ItemValueResultCollection</param>
        /// <param name="diagnosticInfoCollection">DiagnosticInfoCollection</param>
        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            // This always returns Good. A failure for an individual item shows up only in that
            // item's own result and diagnostic.
            StatusCode statusCode = StatusCode.Good;

            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();

            //for each item to read 
            foreach (string itemName in itemsToRead.Select(itemName => itemName.Name))
            {
                object cachedReadItemValue = null;
                ItemValueResult result = new ItemValueResult(itemName);
                DiagnosticInfo diagnosticInfo = new DiagnosticInfo();
                
                // A cache miss does not stop the loop. The item gets BadNodeIdUnknown and a null
                // value, and the remaining items are still read.
                if (!m_DataSource.GetDataFromCache(itemName, out cachedReadItemValue))
                {
                    diagnosticInfo.StatusCode = StatusCode.BadNodeIdUnknown;
                    result.StatusCode = StatusCode.BadNodeIdUnknown;
                }
                // On a miss this assigns the null left by the failed cache lookup.
                result.Value = cachedReadItemValue;
                values.Add(result);
                diagnosticInfoCollection.Add(diagnosticInfo);
            }
            return statusCode;
        }

        /// <summary>
        /// Function to read RAM and some RCM Params from Cache Raw data.
        /// </summary>
        /// <param name="context">OperationContext</param>
        /// <param name="itemToRead">ItemCollection</param>
        /// <param name="result">ItemValueResult</param>
        /// <param name="diagnosticInfo">DiagnosticInfo</param>
        public StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult result, out DiagnosticInfo diagnosticInfo)
        {
            ItemValueResultCollection resultCollection = null;
            DiagnosticInfoCollection diagnosticInfoCollection = null;
            ItemCollection items = new ItemCollection();
            items.Add(itemToRead);
            StatusCode statusCode;

            // This wraps the single item in a one-element collection. Because the collection
            // overload always returns one result per item, index 0 is always present here.
            statusCode = this.Read(context, items, out resultCollection, out diagnosticInfoCollection);

            result = resultCollection[0];
            diagnosticInfo = diagnosticInfoCollection[0];
            
            return statusCode;
        }
    }
}
