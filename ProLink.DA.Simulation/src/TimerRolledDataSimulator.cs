using System.Collections.Generic;
using System;
using ProLink.Core.Util;
using ProLink.Core;
using ProLink.Core.Configuration;

namespace ProLink.DA.Simulation
{
    /// <summary>
    /// Time rolled data simulation object. 
    /// Generates data as per the values read from the xml
    /// </summary>
    public class TimerRolledDataSimulator : DataSimulatorBase, IDataSimulator
    {
        private readonly List<object> _valueList = new List<object>();
        private int _index = -1;
        private readonly HiPerfTimer _timer = new HiPerfTimer();
        private int _timeInterval;

        /// <summary>
        /// Constructor
        /// </summary>
        public TimerRolledDataSimulator()
        {
            _index = 0;
        }

        /// <summary>
        /// Get the current value from the simulator.
        /// </summary>
        /// <returns></returns>
        public object GetValue()
        {
            // Throws if the list is empty, because Read guards against an empty list but this
            // method does not.
            return _valueList[_index];
        }

        /// <summary>
        /// Read the data item from device and update the underlying data source
        /// </summary>
        /// <returns></returns>
        public object Read()
        {
            if (_valueList.Count == 0)
                return null;

            // Each time the timer expires, Read moves on one value and restarts the timer. Between
            // expiries, repeated reads return the same value.
            if (_timer.IsExpired)
            {
                _timer.Start(_timeInterval);
                _index++;
            }

            // Wraps to the start, so the sequence repeats endlessly. For example, with three
            // values the index runs 0, 1, 2, 0.
            if (_index >= _valueList.Count)
                _index = 0;

            return _valueList[_index];
        }

        #region IDataSimulator Members

        /// <summary>
        /// Writes needed extra data on to the simulator object
        /// </summary>
        /// <param name="value"></param>
        public bool Write(object value)
        {
            Guard.ArgumentNotNull(value, "value");

            object ve;
            bool attempted = SystemLanguageConvertor.ConvertValueToNativeType(_DataItemDefinition.DataType, value, out ve);
            if (!attempted)
                return attempted;

            // A write appends to the sequence rather than replacing the current value.
            _valueList.Add(ve);
            return attempted;
        }

        public void OnDataChanged(string itemName, object value)
        {
            throw new System.NotImplementedException();
        }
        #endregion
        #region IDataSimulator Members

        /// <summary>
        /// Perform simulation startup operations, loads the interval and the value list from the simulation data.
        /// </summary>
        public void Initialize()
        {
            InitializeDataItem();

            if (_DataItemDefinition == null)
                return;

            // The expected format is "interval;v1,v2,...". The first part is the timer interval,
            // and the second is a comma-separated value list.
            string[] dataStringArray = this.Definition.SimulationData.Split(';');

            // if no data is available in the configuration for this item
            if (dataStringArray.Length > 1)
                _timeInterval = Convert.ToInt32(dataStringArray[0]);
            else
                return;

            // Entries are trimmed before conversion, so spaces after the commas are allowed.
            string[] valueListArray = dataStringArray[1].Split(',');

            foreach (string item in valueListArray)
            {
                object convertedValue = null;
                // convert the simulation data into native data type
                LanguageNeutralConvertor.ConvertValueToNativeType(_DataItemDefinition.DataType, item.Trim(), out convertedValue);
                // Whatever the converter outputs is added to the list even when conversion fails,
                // so an entry can be null.
                _valueList.Add(convertedValue);
            }
        }
        #endregion
    }
}
