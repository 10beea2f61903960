namespace ProLink.Core
{
    using System;
    using System.Collections;
    using System.Globalization;

    using NLog;

    /// <summary>
    /// Helper class used to compare two object and retun the comparisons result.
    /// </summary>
    public class ValueComparer
    {

        #region Fields

        private readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Holds the Data type of the value. This is used to convert to the source value to the object type and then comparison.
        /// </summary>
        private readonly string _DataType;

        /// <summary>
        /// Constructor to receive the data type
        /// </summary>
        /// <param name="dataType">Value where we need compare</param>
        public ValueComparer(string dataType)
        {
            _DataType = dataType;
        }

        #endregion

        #region Public API Functions

        /// <summary>
        /// Converts the source value to the configured data type.
        /// </summary>
        /// <param name="value">source value.</param>
        /// <returns>Value with the same data type of source.</returns>
        private object ConvertTo(object value)
        {
            object source = null;
            switch (_DataType)
            {
                case "Double":
                    // Doubles are rounded to 5 decimals, so 1.000004 and 1.0 compare equal.
                    source = Math.Round(Convert.ToDouble(value), 5);
                    break;
                case "Float":
                    {
                        float temp;
                        // Text that does not parse leaves null, which sorts lowest in the
                        // comparer.
                        if (!float.TryParse(value.ToString(), out temp))
                        {
                            break;
                        }

                        source = Math.Round( Convert.ToSingle(value), 5);
                    }

                    break;
                case "Byte":
                    source = Convert.ToByte(value);
                    break;
                case "UInt16":
                    {
                        ushort temp;
                        if (!ushort.TryParse(value.ToString(), out temp))
                        {
                            break;
                        }

                        // Only values that parse as ushort get here, and they are converted
                        // through a double.
                        source = Convert.ToUInt16(Math.Truncate(Convert.ToDouble(value)));
                    }

                    break;
                case "Int":
                    source = Convert.ToInt32(value);
                    break;
                case "Bool":
                    {
                        try
                        {
                            // "1" and "0" are taken as true and false before Convert.ToBoolean,
                            // which would reject them.
                            if (value.ToString() == "1" || value.ToString() == "0")
                            {
                                source = value.ToString() == "1";
                            }
                            else
                            {
                                source = Convert.ToBoolean(value);
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error("Exception Captured", ex);
                        }

                        break;
                    }

                default:
                    source = Convert.ToString(value);
                    break;
            }

            return source;
        }

        /// <summary>
        /// Compares two values of the configured data type.
        /// </summary>
        /// <param name="left">Object reference </param>
        /// <param name="right">Object reference</param>
        /// <returns>
        ///     - Zero : If left is checked with right, which returns they are same
        ///     - -1   : If left is not the same as right and left is greater than right
        ///     - +1   : If left is not the same as right and right is greater than left
        /// </returns>
        public int Comapre(object left, object right)
        {
            if (right == null && left == null)
            {
                return 0;
            }

            if (right != null && left == null)
            {
                return 1;
            }

            if (left != null && right == null)
            {
                return -1;
            }

            // Compare the float
            if (_DataType == "Float" || _DataType=="Real")
            {
                var leftFloatValue = Convert.ToSingle(left);
                var rightFloatValue = Convert.ToSingle(right);

                // float.Epsilon is the smallest positive float, so only exactly equal values count
                // as 0.
                if (Math.Abs(leftFloatValue - rightFloatValue) < float.Epsilon)
                {
                    return 0;
                }

                return 1;
            }
            else if (_DataType == "Dobule")
            {
                var leftDoubleValue = Convert.ToDouble(left);
                var rightDoubleValue = Convert.ToDouble(right);

                if (Math.Abs(leftDoubleValue - rightDoubleValue) < double.Epsilon)
                {
                    return 0;
                }

                return 1;
            }

            Comparer comparer = new Comparer(CultureInfo.CurrentCulture);
            // The arguments are swapped, so a larger left value gives a negative result, as the
            // summary above states.
            return comparer.Compare(ConvertTo(right), ConvertTo(left));
        }
        #endregion
    }
}
