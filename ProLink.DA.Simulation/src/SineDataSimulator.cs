using System;
using ProLink.Core.Util;
using ProLink.Core;

namespace ProLink.DA.Simulation
{
    /// <summary>
    /// Sine data simulation object. 
    /// Generates data for a sine wave.
    /// </summary>
    public class SineDataSimulator : DataSimulatorBase, IDataSimulator
    {
        private double _value;
        private int _sinCounter;
        private const int Max = 30;
        private const int Min = 1;
        private int _incr = 1;

        /// <summary>
        /// Constructor
        /// </summary>
        public SineDataSimulator()
        {
        }

        /// <summary>
        /// Read the data item from device and update the underlying data source
        /// </summary>
        /// <returns></returns>
        public object Read()
        {
            // The counter moves between 1 and 30, so the angle stays between 0.075 and 2.25
            // radians. For example, counter 1 gives 50 + sin(0.075) * 30, which is about 52.2, and
            // counter 21 gives about 50.
            _value = (float)(50 + Math.Sin(_sinCounter * 0.075) * 30);

            // The direction flips at each end, so the wave runs back and forth over the same arc
            // instead of growing without limit.
            if (_sinCounter == Max)
            {
                _incr = -1;
            }

            if (_sinCounter == Min)
            {
                _incr = 1;
            }
            _sinCounter += _incr;

            return _value;
        }

        #region IDataSimulator Members

        /// <summary>
        /// Writes data on to the simulator object
        /// </summary>
        /// <param name="value"></param>
        public bool Write(object value)
        {
            Guard.ArgumentNotNull(value, "value");

            object ve;
            bool attempted = SystemLanguageConvertor.ConvertValueToNativeType(_DataItemDefinition.DataType, value, out ve);
            if (!attempted)
                return attempted;

            // A written value replaces the current value only until the next Read, which computes
            // a fresh one from the counter.
            _value = Convert.ToDouble(ve);
            return attempted;
        }


        public void OnDataChanged(string itemName, object value)
        {
            throw new System.NotImplementedException();
        }
        #endregion


        /// <summary>
        /// Perform simulation startup operations.
        /// </summary>
        public void Initialize()
        {
            InitializeDataItem();
        }

        /// <summary>
        /// Get the current value from the simulator.
        /// </summary>
        /// <returns></returns>
        public object GetValue()
        {
            return _value;
        }

    }
}
