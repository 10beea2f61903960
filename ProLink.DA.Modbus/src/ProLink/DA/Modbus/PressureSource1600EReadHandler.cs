/*
 * Reads the pressure compensation enable item through the base ReadHandler and answers with the
 * value 0 under the first requested item's name. It returns that read's status.
 */
using ProLink.Core;
using System;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Reads array variables associated with Pressure Source 1600 for communicating to a 5XXX transmitter
    /// </summary>
    public class PressureSource1600EReadHandler : ReadHandler
    {
        public PressureSource1600EReadHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {

            ItemCollection workingItems = new ItemCollection();
            ItemValueResultCollection localValues = null;
            DiagnosticInfoCollection localMessage = null;
            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();

            // The result starts at 0, and it stays 0 whether or not the enable item comes back
            // with a value.
            ItemValueResult temperatureSource = new ItemValueResult(itemsToRead[0].Name, 0);

            workingItems.Add(new Item("EnableCoriolisPressureComp"));

            var Status = base.Read(context, workingItems, out localValues, out localMessage);

            // Checking Contains by name first keeps localValues[0] from being read when that item
            // is absent.
            if (localValues.Contains("EnableCoriolisPressureComp") && localValues[0].Value != null)
            {
                temperatureSource.Value = 0;
            }

            values.Add(temperatureSource);

            return Status;
        }
    }
}
