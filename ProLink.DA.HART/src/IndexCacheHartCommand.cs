/*
 * Stores each written value with SetIndexItemValue on the HART data source. Where HartDataSource
 * also has a public property of the same name, it copies the value onto that property by
 * reflection. Neither overload builds request or response parameters or calls ExecuteCommand. Both
 * report Good for every item. SetIndexReadHartCommand and SetIndexReadHARTOrionCommand later fetch
 * cacheable request values with GetIndexItemValue, and prefer a HartDataSource property of the
 * same name.
 */
using System.Reflection;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    // Performs a write only giving the index and value
    public class IndexCacheHartCommand : HartCommand
    {
        public IndexCacheHartCommand()
        {
        }

        public IndexCacheHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
            
        }

        #region IDataSource Methods

        /// <summary>
        /// Items are handled in collection order. If SetValue throws for one item, the earlier
        /// items stay applied and the exception leaves the method with no results returned. When
        /// two items share a name, the later value ends up on the property.
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            var status = StatusCode.Good;
            results = new ItemResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            foreach (var item in itemsToWrite)
            {
                _hartDataSource.SetIndexItemValue(item.Name, item.Value);

                // Always update the HartDataSourceProperties if the same index values are used
                PropertyInfo property = typeof( HartDataSource ).GetProperty( item.Name );
                // GetProperty matches the item name case-sensitively, and no match just skips the
                // property update. A value of an incompatible type makes SetValue throw
                // ArgumentException.
                if ( property != null )
                {
                    property.SetValue( _hartDataSource, item.Value, null );
                }

                results.Add(new ItemResult(new Item(item.Name), (uint)StatusCode.Good));
                diagnosticInfo.Add(new DiagnosticInfo(StatusCode.Good));
            }
                        
            return status;
        }

        /// <summary>
        /// context is not used here, and a null itemToWrite throws NullReferenceException at its
        /// first use.
        /// </summary>
        public override StatusCode Write( OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            var status = StatusCode.Good;
            _hartDataSource.SetIndexItemValue(itemToWrite.Name, itemToWrite.Value);
            result = new ItemResult(new Item(itemToWrite.Name), (uint)StatusCode.Good);
            diagnosticInfo = new DiagnosticInfo(StatusCode.Good);

            // Always update the HartDataSourceProperties if the same index values are used
            PropertyInfo property = typeof( HartDataSource ).GetProperty( itemToWrite.Name );
            if ( property != null )
            {
                property.SetValue( _hartDataSource, itemToWrite.Value, null );
            }

            return status;
        }

        #endregion        
    }
}
