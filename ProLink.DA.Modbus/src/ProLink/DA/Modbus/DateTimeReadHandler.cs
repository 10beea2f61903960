/*
 * Converts device timestamps, counted in seconds from the Unix epoch, into DateTime values. The
 * multi-item Read passes each item to the single-item Read. That method looks up the item's
 * configuration definition, takes the name of the raw item from its "ReadItem" element, reads that
 * raw item through the base ReadHandler and turns the seconds into a date. Statuses and
 * diagnostics come from that underlying read.
 */
using System;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Class that reads FF_DateTime.
    /// </summary>
    public class DateTimeReadHandler : ReadHandler
    {
        /// <summary>
        /// Construcor for class. 
        /// </summary>
        /// <param name="dataSource">IModbusDataSource</param>
        public DateTimeReadHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
            
        }
        /// <summary>
        /// Function to read DateTime ICS.
        /// </summary>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {

            StatusCode statusCode = StatusCode.Good;

            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();

            // Each item is resolved separately through the single-item overload. The first
            // non-Good item status is returned; otherwise this method returns Good.
            foreach (Item newItem in itemsToRead)
            {
                ItemValueResult result = null;
                DiagnosticInfo diagnosticInfo = null;

                StatusCode itemStatusCode = this.Read(context, newItem, out result, out diagnosticInfo);
                if (statusCode.Equals(StatusCode.Good) && !itemStatusCode.Equals(StatusCode.Good))
                {
                    statusCode = itemStatusCode;
                }

                // A result and a diagnostic are appended for every item in request order, so
                // positions in values and diagnosticInfoCollection line up with itemsToRead.
                values.Add(result);
                diagnosticInfoCollection.Add(diagnosticInfo);

            }
            return statusCode;
        }

        /// <summary>
        /// Get Item Value along with the status code.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="itemToRead"></param>
        /// <param name="result"></param>
        /// <param name="diagnosticInfo"></param>
        /// <returns></returns>
        public StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult result, out DiagnosticInfo diagnosticInfo)
        {

            ItemCollection items = new ItemCollection();
            ItemValueResultCollection resultCollection = null;
            DiagnosticInfoCollection diagnosticInfooCollection = null;
            

            result = new ItemValueResult(itemToRead.Name);

            // The configured definition's "ReadItem" element holds the name of the raw item to
            // read; the requested name itself is not passed to the base read.
            ProLink.Core.Configuration.ElementDefinition field = ((ProLink.Core.Configuration.ConfigurationElement)this.m_DataSource.ModbusConfiguration.GetDataItemDefinition(itemToRead.Name)).GetElement("ReadItem") as ProLink.Core.Configuration.ElementDefinition;
            
            items.Add(new Item(field.Value));
            
            StatusCode tempStatusCode = base.Read(context, items, out resultCollection, out diagnosticInfooCollection);

            // If the raw value is absent or null, result.Value is not assigned here, while the
            // base status is still returned.
            if (resultCollection.Count > 0 &&  resultCollection.Contains(field.Value.ToString()) && resultCollection[field.Value.ToString()].Value != null)
            {
                DateTime time = new DateTime(1970, 1, 1);
                // For "AlertHistoryTimeStamp", raw counts above 4294880896 are not added, so the
                // result stays at the epoch itself; every other item always adds its seconds.
                // Example: a raw 86400 gives midnight one day past the epoch.
                if (field.Value.ToString() != "AlertHistoryTimeStamp" || System.Convert.ToUInt32(resultCollection[field.Value.ToString()].Value) <= 4294880896u)
                {
                    time = time.AddSeconds(System.Convert.ToDouble(resultCollection[field.Value.ToString()].Value));
                }
                result.Value = time;
            }

            // Only the first diagnostic entry from the one-item base read is handed back.
            diagnosticInfo = diagnosticInfooCollection[0];
            
            return tempStatusCode;
        }
    }
}
