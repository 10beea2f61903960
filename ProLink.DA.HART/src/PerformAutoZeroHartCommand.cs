namespace ProLink.DA.HART
{
    using System;
    using ProLink.Core;
    using ProLink.Core.Util;

    /// <summary>
    /// This class performs the auto zero on the device.
    /// This command is a write-only command.
    /// </summary>
    public class PerformAutoZeroHartCommand : HartCommand
    {
        /// <summary>
        /// Create an instance.
        /// </summary>
        public PerformAutoZeroHartCommand() { }

        /// <summary>
        /// Create an instance.
        /// </summary>
        /// <param name="dataSource">Device which the command is part of.</param>
        /// <param name="tag">Configuration profile for this command.</param>
        /// <param name="config">Configuration profile for HART connectivity.</param>
        /// <param name="channel">Channel used for communication with a device.</param>
        public PerformAutoZeroHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel) { }

        /// <summary>
        /// Write command for the 'PerformAutoZeroHartCommand'.
        /// </summary>
        /// <param name="context">Transaction context.</param>
        /// <param name="itemsToWrite">Collection of Items to write.</param>
        /// <param name="results">Output parameter that contains the write results</param>
        /// <param name="diagnosticInfo">Any diagnostic information that needs to be returned.</param>
        /// <returns>Internal status code containing overall status of command execution.</returns>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode _status = StatusCode.Good;

            results = new ItemResultCollection();
            diagnosticInfo = null;

            // The guard above already rejects empty input, so this test always passes; only the
            // first item is considered.
            if (itemsToWrite.Count > 0)
            {
                // A true value starts the calibration; false or anything that converts to false
                // stops it.
                if (Convert.ToBoolean(itemsToWrite[0].Value) == true)
                {
                    ItemValueCollection calibrationCollection = new ItemValueCollection();
                    ItemValue startCalibration = new ItemValue(new ItemIdentifier("StartCalibration"));
                    // The start code depends on the device model string; only an exact match of
                    // this model gets 0xD0, every other model gets zero.
                    if (this._device.Identity.DeviceModel == "CompactDensityMeter_CDM")
                    {
                        startCalibration.Value = 0xD0;
                    }
                    else
                    {
                        startCalibration.Value = 0x00;
                    }
                    ItemValueCollection calibrationCommandCollection = new ItemValueCollection();
                    calibrationCommandCollection.Add(startCalibration);
                    ItemResultCollection calibrationCommandResultCollection = new ItemResultCollection();
                    // The start is written through the device's StartCalibration item rather than
                    // sent directly by this command.
                    _status = this._device.Write(context, calibrationCommandCollection, out calibrationCommandResultCollection, out diagnosticInfo);

                    // A result entry is added only on start; the stop path returns only a status,
                    // with results left empty.
                    ItemResult resultItem = new ItemResult();
                    resultItem.Name = itemsToWrite[0].Name;
                    resultItem.StatusCode = _status;
                    results.Add(resultItem);
                }
                else
                {
                    Item stopCalibration = new Item();
                    stopCalibration.Name = "StopCalibration";
                    ItemCollection stopCalibrationCollection = new ItemCollection();
                    stopCalibrationCollection.Add(stopCalibration);
                    ItemValueResultCollection stopCalibrationResultCollection = null;
                    // The stop is requested as a read of StopCalibration, and it runs with a fresh
                    // operation context instead of the caller's.
                    _status = this._device.Read(new OperationContext(), stopCalibrationCollection, out stopCalibrationResultCollection, out diagnosticInfo);
                }
            }

            return _status;
        }
    }
}
