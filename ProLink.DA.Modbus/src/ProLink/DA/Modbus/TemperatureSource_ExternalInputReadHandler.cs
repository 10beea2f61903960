/*
 * Reports, as 1 or 0, whether temperature is assigned to any of four polled slots for the external
 * temperature input source. Read fetches eight values in one base read: the gas calc flag at index
 * 0, four polled variable codes at 1 to 4, and three more external temperature flags at 5 to 7.
 * The flags only decide whether the slot check runs; TemperatureAssignedtoAnySlot then compares
 * the codes with PollingVariableTypes.TempOut by position.
 */
using System;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
    public class TemperatureSource_ExternalInputReadHandler : ReadHandler
    {
        public TemperatureSource_ExternalInputReadHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        /// <summary>
        /// Only itemsToRead[0] is used, and only for its name; the base diagnostics are dropped and
        /// the returned collection is empty.
        /// </summary>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            StatusCode isOk = StatusCode.Bad;
            ItemCollection items = new ItemCollection();
            ItemValueResultCollection newResultCollection = null;
            DiagnosticInfoCollection diagnostics = null;

            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();
            // Value stays as constructed here when none of the four flags is present with a
            // non-null value.
            ItemValueResult newItemValueResult = new ItemValueResult(itemsToRead[0].Name, 0);

            // Inserting an item before any of these shifts the positional indexes used below.
            items.Add(new Item("EnableExternalTemperatureforGasCalc"));
            items.Add(new Item("PolledVariableCode1"));
            items.Add(new Item("PolledVariableCode2"));
            items.Add(new Item("DEN_PolledVariable_Code3"));
            items.Add(new Item("DEN_PolledVariable_Code4"));

            items.Add(new Item("EnableExternalTempModulusComp"));
            items.Add(new Item("EnableUseExternalTempForCalcs"));
            items.Add(new Item("EnableExternalTempVisc"));

            isOk = base.Read(context, items, out newResultCollection, out diagnostics);

            // The slot check runs if at least one of the four flags is present and non-null,
            // whatever its value, so a flag set to false still leads to 1 when a code is TempOut.
            if ((newResultCollection.Contains("EnableExternalTemperatureforGasCalc") && newResultCollection[0].Value != null) || 
                (newResultCollection.Contains("EnableExternalTempModulusComp") && newResultCollection[5].Value != null) || 
                (newResultCollection.Contains("EnableUseExternalTempForCalcs") && newResultCollection[6].Value != null) || 
                (newResultCollection.Contains("EnableExternalTempVisc") && newResultCollection[7].Value != null))
            {
                bool isExtViscEnabled = Convert.ToBoolean(newResultCollection[7].Value);
                bool isGasEnabled = Convert.ToBoolean(newResultCollection[0].Value);
                bool isModulusOrStiffnessEnabled = Convert.ToBoolean(newResultCollection[5].Value);
                bool isExtTempForCalcsEnabled = Convert.ToBoolean(newResultCollection[6].Value);

                // Example: flags present and codes where only the second equals TempOut give 1; if
                // no code is TempOut, the result is 0.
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

            values.Add(newItemValueResult);
            return isOk;
        }

        /// <summary>
        /// Any slot whose code is present, non-null and equal to TempOut makes the result true;
        /// absent or null slots count as false.
        /// </summary>
        private bool TemperatureAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
        {
            bool isTempAssignedToAnySlot = false;
            bool isSecondaryTempSet = false;
            bool is3rdTempSet = false;
            bool is4thTempSet = false;

            if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[1].Value != null)
            {
                isTempAssignedToAnySlot = Convert.ToInt32(newResultCollection[1].Value) == (int)PollingVariableTypes.TempOut;
            }

            if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[2].Value != null)
            {
                isSecondaryTempSet = Convert.ToInt32(newResultCollection[2].Value) == (int)PollingVariableTypes.TempOut;
            }

            if (newResultCollection.Contains("DEN_PolledVariable_Code3") && newResultCollection[3].Value != null)
            {
                is3rdTempSet = Convert.ToInt32(newResultCollection[3].Value) == (int)PollingVariableTypes.TempOut;
            }

            if (newResultCollection.Contains("DEN_PolledVariable_Code4") && newResultCollection[4].Value != null)
            {
                is4thTempSet = Convert.ToInt32(newResultCollection[4].Value) == (int)PollingVariableTypes.TempOut;
            }
            
            if (isTempAssignedToAnySlot || isSecondaryTempSet || is3rdTempSet || is4thTempSet)
            {
                return true;
            }

            return false;
        }
    }
}
