using System;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Handler implementation.
    /// </summary>
    public class SpealModehundredHzRead : ReadHandler
    {
        #region Constructor Method

        /// <summary>
        /// Passes the basic calculation update rate through, but only when it converts to true.
        /// </summary>
        public SpealModehundredHzRead(IModbusDataSource dataSource) : base(dataSource)
        {

        }
        #endregion
        #region Public Method

        /// <summary>
        /// Handler for read.
        /// </summary>
        /// <param name="context">The <see cref="OperationContext">Operation Context.</see></param>
        /// <param name="itemsToRead">The list of items to read.</param>
        /// <param name="values">The list of values read.</param>
        /// <param name="diagnosticInfoCollection">The list of diagnostics errors.</param>
        /// <returns>The OPC response for read.</returns>
        public override StatusCode Read(
            OperationContext context,
            ItemCollection itemsToRead,
            out ItemValueResultCollection values,
            out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            ItemCollection newitemsToRead = new ItemCollection();
            ItemValueResultCollection newvalues = null;
            DiagnosticInfoCollection newdiagnosticInfoCollection = null;
            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();
            // When the rate is missing, null or converts to false, the result is left with no
            // value and a Good status.
            ItemValueResult value = new ItemValueResult(((ItemIdentifier)itemsToRead[0]).Name, StatusCode.GoodCode);
            newitemsToRead.Add(new Item(ProtocolItemName.DSPBasicCalcUpdateRate.ToString()));
            var status = base.Read(context, newitemsToRead, out newvalues, out newdiagnosticInfoCollection);

            // The short-circuit order matters: Convert.ToBoolean is only reached after the null
            // check passes.
            if (newvalues.Contains(ProtocolItemName.DSPBasicCalcUpdateRate.ToString()) && newvalues[0].Value != null && Convert.ToBoolean(newvalues[0].Value))
            {
                // The raw value read from the device is returned, not the converted boolean.
                value.Value = newvalues[0].Value;
            }
            
            values.Add(value);
            return status;
        }

        #endregion
    }
}
