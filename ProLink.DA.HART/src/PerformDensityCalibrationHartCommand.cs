namespace ProLink.DA.HART
{
    using System;
    using System.Linq;
    using ProLink.Core;
    using ProLink.Core.Configuration;
    using ProLink.Core.Util;

    /// <summary>
    /// This class performs the density calibration on the device.
    /// This command is a write-only command.
    /// </summary>
    public class PerformDensityCalibrationHartCommand : HartCommand
    {
        /// <summary>
        /// Create an instance.
        /// </summary>
        public PerformDensityCalibrationHartCommand() { }

        /// <summary>
        /// Create an instance.
        /// </summary>
        /// <param name="dataSource">Device which the command is part of.</param>
        /// <param name="tag">Configuration profile for this command.</param>
        /// <param name="config">Configuration profile for HART connectivity.</param>
        /// <param name="channel">Channel used for communication with a device.</param>
        public PerformDensityCalibrationHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel) { }

        /// <summary>
        /// Writes an item to a command object in the device.
        /// </summary>
        /// <param name="context">Transaction context.</param>
        /// <param name="itemToWrite">An item to write.</param>
        /// <param name="result">Output parameter that contains the write results.</param>
        /// <param name="diagnosticInfo">Any diagnostic information that needs to be returned.</param>
        /// <returns>Internal status code containing overall status of command execution.</returns>
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToWrite, "itemToWrite");

            StatusCode status = StatusCode.Good;

            result = null;
            diagnosticInfo = null;

            ItemValueCollection itemsToWrite = new ItemValueCollection();
            ItemResultCollection results = new ItemResultCollection();
            DiagnosticInfoCollection localDiagnosticInfo = new DiagnosticInfoCollection();

            itemsToWrite.Add(itemToWrite);

            // The single-item form delegates to the batch overload and unpacks the first result
            // and diagnostic.
            status = Write(context, itemsToWrite, out results, out localDiagnosticInfo);

            if (results != null && results.Count > 0)
            {
                result = results[0];
            }

            if (localDiagnosticInfo != null && localDiagnosticInfo.Count > 0)
            {
                diagnosticInfo = localDiagnosticInfo[0];
            }

            return status;
        }

        /// <summary>
        /// Converts the values received from the extended command fields
        /// into valid string values that can be used to return the actual
        /// value of the variable to be used for density cal as the expected
        /// density value.
        /// 
        /// For example, Density1 is represented by 1 in the Density Point Code
        /// hence when 1 is returned it means Density1 and it's actual value is
        /// fetched via the variables named Density1.
        /// </summary>
        /// <param name="value">Value returned from the extended request.</param>
        /// <returns>Variable code/name.</returns>
        private string GetVariable(int value)
        {
            // An int is never null, so this check always passes.
            Guard.ArgumentNotNull(value, "value");
            string retVal = string.Empty;
            // Codes outside 1 to 4 return an empty name, and the read that follows then asks the
            // device for an item named by the empty string.
            switch (value)
            {
                case 1:
                    retVal = "Density1";
                    break;
                case 2:
                    retVal = "Density2";
                    break;
                case 3:
                    retVal = "TSeriesD3";
                    break;
                case 4:
                    retVal = "TSeriesD4";
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// Writes an item to a command object in the device.
        /// </summary>
        /// <param name="context">Transaction context.</param>
        /// <param name="itemsToWrite">Collection of items to write.</param>
        /// <param name="results">Output parameter to contains the write results</param>
        /// <param name="diagnosticInfo">Any diagnostic information that needs to be returned.</param>
        /// <returns>Internal status code containing overall status of command execution.</returns>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode _status = StatusCode.Good;

            results = new ItemResultCollection();
            diagnosticInfo = null;

            foreach (ItemValue itemToWrite in itemsToWrite)
            {
                // Only items named in the extended request take part; any other item is skipped
                // and gets no result entry.
                var tag = _tag.ExtendedRequest.Find(itemToWrite.Name);
                if (tag != null)
                {
                    /* We have the case of two variables/parameters used for the density cals here:
                     * The standard variables of Density 1 and Density 2 as well as the T-Series
                     * variable of T-Series Density 3 and T-Series Density 4. They are handled here
                     * and otherwise would not have need to be seen in the implementation since
                     * HART Config handles the standard variables.
                     *
                     * Mathematically:
                     * Where     n = 1 or 2 for Density n Cal
                     * or        n = 3 or 4 for T-Series Density n Cal
                     * Variable selected is Density n => n
                     *                      T-Series Density n => n
                     * 
                     * Variable Density n => n therefore only possible n = 1 or 2
                     * Variable T-Series Density n => n - 2 therefore only possible n ==3 and 4
                     * 
                     * Note that we choose the density to write based on the value on line in the
                     * Edit by HART Line 45 or 85.
                     */
                    var varCode = GetVariable(Convert.ToInt32(tag.Value));
                    // The density point code held in the configured tag chooses which density
                    // variable is read, for example code 3 reads TSeriesD3.
                    var requestItem = new Item() { Name = varCode };
                    ItemValueResult resultItem;
                    DiagnosticInfo diagItem;

                    // Reads the current value of the chosen density variable so it can be sent as
                    // the calibration target.
                    _status = _device.Read(context, requestItem, out resultItem, out diagItem);
                    // On a failed read or a null value this item gets no result entry, but the
                    // failed status is still kept in the status variable.
                    if (StatusCode.IsGood(_status) && resultItem.Value != null)
                    {
                        // The target density and its point code are written together in one batch
                        // so the device gets both in a single request.
                        ItemValueCollection densityCalDP = new ItemValueCollection();
                        ItemResultCollection resultDPCal = null;
                        ItemValue newItem = new ItemValue() 
                        { 
                            Name = "DensityForCal",                            
                            Value = resultItem.Value
                        };
                        densityCalDP.Add(newItem);

                        newItem = new ItemValue()
                        {
                            Name = "DensityPointCode",
                            Value = tag.Value
                        };
                        densityCalDP.Add(newItem);

                        // Each item's write replaces the status and the diagnostics, so the method
                        // returns those of the last item processed.
                        _status = this._device.Write(context, densityCalDP, out resultDPCal, out diagnosticInfo);

                        ItemResult resultItem1 = new ItemResult();
                        resultItem1.Name = itemToWrite.Name;
                        resultItem1.StatusCode = _status;
                        results.Add(resultItem1);
                    }
                }
            }

            return _status;
        }
    }
}
