/*
 * Reports which polled slot carries the temperature output as an integer from -1 to 3, using the
 * base read handler to fetch the slot codes. Read always requests the two polled variable codes
 * and the two polling control codes; for an MPFM device it also requests two density polled codes,
 * so the results sit at indexes 0 to 5 in request order. TemperatureAssignedtoAnySlot checks slots
 * 0 and 1 the same way the pressure handler does, and only for MPFM goes on to slots 2 and 3.
 */
using System;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
    public class TemperaturePollingSlot_Gen5ReadHandler : ReadHandler
    {
        public TemperaturePollingSlot_Gen5ReadHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        /// <summary>
        /// The result takes the name of itemsToRead[0]; the status is the base read's, while its
        /// diagnostics are dropped and diagnosticInfoCollection is returned empty.
        /// </summary>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            StatusCode isOk = StatusCode.Bad;
            ItemCollection items = new ItemCollection();
            ItemValueResultCollection newResultCollection = null;
            DiagnosticInfoCollection diagnostics = null;

            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();
            ItemValueResult newItemValueResult = new ItemValueResult(itemsToRead[0].Name, 0);

            items.Add(new Item("PolledVariableCode1"));
            items.Add(new Item("PolledVariableCode2"));

            items.Add(new Item("PollingControlCode1"));
            items.Add(new Item("PollingControlCode2"));

            // The same device type test inside TemperatureAssignedtoAnySlot guards indexes 4 and
            // 5, which exist only when these two items were requested.
            if (m_DataSource.Identity.DeviceTypeCode == DeviceTypeCode.MPFM)
            {
                items.Add(new Item("DEN_PolledVariable_Code3"));
                items.Add(new Item("DEN_PolledVariable_Code4"));
            }

            isOk = base.Read(context, items, out newResultCollection, out diagnostics);
            int tempSlot = TemperatureAssignedtoAnySlot(newResultCollection);
            newItemValueResult.Value = tempSlot;

            values.Add(newItemValueResult);
            return isOk;
        }

        /// <summary>
        /// When both codes are TempOut, the control codes choose, control 1 before control 2;
        /// Convert.ToInt16 turns a null control into 0, so a missing control counts as off. With
        /// both controls zero, it falls to the single checks and returns 0. Otherwise slot 0 wins
        /// over 1, 1 over 2, and 2 over 3. Example on MPFM: codes other, other, TempOut, TempOut
        /// return 2.
        /// </summary>
        private int TemperatureAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
        {
            if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[0].Value != null &&
                newResultCollection.Contains("PolledVariableCode2") && newResultCollection[1].Value != null)
            {
                //which variables are assigned to PV, SV
                if (Convert.ToInt32(newResultCollection[0].Value) == (int)PollingVariableTypes.TempOut &&
                    Convert.ToInt32(newResultCollection[1].Value) == (int)PollingVariableTypes.TempOut)
                {
                    //which slot is enabled see C5151
                    if (Convert.ToInt16(newResultCollection[2].Value) != 0)
                    {
                        return 0;
                    }
                    else if (Convert.ToInt16(newResultCollection[3].Value) != 0)
                    {
                        return 1;
                    }
                }
            }

            if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[0].Value != null && Convert.ToInt32(newResultCollection[0].Value) == (int)PollingVariableTypes.TempOut)
            {
                return 0;
            }
            if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[1].Value != null && Convert.ToInt32(newResultCollection[1].Value) == (int)PollingVariableTypes.TempOut)
            {
                return 1;
            }

            //T never on PV, SV only for CMF
            if (m_DataSource.Identity.DeviceTypeCode == DeviceTypeCode.MPFM)
            {
                //which variables are assigned to PV, Density T1, T2
                if (newResultCollection.Contains("DEN_PolledVariable_Code3") && newResultCollection[4].Value != null &&
                    Convert.ToInt32(newResultCollection[4].Value) == (int)PollingVariableTypes.TempOut)
                {
                    return 2;
                }

                if (newResultCollection.Contains("DEN_PolledVariable_Code4") && newResultCollection[5].Value != null &&
                    Convert.ToInt32(newResultCollection[5].Value) == (int)PollingVariableTypes.TempOut)
                {
                    return 3;
                }
            }

            //-1 if the temperature is not assigned to any slot
            return -1;
        }
    }
}
