/*
 * Maps the external temperature enable flag, read through the base ReadHandler, to a numeric code
 * under the first requested item's name. The code is 0 when the flag is true and 2 when it is
 * false, and the base read's status is returned.
 */
using ProLink.Core;
using System;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Reads array variables associated with Temperature Source 1600 for communicating to a 5XXX transmitter
    /// </summary>
    public class TemperatureSource1600EReadHandler : ReadHandler
    {
        public TemperatureSource1600EReadHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {

            ItemCollection workingItems = new ItemCollection();
            ItemValueResultCollection localValues = null;
            DiagnosticInfoCollection iMessage = null;
            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();

            // The starting 0 remains when the flag item is absent or its value is null.
            ItemValueResult temperatureSource = new ItemValueResult(itemsToRead[0].Name, 0);

            workingItems.Add(new Item("EnableUseExternalTempForCalcs"));

            var Status = base.Read(context, workingItems, out localValues, out iMessage);

            if (localValues.Contains("EnableUseExternalTempForCalcs") && localValues[0].Value != null)
            {
                // Convert.ToBoolean accepts a bool, a number (nonzero is true) or the text "True"
                // or "False"; false gives 2 and true gives 0.
                if (!Convert.ToBoolean(localValues[0].Value))
                {
                    temperatureSource.Value = 2;
                }
                else
                {
                    temperatureSource.Value = 0;
                }
            }

            values.Add(temperatureSource);

            return Status;
        }
    }
}
