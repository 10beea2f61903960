/*
 * Works out the external temperature input status from the polled-variable codes alone, without
 * polling-control codes or a milliamp source. One base Read fetches the use-external-temperature
 * flag and polled-variable codes 1 and 2. On MPFM devices it also fetches density polled-variable
 * codes 3 and 4. The results become Disable, SlotAssigned or NoSlotAssigned for the first
 * requested item only. TemperatureAssignedtoAnySlot reads the results by position, so the order in
 * which items are added fixes indexes 0 to 4.
 */
using System;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Handler implementation.
    /// </summary>
    public class TemperatureSourceReadHandler : ReadHandler
    {
        #region Constructor Method

        public TemperatureSourceReadHandler(IModbusDataSource dataSource) : base(dataSource)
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
            // Only the first requested item is answered, starting Good, and no diagnostics are
            // passed back to the caller.
            ItemValueResult value = new ItemValueResult(((ItemIdentifier)itemsToRead[0]).Name, StatusCodes.Good);
            newitemsToRead.Add(new Item(ProtocolItemName.EnableUseExternalTempForCalcs.ToString()));
            newitemsToRead.Add(new Item(ProtocolItemName.PolledVariableCode1.ToString()));
            newitemsToRead.Add(new Item(ProtocolItemName.PolledVariableCode2.ToString()));


            // Indexes 3 and 4 hold the density codes only on MPFM devices, and the slot check
            // repeats this device test before reading them.
            if ((uint)m_DataSource.Identity.DeviceTypeCode == ((uint)DeviceTypeCode.MPFM))
            {
                newitemsToRead.Add(new Item(ProtocolItemName.DEN_PolledVariable_Code3.ToString()));
                newitemsToRead.Add(new Item(ProtocolItemName.DEN_PolledVariable_Code4.ToString()));
            }

            var status = base.Read(context, newitemsToRead, out newvalues, out newdiagnosticInfoCollection);

            // A missing or null flag leaves the value unset, and a false flag gives Disable
            // without any slot being checked.
            if (newvalues.Contains(ProtocolItemName.EnableUseExternalTempForCalcs.ToString()) && newvalues[0].Value != null)
            {
                if (!Convert.ToBoolean(newvalues[0].Value))
                {
                    value.Value = (sbyte)ExternalRTDIunputStatus.Disable;
                }
                else
                {
                    //EnableUseExternalTempForCalcs - modbus_slot slot assigned
                    bool isSlotUsed = TemperatureAssignedtoAnySlot(newvalues);

                    // There is no milliamp-source case here; an enabled flag maps straight to
                    // SlotAssigned or NoSlotAssigned.
                    value.Value = (sbyte)(isSlotUsed ? ExternalRTDIunputStatus.SlotAssigned : ExternalRTDIunputStatus.NoSlotAssigned);
                }
            }
            values.Add(value);
            // Returns the base read's status, whatever input status was chosen.
            return status;
        }

        /// <summary>
        /// A slot counts as assigned when its code equals DenPolledVariablesType.TempOut, and no
        /// polling-control code is consulted. Codes 1 and 2 are checked on every device, and codes
        /// 3 and 4 only on MPFM. A missing or null code counts as unassigned; for example, a
        /// non-MPFM device with code 1 = TempOut returns true.
        /// </summary>
        private bool TemperatureAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
        {
            bool isConfigurObjectAssigned = false;
            bool isConfigObjectAssigned1 = false;
            bool isDEN_ConfigObjectAssigned1 = false;
            bool isDEN_ConfigObjectAssigned2 = false;

            if (newResultCollection.Contains(ProtocolItemName.PolledVariableCode1.ToString()) && newResultCollection[1].Value != null)
            {
                isConfigurObjectAssigned = Convert.ToInt32(newResultCollection[1].Value) == (sbyte)DenPolledVariablesType.TempOut;
            }

            if (newResultCollection.Contains(ProtocolItemName.PolledVariableCode2.ToString()) && newResultCollection[2].Value != null)
            {
                isConfigObjectAssigned1 = Convert.ToInt32(newResultCollection[2].Value) == (sbyte)DenPolledVariablesType.TempOut;
            }

            if ((uint)m_DataSource.Identity.DeviceTypeCode == ((uint)DeviceTypeCode.MPFM))
            {
                if (newResultCollection.Contains(ProtocolItemName.DEN_PolledVariable_Code3.ToString()) && newResultCollection[3].Value != null)
                {
                    isDEN_ConfigObjectAssigned1 = Convert.ToInt32(newResultCollection[3].Value) == (sbyte)DenPolledVariablesType.TempOut;
                }

                if (newResultCollection.Contains(ProtocolItemName.DEN_PolledVariable_Code4.ToString()) && newResultCollection[4].Value != null)
                {
                    isDEN_ConfigObjectAssigned2 = Convert.ToInt32(newResultCollection[4].Value) == (sbyte)DenPolledVariablesType.TempOut;
                }
            }

            if (isConfigurObjectAssigned || isConfigObjectAssigned1 || isDEN_ConfigObjectAssigned1 || isDEN_ConfigObjectAssigned2)
            {
                return true;
            }
            return false;
        }

        #endregion
    }
}
