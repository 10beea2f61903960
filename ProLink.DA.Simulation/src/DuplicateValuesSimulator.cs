/*
 * Mirrors a data item onto another item named by Definition.DuplicateData. Initialize pushes the
 * configured SimulationData to that item, Write forwards each new value there as a string, and
 * Read pulls it back and caches it in Definition.SimulationData. When DuplicateData is null,
 * writes change nothing and reads return the cached SimulationData. All traffic goes through the
 * base class's DataSource; errors in Initialize and Write are logged, not thrown.
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Configuration;
using System;

namespace ProLink.DA.Simulation
{
    /// <summary>
    /// Derived class for values to be duplicated across various indices
    /// </summary>
    public class DuplicateValuesSimulator : DataSimulatorBase, IDataSimulator
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Initializes the data item and writes its simulation data.
        /// </summary>
        public void Initialize()
        {
            try
            {
                InitializeDataItem();

                // The initial write happens only when _DataItemDefinition is non-null after
                // InitializeDataItem; otherwise Initialize ends without writing anything.
                if (_DataItemDefinition != null)
                {
                    Write(Definition.SimulationData);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so a failed initialization is silent to
                // the caller.
                log.Error("MultiIndexSimulator :: DuplicateValuesSimulator : Exception occurred", ex);
            }
        }


        /// <summary>
        /// Reads the value from the duplicate data item.
        /// </summary>
        /// <returns></returns>
        public object Read()
        {
            if (Definition.DuplicateData != null)
            {
                ItemValueResult itemValueResult;
                DiagnosticInfo diagnosticInfo;
                Item duplicateDataItem = new Item(Definition.DuplicateData);

                // The read's status and diagnostics are not checked; only a non-null value
                // replaces the cached SimulationData, so a null value returns the previous cached
                // string.
                DataSource.Read(new OperationContext(), duplicateDataItem, out itemValueResult, out diagnosticInfo);

                if (itemValueResult.Value != null)
                {
                    Definition.SimulationData = itemValueResult.Value.ToString();
                }
            }
            return Definition.SimulationData;
        }

        /// <summary>
        /// Executes the logic to write the value into the duplicate data item
        /// </summary>
        /// <param name="value"></param>
        public bool Write(object value)
        {
            try
            {
                ItemResult duplicateItemResult;
                DiagnosticInfo duplicateDiagnosticInfo;

                // With no DuplicateData nothing is written, yet the method still returns true.
                if (Definition.DuplicateData != null)
                {
                    DataSource.Write(new OperationContext(),
                                            new ItemValue(Definition.DuplicateData, value.ToString()),
                                            out duplicateItemResult, out duplicateDiagnosticInfo);
                }
                return true;
            }
            catch (Exception ex)
            {
                // A null value throws on ToString before the write; the exception is logged and
                // Write returns false.
                log.Error(ex.Message, ex);
            }
            return false;
        }

        public void OnDataChanged(string itemName, object value)
        {
        }

        public object GetValue()
        {
            return Read();
        }

        /// <summary>
        /// base.Dispose runs only when disposing is true; a call with false does nothing here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                base.Dispose(disposing);
            }
        }

    }

}
