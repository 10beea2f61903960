/*
 * Routes a well parameter to the entry chosen by the WellCfgIndex item. When the index is nonzero,
 * Read and Write address an item named after the definition with the index in brackets, so a
 * definition named Rate with index 2 uses Rate[2]. Read caches the value it gets in
 * Definition.SimulationData. An index of 0, a null index or a null result leaves that cache as the
 * returned value.
 */
using System;
using NLog;
using ProLink.Core;
using ProLink.Core.Configuration;

namespace ProLink.DA.Simulation
{
    /// <summary>
    /// Well Index Derived Class
    /// </summary>
    public class WellIndexSimilator : DataSimulatorBase, IDataSimulator
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Initialize the Well Parameter Simulator
        /// </summary>
        public void Initialize()
        {
            try
            {
                InitializeDataItem();

                // The configured SimulationData goes through Write, so it lands only on the
                // indexed item, and nowhere when the index is 0.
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
        /// Read the Well Parameter value based on the index
        /// </summary>
        /// <returns></returns>
        public object Read()
        {
            Item item = new Item("WellCfgIndex");
            DiagnosticInfo diagnosticInfo;
            ItemValueResult itemValueResult;
            _SimulationDataSource.Read(new OperationContext(), item, out itemValueResult, out diagnosticInfo);

            // The index is compared to "0" as a string; for 0 or a null value no indexed read
            // happens and the cached SimulationData is returned.
            if (itemValueResult != null && itemValueResult.Value != null && !itemValueResult.Value.ToString().Equals("0"))
            {
                Item duplicateItem = new Item(Definition.Name + "[" + itemValueResult.Value.ToString() + "]");

                 _SimulationDataSource.Read(new OperationContext(), duplicateItem, out itemValueResult, out diagnosticInfo);
                // A null value from the indexed item keeps the previous cached string.
                if (itemValueResult.Value != null)
                {
                    Definition.SimulationData = itemValueResult.Value.ToString();
                }
            }
            return Definition.SimulationData;
        }

        /// <summary>
        /// Write the value into the Well Parameter using index
        /// </summary>
        /// <param name="value"></param>
        public bool Write(object value)
        {
            try
            {
                Item item = new Item("WellCfgIndex");
                DiagnosticInfo diagnosticInfo;
                ItemValueResult itemValueResult;
                _SimulationDataSource.Read(new OperationContext(), item, out itemValueResult, out diagnosticInfo);

                if (itemValueResult != null && itemValueResult.Value != null && !itemValueResult.Value.ToString().Equals("0"))
                {
                    // The name is built the same way as in Read, so a value written here is what
                    // Read later fetches for the same index.
                    string itemValue = Definition.Name + "[" + itemValueResult.Value.ToString() + "]";
                    new Item(itemValue);
                    ItemResult duplicateItemResult;
                    DiagnosticInfo duplicateDiagnosticInfo;
                    // The write result is not checked. Write returns true once nothing throws,
                    // even when the index is 0 and nothing is written.
                    _SimulationDataSource.Write(new OperationContext(),
                                            new ItemValue(itemValue, value.ToString()),
                                            out duplicateItemResult, out duplicateDiagnosticInfo);

                }
                return true;
            }
            catch (Exception ex)
            {
                // A null value fails on ToString, and Write returns false after logging.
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

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                base.Dispose(disposing);
            }

        }
    }
}
