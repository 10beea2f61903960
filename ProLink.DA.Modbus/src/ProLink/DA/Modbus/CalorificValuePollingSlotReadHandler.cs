/*
 * Derives a single slot number from the device's two polled variable codes. The read method asks
 * its base class for both codes in one batch, then the helper checks them by position and maps the
 * first match to 0 or 1. The reported item is always Good; the status of the underlying read is
 * passed back as the return value instead.
 */
namespace ProLink.DA.Modbus
{
    using System;

    using NLog;

    using ProLink.Core;
    using ProLink.Core.Configuration;


    /// <summary>
    /// Reports which polling slot, 0 or 1, has the heating value as its polled variable.
    /// </summary>
    public class CalorificValuePollingSlotReadHandler : ReadHandler
    {

        #region Constructors and Destructors
        public CalorificValuePollingSlotReadHandler(IModbusDataSource dataSource) :
            base(dataSource)
        {
        }

        #endregion

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            ItemCollection dependentItemCollection = new ItemCollection();
            ItemValueResultCollection newResultCollection = null;
            DiagnosticInfoCollection newdiagnosticInfoCollection = null;
            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();
            // Only the first requested item's name is used; any further requested items get no
            // result.
            ItemValueResult calorificValuePollingSlot = new ItemValueResult(itemsToRead[0].Name, (uint)StatusCode.Good);
            
            // The helper reads these by position, so code 1 must stay at index 0 and code 2 at
            // index 1.
            dependentItemCollection.Add(new Item("PolledVariableCode1"));
            dependentItemCollection.Add(new Item("PolledVariableCode2"));
            
            // Unlike the source handler, this ignores the polling controls, so a slot counts even
            // when its polling is turned off.
            StatusCode retVal = base.Read(context, dependentItemCollection, out newResultCollection, out newdiagnosticInfoCollection);
            // Two items take the base handler's batch path, so a definition that fails to load
            // gives a Bad placeholder entry instead of an exception.
            var retListCalorificValuePolledVariable = CalorificAssignedtoAnySlot(newResultCollection);
            
            calorificValuePollingSlot.Value = retListCalorificValuePolledVariable;

            values.Add(calorificValuePollingSlot);

            return retVal;
        }

        /// <summary>
        /// Slot 0 wins if both slots carry the heating value. Missing values or a null collection
        /// give the undefined constant.
        /// </summary>
        private int CalorificAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
        {
            if (newResultCollection != null)
            {
                if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[0].Value != null)
                {
                    if (Convert.ToInt32(newResultCollection[0].Value) == (int)CalorificValuePollVariable.Mapping.Calorific_Value)
                    {
                        return 0;
                    }
                }

                // Reached only when slot 0 did not match: if both codes hold the heating value,
                // slot 0 is returned, and if only code 2 does, the result is 1.
                if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[1].Value != null)
                {
                    if (Convert.ToInt32(newResultCollection[1].Value) == (int)CalorificValuePollVariable.Mapping.Calorific_Value)
                    {
                        return 1;
                    }
                }
            }
            return (int)CalorificValuePollingSlot.Constants.UndefinedPollControlPolltoNone;
        }
    }
}
