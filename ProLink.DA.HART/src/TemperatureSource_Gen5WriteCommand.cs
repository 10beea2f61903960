/*
 * Writes the temperature source mode for Gen 5 devices, clearing slots through ClearSlotsGen5.
 * Before acting on the mode, one request reads both polled-variable slot codes and, except on HTG
 * and CMFF device types, MilliampInputSource. Mode 1 enables EnableUseExternalTempForCalcs. Mode 3
 * enables it, points MilliampInputSource at temperature, then clears slots. Mode 2 clears slots,
 * then disables the flag. Mode 0 clears, enables the flag, then zeroes each PollingControlCode and
 * resets MilliampInputSource wherever the earlier read showed temperature. The batch overload runs
 * this write per value.
 */
using ProLink.Core;
using ProLink.Core.Util;
using System;

namespace ProLink.DA.HART
{
    /// <summary>
    /// Write command for Temperature Source for Gen 5 Protocol
    /// </summary>
    public class TemperatureSource_Gen5WriteCommand : HartCommand
    {        
        #region Fields
        readonly private ClearSlotsGen5 _ClearSlots;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="TemperatureSource_Gen5WriteCommand"/> class. 
        /// </summary>
        public TemperatureSource_Gen5WriteCommand()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TemperatureSource_Gen5WriteCommand"/> class. 
        /// </summary>
        /// <param name="dataSource"></param>
        /// <param name="tag"></param>
        /// <param name="config"></param>
        /// <param name="channel"></param>
        public TemperatureSource_Gen5WriteCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
            // Exists only when the four-argument constructor ran; the parameterless constructor
            // leaves it null.
            _ClearSlots = new ClearSlotsGen5((int)PolledVariableCodes.PVC_TEMPERATURE,dataSource as HartDataSource );//variable Code to clear the source is being passed
        }
        #endregion

        #region Command methods

        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToWrite, "itemToWrite");
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name), 0);
            ItemResult itemResultValue = null;
            diagnosticInfo = new DiagnosticInfo(0);

            StatusCode statusCode2 = StatusCode.Bad;
            //For Gen 5 - polling slots
            ItemCollection ReadItems = new ItemCollection();
            ReadItems.Add(new Item("PolledVariableCode1"));
            ReadItems.Add(new Item("PolledVariableCode2"));
            // MilliampInputSource is requested only for other device types, so values holds two
            // entries for HTG and CMFF and three otherwise.
            if (dataSource.Identity.DeviceTypeCode != DeviceTypeCodes.HTG && dataSource.Identity.DeviceTypeCode != DeviceTypeCodes.CMFF)
            {
                ReadItems.Add(new Item("MilliampInputSource"));
            }
            ItemValueResultCollection values = null;
            DiagnosticInfoCollection diag = null;
            // This read happens before any write, so mode 0 decides what to reset from the state
            // before the slots were cleared.
            dataSource.Read(context, ReadItems, out values, out diag);

            if (Convert.ToInt32(itemToWrite.Value) == 1)
            {
                dataSource.Write(context, new ItemValue("EnableUseExternalTempForCalcs", 1), out itemResultValue, out diagnosticInfo);
                result.StatusCode = itemResultValue.StatusCode;
            }
            // Order is flag, then milliamp source, then clear. The reported status comes from the
            // last item write, so the clear's status is not reflected in result.
            if (Convert.ToInt32(itemToWrite.Value) == 3)
            {
                dataSource.Write(context, new ItemValue("EnableUseExternalTempForCalcs", 1), out itemResultValue, out diagnosticInfo);
                if (dataSource.Identity.DeviceTypeCode != DeviceTypeCodes.HTG && dataSource.Identity.DeviceTypeCode != DeviceTypeCodes.CMFF)
                {
                    dataSource.Write(context, new ItemValue("MilliampInputSource", (int)PolledVariableCodes.PVC_TEMPERATURE), out itemResultValue, out diagnosticInfo);
                }
                // The clear's status is kept only in statusCode2 and does not reach result.
                statusCode2 = _ClearSlots.ClearSourceSlots(context, diagnosticInfo);
                result.StatusCode = itemResultValue.StatusCode;
            }
            //For Gen 5
            if (Convert.ToInt32(itemToWrite.Value) == 2)// to remove polling slot def if the setting  is Never
            {
                // The flag is disabled only if the clear succeeds; otherwise the clear's status is
                // reported.
                statusCode2 = _ClearSlots.ClearSourceSlots(context, diagnosticInfo);
                if (StatusCode.IsGood(statusCode2))
                {
                    statusCode2 = dataSource.Write(context, new ItemValue("EnableUseExternalTempForCalcs", false), out itemResultValue, out diagnosticInfo);
                }
                result.StatusCode = statusCode2.Code;
            }

            if (Convert.ToInt32(itemToWrite.Value) == 0)
            {
                statusCode2 = _ClearSlots.ClearSourceSlots(context, diagnosticInfo);
                if (StatusCode.IsGood(statusCode2))
                {
                    statusCode2 = dataSource.Write(context, new ItemValue("EnableUseExternalTempForCalcs", true), out itemResultValue, out diagnosticInfo);
                    if (StatusCode.IsGood(statusCode2))
                    {
                        // A null or empty read result skips the resets, but the flag write above
                        // still stands.
                        if(values != null && values.Count > 0)
                        {
                            // For example, slot codes {TEMPERATURE, other} zero only
                            // PollingControlCode1.
                            if (values[0].Value != null  && Convert.ToInt16(values[0].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE)
                            {
                                statusCode2 = dataSource.Write(context, new ItemValue("PollingControlCode1", 0), out itemResultValue, out diagnosticInfo);
                            }
                            if (values[1].Value != null && Convert.ToInt16(values[1].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE)
                            {
                                statusCode2 = dataSource.Write(context, new ItemValue("PollingControlCode2", 0), out itemResultValue, out diagnosticInfo);
                            }
                            // The device-type checks run before values[2] is read, and && stops
                            // early, so the two-entry result for HTG and CMFF is never indexed
                            // past its end.
                            if (dataSource.Identity.DeviceTypeCode != DeviceTypeCodes.HTG && dataSource.Identity.DeviceTypeCode != DeviceTypeCodes.CMFF && values[2].Value != null && Convert.ToInt16(values[2].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE)
                            {
                                statusCode2 = dataSource.Write(context, new ItemValue("MilliampInputSource", (int)PolledVariableCodes.NOT_USED), out itemResultValue, out diagnosticInfo);
                            }

                        }
                                                                       
                    }
                }                
                // This is the status of the last write in the branch. For example, if the
                // PollingControlCode1 write fails but a later MilliampInputSource write succeeds,
                // Good is reported.
                result.StatusCode = statusCode2.Code;
            }
            // The item status is returned, so the batch overload can copy it onto each result.
            return result.StatusCode;
        }

        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results,
            out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode statusCode = StatusCode.Good;
            results = new ItemResultCollection();

            ItemResult itemResultValue = new ItemResult();
            DiagnosticInfo perItemDiagnosticInfo = new DiagnosticInfo();
            diagnosticInfo = new DiagnosticInfoCollection();

            foreach (ItemValue value in itemsToWrite)
            {
                statusCode = Write(context, value, out itemResultValue, out perItemDiagnosticInfo);
                // The returned status always overwrites the item's status, and the batch returns
                // only the last item's status.
                itemResultValue.StatusCode = statusCode;
                results.Add(itemResultValue);
            }

            return statusCode;
        }
        #endregion

    }


}
