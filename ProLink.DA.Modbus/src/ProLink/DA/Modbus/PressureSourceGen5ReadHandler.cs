/*
 * Works out the external pressure input status for a Gen5 device. One base Read fetches the
 * pressure-compensation flag, the two polled-variable codes and the two polling-control codes. On
 * device types other than TwoVariable, Mvd and MvdDirectConnect it also fetches the milliamp input
 * source. Read answers only the first requested item and asks PressureAssignedtoAnySlot whether a
 * polling slot carries pressure. Results are taken by position, so the order in which items are
 * added fixes indexes 0 to 5.
 */
using System;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Handler implementation.
    /// </summary>
    public class PressureSourceGen5ReadHandler : ReadHandler
    {

        #region Constructor Method
        public PressureSourceGen5ReadHandler(IModbusDataSource dataSource) : base(dataSource)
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
            // Only the first requested item gets a result, which starts Good.
            // diagnosticInfoCollection is returned empty, and the base read's diagnostics are not
            // passed on.
            ItemValueResult value = new ItemValueResult(((ItemIdentifier)itemsToRead[0]).Name, StatusCodes.Good);
            newitemsToRead.Add(new Item(ProtocolItemName.EnableCoriolisPressureComp.ToString()));
            newitemsToRead.Add(new Item(ProtocolItemName.PolledVariableCode1.ToString()));
            newitemsToRead.Add(new Item(ProtocolItemName.PolledVariableCode2.ToString()));
            newitemsToRead.Add(new Item(ProtocolItemName.PollingControlCode1.ToString()));
            newitemsToRead.Add(new Item(ProtocolItemName.PollingControlCode2.ToString()));

            // The milliamp source becomes index 5 only on these device types. The same three-way
            // test is repeated before index 5 is read, so that index is never read when the item
            // was not requested.
            if ((uint)m_DataSource.Identity.DeviceTypeCode != ((uint)DeviceTypeCode.TwoVariable)
                && (uint)m_DataSource.Identity.DeviceTypeCode != ((uint)DeviceTypeCode.Mvd)
                && (uint)m_DataSource.Identity.DeviceTypeCode != ((uint) DeviceTypeCode.MvdDirectConnect))

            {
                newitemsToRead.Add(new Item(ProtocolItemName.MilliampInputSource.ToString()));
            }

            var status = base.Read(context, newitemsToRead, out newvalues, out newdiagnosticInfoCollection);

            // If the compensation flag is missing or null, the value is left unset while the
            // status stays that of the base read.
            if (newvalues.Contains(ProtocolItemName.EnableCoriolisPressureComp.ToString()) && newvalues[0].Value != null)
            {
                if (!Convert.ToBoolean(newvalues[0].Value))
                {
                    value.Value = (sbyte)ExternalPressureIunputStatus.Disable;
                }
                else
                {
                    // A used slot takes precedence, and index 5 is consulted only when no slot
                    // carries pressure. For example, flag true, no slot and a source of
                    // PressEntExternal gives ExPressAssigned; the same with any other source gives
                    // NoSlotAssigned.
                    bool isSlotUsed = PressureAssignedtoAnySlot(newvalues);

                    if ((uint)m_DataSource.Identity.DeviceTypeCode != ((uint)DeviceTypeCode.TwoVariable)
                        && (uint)m_DataSource.Identity.DeviceTypeCode != ((uint)DeviceTypeCode.MvdDirectConnect)
                        && (uint) m_DataSource.Identity.DeviceTypeCode != ((uint) DeviceTypeCode.Mvd)
                        && !isSlotUsed && newvalues[5] != null
                        && Convert.ToInt16(newvalues[5].Value) == (sbyte)MilliAmpSourceTypes.PressEntExternal)
                    {
                        value.Value = (sbyte)ExternalPressureIunputStatus.ExPressAssigned;
                    }
                    else if (!isSlotUsed)
                    {
                        value.Value = (sbyte)ExternalPressureIunputStatus.NoSlotAssigned;
                    }
                    else
                    {
                        value.Value = (sbyte)ExternalPressureIunputStatus.SlotAssigned;
                    }
                }
            }
            values.Add(value);
            // The status comes from the base read and does not depend on the value chosen.
            return status;
        }

        /// <summary>
        /// Returns true when either pair shows the pressure output being polled: index 1 is paired
        /// with index 3, and index 2 with index 4. A pair with a missing or null value counts as
        /// unassigned. For example, index 1 = PressOut with index 3 = DoNotPoll makes that pair
        /// false, so the answer rests on the other pair.
        /// </summary>
        private bool PressureAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
        {
            bool isConfigurObjectAssigned = false;
            bool isConfigObjectAssigned1 = false;

            if (newResultCollection.Contains(ProtocolItemName.PolledVariableCode1.ToString()) && newResultCollection[1].Value != null
                && newResultCollection.Contains(ProtocolItemName.PollingControlCode2.ToString()) && newResultCollection[3].Value != null)
            {
                if (Convert.ToInt32(newResultCollection[1].Value) == (sbyte)PollingVariableTypes.PressOut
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
                && newResultCollection.Contains(ProtocolItemName.PollingControlCode1.ToString()) && newResultCollection[4].Value != null)
            {
                if (Convert.ToInt32(newResultCollection[2].Value) == (sbyte)PollingVariableTypes.PressOut
                    && Convert.ToInt32(newResultCollection[4].Value) != (sbyte)PollingControlCodes.DoNotPoll)
                {
                    isConfigObjectAssigned1 = true;
                }
                else
                {
                    isConfigObjectAssigned1 = false;
                }
            }

            if (isConfigurObjectAssigned || isConfigObjectAssigned1 )
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
