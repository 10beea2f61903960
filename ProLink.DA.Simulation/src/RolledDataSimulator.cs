namespace ProLink.DA.Simulation
{
    using System;
    using System.Collections.Generic;

    using ProLink.Core;
    using ProLink.Core.Util;

    /// <summary>
    ///     This simulator returns the values of a known set of data values in turn.
    /// </summary>
    public class RolledDataSimulator : DataSimulatorBase, IDataSimulator, IDisposable
    {
        #region Fields

        /// <summary>
        ///     List of values used by this simulator.
        /// </summary>
        private readonly List<object> _valueList = new List<object>();

        /// <summary>
        ///     Current index into the list of values.
        /// </summary>
        private int _index = -1;

        #endregion Fields

        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="RolledDataSimulator" /> class.
        /// </summary>
        public RolledDataSimulator()
        {
            
        }

        #endregion Constructors

        #region Communication

        /// <summary>
        ///     Returns a data value from the simulators list of values.
        /// </summary>
        /// <returns></returns>
        public object Read()
        {
            // An empty list reads as null and does not move the index.
            if (_valueList.Count == 0)
                return null;
            // The index moves forward before each read and wraps around. For example, with values
            // a,b,c, the reads return a, b, c, a.
            _index++;
            if (_index >= _valueList.Count)
            {
                _index = 0;
            }
            
            return _valueList[_index];
        }

        /// <summary>
        ///     Adds a new value to the list of values.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public bool Write(object value)
        {
            Guard.ArgumentNotNull(value, "value");
            object writeValue = null;
            bool writestatus = SystemLanguageConvertor.ConvertValueToNativeType(_DataItemDefinition.DataType, value,
                                                                      out writeValue);

            if (writestatus)
            {
                // Written values are appended to the rotation rather than replacing it.
                _valueList.Add(writeValue);

            }
            return writestatus;
        }

        #region IDataSimulator Members

        /// <summary>
        /// Called when [data changed].
        /// </summary>
        /// <param name="itemName">Name of the item.</param>
        /// <param name="value">The value.</param>
        public void OnDataChanged(string itemName, object value)
        {
            throw new NotImplementedException();
        }
        #endregion
        /// <summary>
        /// Gets the current value.
        /// </summary>
        public object GetValue()
        {
            // This throws before the first Read, because the index starts at -1.
            return  _valueList[_index];
        }

        #endregion

        #region Initialize

        /// <summary>
        /// Initializes the simulator. Adds all data values to the list of simulator values.
        /// </summary>
        public void Initialize()
        {
            InitializeDataItem();
            
            // SimulationData is a comma-separated list, and each entry is trimmed. An entry that
            // fails conversion is still added with the value the convertor gave back.
            foreach (string data in Definition.SimulationData.Split(','))
            {
                object writeValue = null;
                LanguageNeutralConvertor.ConvertValueToNativeType(_DataItemDefinition.DataType, data.Trim(),
                                                                        out writeValue);

                _valueList.Add(writeValue);
            }
            
        }

        #endregion
    }
}
