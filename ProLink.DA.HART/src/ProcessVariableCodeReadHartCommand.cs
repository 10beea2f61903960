/*
 * Serves read and write requests for process variable code items from values stored in the
 * HartConfiguration data item definitions; these methods touch no channel. A single-item write is
 * widened into a batch that also sets PVTransmitterCode to the same value. The batch write then
 * stores each value as text in its definition.
 */
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class ProcessVariableCodeReadHartCommand : HartCommand
    {
        public ProcessVariableCodeReadHartCommand()
            : base()
        {
        }

        public ProcessVariableCodeReadHartCommand(IDataSource dataSource,
                            HartCommandDefinition tag,
                            HartConfiguration config,
                            IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }

        /// <summary>
        /// Each result takes the definition's stored value. An unknown name yields a result with no
        /// value set but still with status Good. diagnosticInfo is returned empty, not with one
        /// entry per item.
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
        /// Builds a two-entry batch, the item and PVTransmitterCode carrying the same value, and
        /// runs it through the batch overload. Only the first result, the one for itemToWrite, is
        /// reported. The batch overload sets its diagnostics to null, so diagnosticInfo comes back
        /// null.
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

            ItemValue value2 = new ItemValue("PVTransmitterCode");
            value2.Value = itemToWrite.Value;
            values.Add(value2);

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
        /// Stores value.ToString() in each matching definition; a null Value throws
        /// NullReferenceException. Names with no definition are skipped but still reported Good,
        /// with one result per input in input order.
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
