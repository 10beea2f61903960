/*
 * Classifies the gas calculation temperature source as 0, 1 or 2 from the external temperature
 * enable flag and four polled variable codes. Read fetches all five values in one base read, which
 * puts the flag at index 0 and the codes at 1 to 4; TemperatureAssignedtoAnySlot reads them by
 * those positions. Its codes are compared with DenPolledVariablesType.TempOut rather than
 * PollingVariableTypes.TempOut.
 */
using System;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
    public class TemperatureSource_BaseDenReadHandler : ReadHandler
    {
        public TemperatureSource_BaseDenReadHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            StatusCode isOk = StatusCode.Bad;
            ItemCollection items = new ItemCollection();
            ItemValueResultCollection newResultCollection = null;
            DiagnosticInfoCollection diagnostics = null;

            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();
            // When the enable flag is absent from the results or null, Value is never set and
            // stays as constructed here.
            ItemValueResult newItemValueResult = new ItemValueResult(itemsToRead[0].Name, 0);            

            items.Add(new Item("EnableExternalTemperatureforGasCalc"));
            items.Add(new Item("PolledVariableCode1"));
            items.Add(new Item("PolledVariableCode2"));
            items.Add(new Item("DEN_PolledVariable_Code3"));
            items.Add(new Item("DEN_PolledVariable_Code4"));
            
            // The status from this read is returned as is; its diagnostics are not passed on, and
            // diagnosticInfoCollection stays empty.
            isOk = base.Read(context, items, out newResultCollection, out diagnostics);

            if (newResultCollection.Contains("EnableExternalTemperatureforGasCalc") && newResultCollection[0].Value != null)
            {
                //0 means temperature is assigned to DEN slot, based on the enable external temp for gas calc register
                bool isExtTempEnabled = Convert.ToBoolean(newResultCollection[0].Value);

                // Any flag value that Convert.ToBoolean reads as false, such as a numeric 0, gives
                // 2.
                if (!isExtTempEnabled)
                {
                    //2 means temperature is not assigned to any slot, based on the enable external temp for gas calc register
                    newItemValueResult.Value = 2;
                }

                else // if temperature is enabled
                {
                    // With the flag enabled, the result is 1 when any of the four codes is TempOut
                    // and 0 otherwise. Example: flag 1 and codes where only the third equals
                    // TempOut give 1.
                    bool isTemperature = TemperatureAssignedtoAnySlot(newResultCollection);
                    if (!isTemperature)
                    {
                        newItemValueResult.Value = 0;
                    }
                    else
                    {
                        newItemValueResult.Value = 1;
                    }
                }
            }

            values.Add(newItemValueResult);
            return isOk;
        }

        /// <summary>
        /// Each slot whose result is present and non-null is tested on its own. Absent or null
        /// slots count as not TempOut, so the result is true if any one slot matches.
        /// </summary>
        private bool TemperatureAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
        {
            bool isTempAssignedToAnySlot = false;
            bool isSecondaryTempSet = false;
            bool is3rdTempSet = false;
            bool is4thTempSet = false;

            if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[1].Value != null)
            {
                isTempAssignedToAnySlot = Convert.ToInt32(newResultCollection[1].Value) == (int)DenPolledVariablesType.TempOut;
            }

            if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[2].Value != null)
            {
                isSecondaryTempSet = Convert.ToInt32(newResultCollection[2].Value) == (int)DenPolledVariablesType.TempOut;
            }

            if (newResultCollection.Contains("DEN_PolledVariable_Code3") && newResultCollection[3].Value != null)
            {
                is3rdTempSet = Convert.ToInt32(newResultCollection[3].Value) == (int)DenPolledVariablesType.TempOut;
            }

            if (newResultCollection.Contains("DEN_PolledVariable_Code4") && newResultCollection[4].Value != null)
            {
                is4thTempSet = Convert.ToInt32(newResultCollection[4].Value) == (int)DenPolledVariablesType.TempOut;
            }

            if (isTempAssignedToAnySlot || isSecondaryTempSet || is3rdTempSet || is4thTempSet)
            {
                return true;
            }

            return false;
        }
    }
}
