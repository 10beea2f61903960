/*
 * Works out the external RTD temperature input status for a Gen5 device. One base Read fetches the
 * use-external-temperature flag, the two polled-variable codes and the two polling-control codes.
 * Except on TwoVariable, Mvd and MvdDirectConnect devices, it also fetches the milliamp input
 * source. The results become an ExternalRTDIunputStatus value for the first requested item only.
 * TemperatureAssignedtoAnySlot decides from indexes 1 to 4 whether a slot carries temperature, and
 * the order in which items are added fixes those indexes.
 */
using System;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Handler implementation.
    /// </summary>
    public class TemperatureSourceGen5ReadHandler : ReadHandler
    {

        #region Constructor Method

        public TemperatureSourceGen5ReadHandler(IModbusDataSource dataSource) : base(dataSource)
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
            // Only the first requested item is answered, starting Good. Further items in
            // itemsToRead get nothing, and no diagnostics are returned.
            ItemValueResult value = new ItemValueResult(((ItemIdentifier)itemsToRead[0]).Name, StatusCodes.Good);
            newitemsToRead.Add(new Item(ProtocolItemName.EnableUseExternalTempForCalcs.ToString()));
            newitemsToRead.Add(new Item(ProtocolItemName.PolledVariableCode1.ToString()));
            newitemsToRead.Add(new Item(ProtocolItemName.PolledVariableCode2.ToString()));
            newitemsToRead.Add(new Item(ProtocolItemName.PollingControlCode1.ToString()));
            newitemsToRead.Add(new Item(ProtocolItemName.PollingControlCode2.ToString()));

            // Index 5 exists only when this branch runs; the later test repeats the same device
            // check before reading it.
            if ((uint)m_DataSource.Identity.DeviceTypeCode != ((uint)DeviceTypeCode.TwoVariable)
                && (uint)m_DataSource.Identity.DeviceTypeCode != ((uint)DeviceTypeCode.Mvd)
                && (uint) m_DataSource.Identity.DeviceTypeCode != ((uint) DeviceTypeCode.MvdDirectConnect))
            {
                newitemsToRead.Add(new Item(ProtocolItemName.MilliampInputSource.ToString()));
            }

            var status = base.Read(context, newitemsToRead, out newvalues, out newdiagnosticInfoCollection);

            // A missing or null flag leaves the value unset, while the status stays that of the
            // base read.
            if (newvalues.Contains(ProtocolItemName.EnableUseExternalTempForCalcs.ToString()) && newvalues[0].Value != null)
            {
                if (!Convert.ToBoolean(newvalues[0].Value))
                {
                    value.Value = (sbyte)ExternalRTDIunputStatus.Disable;
                }
                else
                {
                    //EnableUseExternalTempForCalcs - modbus_slot, RTD_Input_Used - HARTSlot =  slot assinged
                    bool isSlotUsed = TemperatureAssignedtoAnySlot(newvalues);

                    // The milliamp source at index 5 is consulted only when no slot polls
                    // temperature. For example, flag true, no slot and source TempExtRTD gives
                    // RTDAssigned; a null or other source gives NoSlotAssigned. Any slot in use
                    // gives SlotAssigned regardless of the source.
                    if ((uint)m_DataSource.Identity.DeviceTypeCode != ((uint)DeviceTypeCode.TwoVariable)
                        && (uint) m_DataSource.Identity.DeviceTypeCode != ((uint) DeviceTypeCode.MvdDirectConnect)
                        && (uint)m_DataSource.Identity.DeviceTypeCode != ((uint)DeviceTypeCode.Mvd)
                        && !isSlotUsed && newvalues[5].Value != null
                        && Convert.ToInt16(newvalues[5].Value) == (sbyte)MilliAmpSourceTypes.TempExtRTD)
                    {
                        value.Value = (sbyte)ExternalRTDIunputStatus.RTDAssigned;
                    }
                    else if (!isSlotUsed)
                    {
                        value.Value = (sbyte)ExternalRTDIunputStatus.NoSlotAssigned;
                    }
                    else
                    {
                        value.Value = (sbyte)ExternalRTDIunputStatus.SlotAssigned;
                    }
                }
            }
            values.Add(value);
            // The returned status is the base read's and does not reflect which input status was
            // chosen.
            return status;
        }

        /// <summary>
        /// True when a slot's polled variable is TempOut and its polling control is anything but
        /// DoNotPoll. Slot 1 uses indexes 1 and 3, and slot 2 uses indexes 2 and 4. A slot with a
        /// missing or null value counts as unassigned; for example, index 2 = TempOut with index 4
        /// = DoNotPoll leaves slot 2 false.
        /// </summary>
        private bool TemperatureAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
        {
            bool isConfigurObjectAssigned = false;
            bool isConfigObjectAssigned1 = false;

            if (newResultCollection.Contains(ProtocolItemName.PolledVariableCode1.ToString()) && newResultCollection[1].Value != null
                && newResultCollection.Contains(ProtocolItemName.PollingControlCode1.ToString()) && newResultCollection[3].Value != null)
            {
                if (Convert.ToInt32(newResultCollection[1].Value) == (sbyte)PollingVariableTypes.TempOut
                    && Convert.ToInt32(newResultCollection[3].Value) != (sbyte)PollingControlCodes.DoNotPoll)
                {
                    isConfigurObjectAssigned = true;
                }
                else
                {
                    isConfigurObjectAssigned = false;
                }
            }

            if (newResultCollection.Contains(ProtocolItemName.PolledVariableCode2.ToString()) && newResultCollection[2].Value != null
                && newResultCollection.Contains(ProtocolItemName.PollingControlCode2.ToString()) && newResultCollection[4].Value != null)
            {
                if (Convert.ToInt32(newResultCollection[2].Value) == (sbyte)PollingVariableTypes.TempOut
                    && Convert.ToInt32(newResultCollection[4].Value) != (sbyte)PollingControlCodes.DoNotPoll)
                {
                    isConfigObjectAssigned1 = true;
                }
                else
                {
                    isConfigObjectAssigned1 = false;
                }
            }

            if (isConfigurObjectAssigned || isConfigObjectAssigned1)
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
