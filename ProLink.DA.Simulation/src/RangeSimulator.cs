/*
 * Serves the four range settings of the primary output from per-code tables held in memory. Each
 * table maps the value of PrimaryMAOVariableCode to a string, and the constructor fills keys 0, 4,
 * 5 and 6. Read and Write both look up that code through DataSource and pick the table by
 * Definition.Name. Write changes only the two mA-point tables, in this instance's memory, without
 * writing to the data source.
 */
using System;
using NLog;
using ProLink.Core;
using ProLink.Core.Configuration;

namespace ProLink.DA.Simulation
{
    public class RangeSimulator : DataSimulatorBase, IDataSimulator
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Keyed by the PrimaryMAOVariableCode value. The lower and upper tables back
        /// PrimaryVariableAt4mA and PrimaryVariableAt20mA; the sensor tables back LowerSensorLimit
        /// and UpperSensorLimit.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<int, string> _LowerRangeLimit = new System.Collections.Generic.Dictionary<int, string>();
        private readonly System.Collections.Generic.Dictionary<int, string> _UpperRangeLimit = new System.Collections.Generic.Dictionary<int, string>();
        private readonly System.Collections.Generic.Dictionary<int, string> _LowerSensorRangeLimit = new System.Collections.Generic.Dictionary<int, string>();
        private readonly System.Collections.Generic.Dictionary<int, string> _UpperSensorRangeLimit = new System.Collections.Generic.Dictionary<int, string>();

        /// <summary>
        /// Readonly and not set in the constructor, so it stays at its default of 0; only GetValue
        /// returns it.
        /// </summary>
        private readonly float _CurrentValue;
        public RangeSimulator()
        {
            InitializeRanges();
        }

        private void InitializeRanges()
        {
            _LowerRangeLimit.Add(0, "0.00000");
            _LowerRangeLimit.Add(5, "0.00000");
            _LowerRangeLimit.Add(4, "0.00000");
            _LowerRangeLimit.Add(6, "0.00000");
            _UpperRangeLimit.Add(0, "4.24877");
            _UpperRangeLimit.Add(5, "1882.14");
            _UpperRangeLimit.Add(4, "3.62149");
            _UpperRangeLimit.Add(6, "427.000");
            _LowerSensorRangeLimit.Add(0, "0.00000");
            _LowerSensorRangeLimit.Add(5, "0.00000");
            _LowerSensorRangeLimit.Add(4, "0.00000");
            _LowerSensorRangeLimit.Add(6, "-50.0000");
            _UpperSensorRangeLimit.Add(0, "5.09852");
            _UpperSensorRangeLimit.Add(5, "2258.56");
            _UpperSensorRangeLimit.Add(4, "4.34579");
            _UpperSensorRangeLimit.Add(6, "427.000");

        }

        /// <summary>
        /// Read the Range value based on the mva code
        /// </summary>
        /// <returns></returns>
        public object Read()
        {
            try
            {
                ItemValueResult itemValueResult;
                DiagnosticInfo diagnosticInfo;
                DataSource.Read(new OperationContext(), new Item("PrimaryMAOVariableCode"), out itemValueResult, out diagnosticInfo);

                // Convert.ToInt16 of a null value gives 0, so an unread code falls back to key 0.
                // A code with no entry throws KeyNotFoundException, which is caught and yields 0.
                int mvaCode = Convert.ToInt16(itemValueResult.Value);
                // Names are matched exactly; any other name falls through, and Read returns the
                // int 0 rather than a string.
                if (Definition.Name == "PrimaryVariableAt4mA")
                {
                    return _LowerRangeLimit[mvaCode];
                }
                else if (Definition.Name == "PrimaryVariableAt20mA")
                {
                    return _UpperRangeLimit[mvaCode];
                }
                else if (Definition.Name == "UpperSensorLimit")
                {
                    return _UpperSensorRangeLimit[mvaCode];
                }
                else if (Definition.Name == "LowerSensorLimit")
                {
                    return _LowerSensorRangeLimit[mvaCode];
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
            return 0;
        }

        /// <summary>
        /// Write the value into the Range
        /// </summary>
        /// <param name="value"></param>
        public bool Write(object value)
        {
            // Write has no try block, so a failing read or code conversion throws to the caller.
            ItemValueResult itemValueResult;
            DiagnosticInfo diagnosticInfo;
            DataSource.Read(new OperationContext(), new Item("PrimaryMAOVariableCode"), out itemValueResult, out diagnosticInfo);

            int mvaCode = Convert.ToInt16(itemValueResult.Value);
            if (Definition.Name == "PrimaryVariableAt4mA")
            {
                // The indexer adds the code if it is absent, so writing under a code with no entry
                // creates one for later reads.
                _LowerRangeLimit[mvaCode] = Convert.ToString(value);
            }
            // The sensor limit names are not handled here; they reach return true with no change.
            if (Definition.Name == "PrimaryVariableAt20mA")
            {
                _UpperRangeLimit[mvaCode] = Convert.ToString(value);
            }
            return true;
        }

        public void OnDataChanged(string itemName, object value)
        {
        }

        /// <summary>
        /// Unlike the other simulators, no initial value is written.
        /// </summary>
        public void Initialize()
        {
            InitializeDataItem();
        }

        /// <summary>
        /// Does not call Read; it returns _CurrentValue as a float.
        /// </summary>
        public object GetValue()
        {
            return _CurrentValue;
        }
    }
}
