using IValueFormatter = ProLink.Core.IValueFormatter;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using System;
using System.Globalization;
using System.Windows.Data;

namespace ProLink.Controls
{
    /// <summary>
    /// The DataValueConverter is used to format a string.
    /// </summary>
    public class DataValueConveter : IValueConverter
    {
        /// <summary>
        /// Ordinary logger field; failures in Convert are logged instead of being thrown into the
        /// binding engine.
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        
        /// <summary>
        /// Initializes a new instance of the <see cref="DataValueConveter"/> class.
        /// </summary>
        public DataValueConveter()
        {
        }

        /// <summary>
        /// Gets or sets the data item.
        /// </summary>
        /// <value>The data item.</value>
        public DataItem DataItem
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the device widget.
        /// </summary>
        /// <value>The device widget.</value>
        public IDeviceWidget DeviceWidget
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the control.
        /// </summary>
        /// <value>The control.</value>
        public IProLinkControl Control
        {
            get;
            set;
        }

        /// <summary>
        /// Formats the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The formatted UI string.</returns>
        public string Format(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            return value.ToString();
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
        }
        
        /// <summary>
        /// Converts the specified value.
        /// </summary>
        /// <param name="value">The object value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>Maps control value to UI value (string).</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
               
                if (targetType == typeof(string))
                {
                    if (value != null)
                    {
                        string formatterDef = "";
                        if (DataItem != null)
                        {
                            // A value the user is editing is shown raw, so formatting does not
                            // rewrite text while it is being typed.
                            if (DataItem.IsHot)
                            {
                                return value.ToString();
                            }
                        }


                        // Formatter choice: the control's formatter, then the data item's
                        // formatter, then the data item's data type name. A blank result means
                        // plain ToString.
                        if (Control != null && Control.Definition != null && !string.IsNullOrWhiteSpace(Control.Definition.Formatter))
                        {
                            formatterDef = Control.Definition.Formatter;
                        }
                        else if (DataItem != null && DataItem.Definition != null && !string.IsNullOrWhiteSpace(DataItem.Definition.Formatter))
                        {
                            formatterDef = DataItem.Definition.Formatter;
                        }
                        else if (DataItem != null && DataItem.Definition != null && !string.IsNullOrWhiteSpace(DataItem.Definition.DataType))
                        {
                            formatterDef = DataItem.Definition.DataType;
                        }

                        string format = "";
                        // The format string falls back the same way, control first, then data
                        // item; if neither is set it stays empty.
                        if (Control != null && Control.Definition != null && !string.IsNullOrWhiteSpace(Control.Definition.FormatString))
                        {
                            format =  Control.Definition.FormatString;
                        }
                        else if (DataItem != null && DataItem.Definition != null && !string.IsNullOrWhiteSpace(DataItem.Definition.FormatString))
                        {
                        	format = DataItem.Definition.FormatString;
                        }

                        if (!string.IsNullOrWhiteSpace(formatterDef))
                        {
                            IValueFormatter formatter = this.DeviceWidget.Device.GetFormatter(formatterDef);
                            if (formatter != null)
                            {
                                // This formatter gets a value computed from two device values
                                // instead of the bound value; DataItem and its Definition must be
                                // set.
                                if (formatter.Definition.Name == "RectangulartoPolarConverter")
                                {
                                    return formatter.Format(UpdateMagnitudePhase(DataItem, DataItem.Definition.IsReal), format);
                                }
                                else
                                {
                                    return formatter.Format(value, format);
                                }
                            }
                        }

                        return value.ToString();
                    }

                    // A null value shows as an empty string when the target is a string.
                    return string.Empty;
                }
                else
                {
                    return value;
                }

            }
            catch (Exception e)
            {
                log.Error("Exception Captured",  e);
            }

            // Reached only after an exception, so the raw value is handed to the binding.
            return value;
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>Returns <c>value</c></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        /// <summary>
        /// Updates the magnitude phase.
        /// </summary>
        /// <param name="_item">The _item.</param>
        /// <param name="isReal">if set to <c>true</c> [is real].</param>
        /// <returns>System.Nullable{System.Double}.</returns>
        private double UpdateMagnitudePhase(DataItem _item, bool isReal)
        {
            // BindedElement names the partner value read from the device: the imaginary part when
            // isReal is set, otherwise the real part.
            float otherItem = DeviceWidget.Device.ReadValue<float>(_item.Definition.BindedElement);
            double Item = System.Convert.ToDouble(_item.Value);
            double OtherItem = System.Convert.ToDouble(otherItem);
            double pow1 = Math.Pow(System.Convert.ToDouble(_item.Value), 2);
            double pow2 = Math.Pow(System.Convert.ToDouble(otherItem), 2);

            if (isReal)
            {
                // Magnitude: for 3 and 4 gives sqrt(9 + 16) = 5.
                return Math.Sqrt(pow1 + pow2);
            }
            else
            {
                // Phase in degrees as Atan2(this item, other item); for 1 and 1 gives 45.
                return Math.Atan2(Item, OtherItem) * (180 / Math.PI);
            }
        }
    }
}
