/*
 * Writes the temperature polling source as an integer mode. Mode 1 writes
 * EnableUseExternalTempForCalcs as 1. Modes 2 and 0 first clear the polling slots holding the
 * temperature code through ClearSlots, then write that flag as false or true. The flag write
 * happens only after the clear succeeds. The collection overload runs the single-item Write for
 * each value; other modes write nothing.
 */
using ProLink.Core;
using ProLink.Core.Util;
using System;

namespace ProLink.DA.HART
{
    /// <summary>
    /// Write the Temperature Polling source
    /// </summary>
    public class TemperaturePollingSourceWriteCommand : HartCommand
    {
        #region Fields
        /// <summary>
        /// Built only by the four-argument constructor. The parameterless constructor leaves it
        /// null, so modes 0 and 2 need an instance made the other way.
        /// </summary>
        readonly private ClearSlots _ClearSlots;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="TemperaturePollingSourceWriteCommand"/> class. 
        /// </summary>
        public TemperaturePollingSourceWriteCommand()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TemperaturePollingSourceWriteCommand"/> class. 
        /// </summary>
        /// <param name="dataSource"></param>
        /// <param name="tag"></param>
        /// <param name="config"></param>
        /// <param name="channel"></param>
        public TemperaturePollingSourceWriteCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
            _ClearSlots = new ClearSlots((int)PolledVariableCodes.PVC_TEMPERATURE,dataSource as HartDataSource );//Variable Code to clear the source is being passed
        }
        #endregion

        #region Command methods

        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToWrite, "itemToWrite");
            // This stays Good. The outcome of each mode is reported through result.StatusCode
            // instead.
            StatusCode statusCode  = StatusCode.Good;
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name), 0);
            diagnosticInfo = new DiagnosticInfo(0);

            // Convert.ToInt32 accepts numeric strings such as "2" but throws on text it cannot
            // parse.
            if (Convert.ToInt32 (itemToWrite.Value) == 1)
            {
                ItemResult res1 = null;
                dataSource.Write(context, new ItemValue("EnableUseExternalTempForCalcs", 1), out res1, out diagnosticInfo);
                result.StatusCode = res1.StatusCode;
            }
            // Only read after a mode 0 or 2 branch assigns it.
            StatusCode ClearStatus = StatusCode.Bad;
            if (Convert.ToInt32(itemToWrite.Value) == 2)
            {
                // If the clear is not good, the flag is left unchanged and the clear's code
                // becomes the item status.
                ClearStatus = _ClearSlots.ClearSourceSlots(context, diagnosticInfo);
                if (StatusCode.IsGood(ClearStatus))
                {
                    ItemResult res1 = null;
                    ClearStatus = dataSource.Write(context, new ItemValue("EnableUseExternalTempForCalcs", false), out res1, out diagnosticInfo);
                }
                // Holds the flag write's status when the clear succeeded, otherwise the clear's
                // status.
                result.StatusCode = ClearStatus.Code;
            }
            // Same clear-then-write order as mode 2, but the flag is set true.
            if (Convert.ToInt32(itemToWrite.Value) == 0)//to Clear and Assign Internal Temperature
            {
                ClearStatus = _ClearSlots.ClearSourceSlots(context, diagnosticInfo);
                if (StatusCode.IsGood(ClearStatus))
                {
                    ItemResult res1 = null;
                    ClearStatus = dataSource.Write(context, new ItemValue("EnableUseExternalTempForCalcs", true), out res1, out diagnosticInfo);
                }
                result.StatusCode = ClearStatus.Code;
            }
            return statusCode;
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
                // The overall status of an item replaces its own result status only when it is not
                // good, and only the last item's status is returned.
                statusCode = Write(context, value, out itemResultValue, out perItemDiagnosticInfo);
                if (!StatusCode.IsGood(statusCode))
                    itemResultValue.StatusCode = statusCode;
                // Results keep the order of itemsToWrite.
                results.Add(itemResultValue);
            }

            return statusCode;
        }
        #endregion

    }

}
