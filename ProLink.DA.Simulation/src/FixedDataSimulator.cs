using System;
using NLog;
using ProLink.Core;
using ProLink.Core.Util;
using System.Linq;


namespace ProLink.DA.Simulation
{
    /// <summary>
    ///     This simulator always returns fixed data value to a client.
    /// </summary>
    public class FixedDataSimulator : DataSimulatorBase, IDataSimulator, IDisposable
    {
        #region Fields

        private static readonly Logger log = LogManager.GetCurrentClassLogger(); 
        private object _value;

        #endregion Fields

        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="FixedDataSimulator" /> class.
        /// </summary>
        public FixedDataSimulator()
        {

        }

        #endregion Constructors

        /// <summary>
        ///     Gets the value for this data item.
        /// </summary>
        /// <returns></returns>
        public object Read()
        {
            return _value;
        }

        /// <summary>
        ///     Sets the value of the data item.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public bool Write(object value)
        {
            // Null is refused before conversion. A value that fails conversion leaves the stored
            // value unchanged and returns false.
            Guard.ArgumentNotNull(value, "value");
            object convertedValue = null;
            if (SystemLanguageConvertor.ConvertValueToNativeType(_DataItemDefinition.DataType, value, out convertedValue))
            {
                _value = convertedValue;
                return true;
            }
            return false;
        }
        #region IDataSimulator Members

        /// <summary>
        /// Called when data changed.
        /// </summary>
        /// <param name="itemName">Name of the item.</param>
        /// <param name="value">The value.</param>
        public void OnDataChanged(string itemName, object value)
        {
            throw new NotImplementedException();
        }

        #endregion
        #region Initialize

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            InitializeDataItem();
            bool isValueValid = false;
            // With no matching data item definition, the value stays null.
            if(_DataItemDefinition == null)
            {
                return;
            }
            // The configured text is converted with the language-neutral convertor, while Write
            // uses the system-language one.
            LanguageNeutralConvertor.ConvertValueToNativeType(_DataItemDefinition.DataType, Definition.SimulationData, out _value);
            //We are not sure if it was an enum type and value is present 
            if (_DataItemDefinition.TypeOf == "EnumDataItem")
            {
                try
                {
                    var enumElement = _DataItemDefinition.GetElement("Enum") as ProLink.Core.PropertyDefinition;
                    if (enumElement != null)
                    {
                        var enumerationDefinition =
                            DataSource.DeviceConfiguration.GetSection("enumerationSection").GetElement(
                                enumElement.Value) as EnumerationDefinition;
                        if (enumerationDefinition != null)
                        {
                            foreach (var enumitem in
                                enumerationDefinition.Children.OfType<ProLink.Core.EnumItemDefinition>())
                            {
                                // The comparison ignores case. A value that matches an enum item
                                // keeps the converted value from above.
                                if (enumitem.Value.ToLower() == Definition.SimulationData.ToLower())
                                {
                                    isValueValid = true;
                                    break;
                                }
                            }
                            // This fallback takes the first enum child, but only when isValueValid
                            // is false.
                            if (!isValueValid)
                            {
                                var enumItem =
                                    enumerationDefinition.Children[0] as ProLink.Core.EnumItemDefinition;
                                LanguageNeutralConvertor.ConvertValueToNativeType(_DataItemDefinition.DataType, enumItem.Value, out _value);
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Enum lookup errors are logged and leave the converted value in place.
                    log.Error("Couldnt able to set alternate value in simulation",ex);
                }
            }
        }

        /// <summary>
        /// Gets the current value.
        /// </summary>
        public object GetValue()
        {
            return _value;
        }

        #endregion
    }
}
