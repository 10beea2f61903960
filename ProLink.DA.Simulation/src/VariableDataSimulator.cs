using System;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Util;
using ProLink.Core.Configuration;
using NLog;

namespace ProLink.DA.Simulation
{
    /// <summary>
    /// Variable data simulator. Holds the value last written or configured.
    /// </summary>
    public class VariableDataSimulator : DataSimulatorBase, IDataSimulator
    {
        private object _value = 0.0;

        /// <summary>
        /// Constructor
        /// </summary>
        public VariableDataSimulator()
        {
        }

        /// <summary>
        /// Read the data item from device and update the underlying data source
        /// </summary>
        /// <returns></returns>
        public object Read()
        {
            return _value;
        }

        #region IDataSimulator Members

        /// <summary>
        /// Writes data to the simulator object
        /// </summary>
        /// <param name="value"></param>
        public bool Write(object value)
        {
            Guard.ArgumentNotNull(value, "value");

            object ve;

            // If we do not have a data type to convert too or the value is null set the value direct.
            if (_DataItemDefinition == null || _DataItemDefinition.DataType == null || value == null )
            {
                _value = value;
                return true;
            }

            bool attempted = SystemLanguageConvertor.ConvertValueToNativeType(_DataItemDefinition.DataType, value, out ve);
            if (!attempted)
                return false;

            _value = ve;
            return true;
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

            if (_DataItemDefinition == null)
                return;

            // Use the language neutral converter as the values are stored as XML values.
            // For enums, they can be of any language, so the ToString of it may not be the same.
            // So language neutral convertor will give us the closest enum value defined in configuration.
            LanguageNeutralConvertor.ConvertValueToNativeType(_DataItemDefinition.DataType, Definition.SimulationData, out _value);

            bool found = false;

            // For enum items, a configured value that is not among the enumeration's items is
            // replaced by the first item. The comparison ignores case.
            if (_DataItemDefinition.TypeOf == "EnumDataItem")
            {
                // Now let us check whether the value is among the Valid Enum Values
                try
                {
                    PropertyDefinition p = _DataItemDefinition.GetElement("Enum") as PropertyDefinition;

                    if (p != null)
                    {
                        EnumerationDefinition e =
                            DataSource.DeviceConfiguration.GetSection("enumerationSection").GetElement(p.Value) as
                            EnumerationDefinition;

                        if (e != null)
                        {
                            foreach (var definition in e.Children.OfType<EnumItemDefinition>())
                            {
                                if (definition.Value.ToLower() == Definition.SimulationData.ToLower())
                                {
                                    found = true;
                                    break;
                                }

                            }

                            if (!found)
                            {
                                // If the value is not found, let us take the first value in the enumeration list
                                var d = e.Children[0] as EnumItemDefinition;
                                // The fallback is stored as a lower-case string, not as a
                                // converted enum value. Any failure in the lookup is caught and
                                // only logged, leaving the converted value in place.
                                _value = d.Value.ToLower();
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    log.Error("Couldnt able to set alternate value in simulation", exception);
                }
            }

        }

        /// <summary>
        /// Get the current value from the simulator.
        /// </summary>
        /// <returns></returns>
        public object GetValue()
        {
            return _value;
        }

        protected override void Dispose(bool disposing)
        {
            // The simulator releases the item definition it obtained and clears the field, so a
            // second dispose does nothing.
            if (disposing && _DataItemDefinition != null)
            {
                _DataItemDefinition.Dispose();
                _DataItemDefinition = null;
            }
            base.Dispose(disposing);
        }

        private static readonly Logger log = LogManager.GetCurrentClassLogger();
    }
}
