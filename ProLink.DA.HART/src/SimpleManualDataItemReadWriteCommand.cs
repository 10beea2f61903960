/*
 * Reads and writes data items whose values live in the HartConfiguration data item definitions,
 * with no device exchange in these methods. The single-item write forwards to the batch write. The
 * batch write stores each value in its string form, so later reads return that text whatever type
 * was written.
 */
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class SimpleManualDataItemReadWriteCommand : HartCommand
    {
        public SimpleManualDataItemReadWriteCommand()
            : base()
        {
        }

        public SimpleManualDataItemReadWriteCommand(IDataSource dataSource,
            HartCommandDefinition tag,
            HartConfiguration config,
            IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }

        /// <summary>
        /// Names with no definition produce a result without a value but with status Good.
        /// diagnosticInfo is returned empty rather than with one entry per item.
        /// </summary>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode returnValue = StatusCode.Good;
            
            values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            DataItemDefinition dataItemDef;
            foreach (Item item in itemsToRead)
            {

                dataItemDef = Configuration.GetDataItemDefinition(item.Name);

                ItemValueResult valueResult = new ItemValueResult(new ItemIdentifier(item.Name));
                if (dataItemDef != null)
                {
                    valueResult.Value = dataItemDef.Value;
                }
                valueResult.StatusCode = StatusCode.Good;
                values.Add(valueResult);
            }

            return returnValue;
        }

        /// <summary>
        /// Wraps the item in a one-entry batch and returns its first result. diagnosticInfo ends up
        /// null because the batch overload sets its diagnostics output to null.
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToWrite, "itemToWrite");
            
            StatusCode returnValue = StatusCode.Good;
            result = null;
            diagnosticInfo = null;

            ItemValueCollection values = new ItemValueCollection();
            ItemResultCollection resultCollection = new ItemResultCollection();
            DiagnosticInfoCollection diagnosticInfoCollection = new DiagnosticInfoCollection();
            
            values.Add(itemToWrite);

            returnValue = this.Write(context, values, out resultCollection, out diagnosticInfoCollection);

            if (resultCollection != null && resultCollection.Count > 0)
            {
                result = resultCollection[0];
            }

            if (diagnosticInfoCollection != null && diagnosticInfoCollection.Count > 0)
            {
                diagnosticInfo = diagnosticInfoCollection[0];
            }
            
            return returnValue;
        }

        /// <summary>
        /// Example: writing the number 12 stores the text "12" through ToString; a null Value
        /// throws NullReferenceException. Every entry gets a Good result in input order, whether or
        /// not its definition exists.
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode returnValue = StatusCode.Good;
            results = new ItemResultCollection();
            diagnosticInfo = null;

            DataItemDefinition dataItemDef;
            foreach (ItemValue value in itemsToWrite)
            {
                dataItemDef = Configuration.GetDataItemDefinition(value.Name);

                if (dataItemDef != null)
                {
                    dataItemDef.Value = value.Value.ToString();
                }
                    
                ItemResult result = new ItemResult(new ItemIdentifier(value.Name));
                result.StatusCode = StatusCode.Good;
                results.Add(result);
            }

            return returnValue;
        }
    }
}
