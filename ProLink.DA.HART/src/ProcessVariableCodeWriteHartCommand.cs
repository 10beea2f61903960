/*
 * Keeps process variable code values in the HartConfiguration data item definitions and mirrors
 * every write into PVTransmitterCode. Reads copy stored values out. The batch write appends a
 * PVTransmitterCode entry carrying the first item's value, then stores every entry as text. The
 * single-item write feeds the batch write a collection that already holds its own
 * PVTransmitterCode entry.
 */
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class ProcessVariableCodeWriteHartCommand : HartCommand
    {
        public ProcessVariableCodeWriteHartCommand()
            : base()
        {
        }

        public ProcessVariableCodeWriteHartCommand(IDataSource dataSource,
                    HartCommandDefinition tag,
                    HartConfiguration config,
                    IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }

        /// <summary>
        /// Returns each definition's stored value with status Good. Names without a definition get
        /// a Good result with no value, and diagnosticInfo stays empty.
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

            /* Writing the process variable writes the PV transmitter variable as well */
            ItemValue value2 = new ItemValue("PVTransmitterCode");
            value2.Value = itemToWrite.Value;
            values.Add(value2);

            // The batch overload appends another PVTransmitterCode entry. Writing item X here
            // therefore processes X, PVTransmitterCode, PVTransmitterCode, giving three results,
            // and only the first, for X, is returned. diagnosticInfo stays null because the batch
            // overload sets its diagnostics to null.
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
        /// The mirrored entry is added to the caller's itemsToWrite itself, before the loop. The
        /// loop therefore stores it too, and results hold one more entry than the caller passed.
        /// Only position 0 supplies the mirrored value: with entries A=4 and B=9, PVTransmitterCode
        /// is set to "4".
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode returnValue = StatusCode.Good;
            results = new ItemResultCollection();
            diagnosticInfo = null;
            /* Writing the process variable writes the PV transmitter variable as well */
            ItemValue pvTransmitter = new ItemValue("PVTransmitterCode");
            pvTransmitter.Value = itemsToWrite[0].Value;
            itemsToWrite.Add(pvTransmitter);

            DataItemDefinition dataItemDef;
            foreach (ItemValue value in itemsToWrite)
            {
                dataItemDef = Configuration.GetDataItemDefinition(value.Name);

                if (dataItemDef != null)
                {
                    // A null Value throws NullReferenceException here. Absent definitions are
                    // skipped but still get a Good result.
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
