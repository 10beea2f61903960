/*
 * Defines a named logged value that keeps its latest reading as text and, for numeric data,
 * running minimum, maximum and average with formatted text forms. Initialize reads the data type
 * from DataItemDef and sets the numeric and boolean flags, so it needs to run before SetValue. If
 * it never runs, every value is handled as plain text. Equality and hashing use only Name, and the
 * collection below keys its items by that same Name.
 */
using System;
using ProLink.Core;

namespace ProLink.Controls
{
    public class LogVariable
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public string Value { get; set; }
        public string Unit { get; set; }
        public DateTime Uppdated { get; set; }
        public DataItemDefinition DataItemDef { get; set; }

        private string modbus;
        public string Modbus
        {
            get { return modbus; }
            set { modbus = value; }
        }

        private string _MinValueText;
        public string MinValueText
        {
            get { return _MinValueText; }
        }
        private string _MaxValueText;
        public string MaxValueText
        {
            get { return _MaxValueText; }
        }
        private string _AvgValueText;
        public string AvgValueText
        {
            get { return _AvgValueText; }
        }

        private double _MinValue;
        public double MinValue
        {
            get { return _MinValue; }
            set
            {
                this._MinValue = value;
                // Each statistic setter refreshes its text form right away, but only when the data
                // is numeric; otherwise the text keeps its earlier value.
                ConvertValueToString(this._MinValue, ref _MinValueText);
            }
        }
        private double _MaxValue;
        public double MaxValue
        {
            get { return _MaxValue; }
            set
            {
                this._MaxValue = value;
                ConvertValueToString(this._MaxValue, ref _MaxValueText);
            }
        }
        private double _AvgValue;
        public double AvgValue
        {
            get { return _AvgValue; }
            set
            {
                this._AvgValue = value;
                ConvertValueToString(this._AvgValue, ref _AvgValueText);
            }
        }

        /// <summary>
        /// Sets only Value and leaves the statistics alone; a null value leaves Value unchanged.
        /// </summary>
        public void SetSlotValue(object value)
        {
            if (value != null)
            {
                Value = value.ToString();
            }

        }

        /// <summary>
        /// set object value & update MIN, MAX, Average if value is number
        /// </summary>
        /// <param name="value"></param>
        /// <param name="numberOfUpdate">if > 0 then calculator average else ignore it</param>
        public void SetValue(object value, uint numberOfUpdate)
        {
            // Boolean data is stored as "1" when the text is "true" in any case, and "0" for
            // anything else.
            if (_BooleanData)
            {
                Value = ((value.ToString().ToLower() == "true") ? "1" : "0");
            }
            else
            {
                Value = value.ToString();
            }

            if (_ConvertableData)
            {
                double dbValue = Convert.ToDouble(value);
                // The first update sets both bounds to the reading, so zeros left over from Reset
                // or construction are not used as bounds.
                if (numberOfUpdate == 1) // if first 
                {
                    MinValue = MaxValue = dbValue;
                }
                else
                {
                    if (dbValue != MinValue)
                        MinValue = (dbValue < MinValue) ? dbValue : MinValue;
                    if (dbValue != MaxValue)
                        MaxValue = (dbValue > MaxValue) ? dbValue : MaxValue;
                }


                // Running mean: with an average of 4 after 2 updates and a third value of 10, the
                // result is (4*2+10)/3 = 6. A count of 0 keeps the average unchanged.
                if (numberOfUpdate > 0)
                    AvgValue = ((AvgValue * (numberOfUpdate - 1)) + dbValue) / numberOfUpdate;

            }
        }

        readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Uses up to five decimals, so 3.14159265 gives "3.14159". If the default text has an
        /// exponent, it uses scientific form, so 1.5E-07 gives "1.50000E-007".
        /// </summary>
        private void ConvertValueToString(double value, ref string outValue)
        {
            if (_ConvertableData)
            {
                try
                {
                    if (value.ToString().IndexOf("e", StringComparison.InvariantCultureIgnoreCase) == -1)
                    {
                        outValue = value.ToString("0.#####");
                    }
                    else
                    {
                        outValue = value.ToString("E5");
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Exception Captured", ex);
                }
            }
        }

        private bool _ConvertableData;
        private bool _BooleanData;
        /// <summary>
        /// A string type, or a null DataItemDef, keeps the value as text only. Bool sets the
        /// boolean flag. Any other type is treated as numeric.
        /// </summary>
        public void Initialize()
        {
            if (DataItemDef != null)
            {
                switch (DataItemDef.DataType.ToLower())
                {
                    case "string":
                        _ConvertableData = false;
                        break;
                    case "bool":
                        _ConvertableData = false;
                        _BooleanData = true;
                        break;
                    default:
                        _ConvertableData = true;
                        break;
                }
            }
        }

        public LogVariable()
        {

        }

        public LogVariable(string name)
        {
            this.Name = name;
        }

        /// <summary>
        /// Two variables are equal when their Names match, whatever their values.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            else
            {
                if (obj is LogVariable)
                {
                    if ((obj as LogVariable).Name == this.Name)
                        return true;
                }
                return false;
            }
        }

        public override int GetHashCode()
        {
            return (this.Name == null) ? 0 : this.Name.GetHashCode();
        }

        /// <summary>
        /// Statistics are cleared through their setters, so numeric variables also get their text
        /// reset to "0".
        /// </summary>
        public void Reset()
        {
            this.Value = null;
            this.Unit = null;
            this.MinValue = 0;
            this.MaxValue = 0;
            this.AvgValue = 0;
        }
    }

    /// <summary>
    /// Items are looked up by Name, and adding a second item with the same Name throws
    /// ArgumentException.
    /// </summary>
    public class LogVariableCollection : System.Collections.ObjectModel.KeyedCollection<string, LogVariable>
    {
        protected override string GetKeyForItem(LogVariable item)
        {
            return item.Name;
        }
    }
}
