/*
 * Keeps separate values for two sensors and serves the one selected by the SensorIndexSP item.
 * Read maps index 0 to Sensor1Data and 1 to Sensor2Data, storing the pick in
 * Definition.SimulationData; a non-null DuplicateData item value then overrides it. Write stores
 * the new string into the selected sensor's field and copies it to the DuplicateData item.
 * Initialize runs Write with the configured SimulationData, so the selected sensor and its
 * duplicate start from it.
 */
using System;
using NLog;
using ProLink.Core;
using ProLink.Core.Configuration;

namespace ProLink.DA.Simulation
{
    public class SensorIndexSimilator : DataSimulatorBase, IDataSimulator
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Initialize the Sensor Index Simulator
        /// </summary>
        public void Initialize()
        {
            try
            {
                InitializeDataItem();
                if (_DataItemDefinition != null)
                {
                    Write(Definition.SimulationData);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }

        /// <summary>
        /// Read the value for the selected sensor index
        /// </summary>
        /// <returns>value for the selected sensor</returns>
        public object Read()
        {
            Item item = new Item("SensorIndexSP");

            DiagnosticInfo diagnosticInfo;
            ItemValueResult itemValueResult;

            _SimulationDataSource.Read(new OperationContext(), item, out itemValueResult, out diagnosticInfo);

            // Both sensor fields must be non-null; otherwise the index is ignored and the cached
            // SimulationData is returned as is.
            if (itemValueResult != null && itemValueResult.Value != null && Definition.Sensor1Data != null && Definition.Sensor2Data != null)
            {
                // The index is compared as a string, so only "0" and "1" select a sensor. Any
                // other index keeps the previous SimulationData but still reaches the duplicate
                // read.
                if (itemValueResult.Value.ToString() == "0")
                {
                    Definition.SimulationData = Definition.Sensor1Data;
                }
                else if (itemValueResult.Value.ToString() == "1")
                {
                    Definition.SimulationData = Definition.Sensor2Data;
                }
                // The duplicate item takes precedence over the sensor field when its value is
                // non-null; itemValueResult is reused for this second read.
                if (Definition.DuplicateData != null)
                {
                    Item duplicateItem = new Item(Definition.DuplicateData);
                    _SimulationDataSource.Read(new OperationContext(), duplicateItem, out itemValueResult, out diagnosticInfo);
                    if (itemValueResult.Value != null)
                    {
                        Definition.SimulationData = itemValueResult.Value.ToString();
                    }
                }
            }

            return Definition.SimulationData;
        }

        /// <summary>
        /// Write the value for the selected sensor index
        /// </summary>
        /// <param name="value">value to write</param>
        /// <returns>success or failure</returns>
        public bool Write(object value)
        {
            try
            {
                Item item = new Item("SensorIndexSP");

                DiagnosticInfo diagnosticInfo;
                ItemValueResult itemValueResult;

                _SimulationDataSource.Read(new OperationContext(), item, out itemValueResult, out diagnosticInfo);

                if (itemValueResult != null && itemValueResult.Value != null && Definition.Sensor1Data != null && Definition.Sensor2Data != null)
                {
                    // Only the in-memory sensor field changes here; SimulationData is not updated
                    // until the next Read.
                    if (itemValueResult.Value.ToString() == "0")
                    {
                        Definition.Sensor1Data = value.ToString();
                    }
                    else if (itemValueResult.Value.ToString() == "1")
                    {
                        Definition.Sensor2Data = value.ToString();
                    }
                    // The duplicate item receives the value for any index that passes the guard,
                    // not only 0 and 1.
                    if (Definition.DuplicateData != null)
                    {
                        ItemResult duplicateItemResult;
                        DiagnosticInfo duplicateDiagnosticInfo;

                        _SimulationDataSource.Write(new OperationContext(),
                            new ItemValue(Definition.DuplicateData, value.ToString()),
                                    out duplicateItemResult, out duplicateDiagnosticInfo);

                    }
                }
                // Returns true even when the guard skipped every update.
                return true;
            }
            catch (Exception ex)
            {
                // A null value throws on ToString and ends here with false.
                log.Error(ex.Message, ex);
            }
            return false;
        }

        public void OnDataChanged(string itemName, object value)
        {
        }

        /// <summary>
        /// Delegates to Read, which may overwrite SimulationData.
        /// </summary>
        public object GetValue()
        {
            return Read();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                base.Dispose(disposing);
            }
        }
    }
}
