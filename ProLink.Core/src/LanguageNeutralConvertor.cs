/*
 * Converts raw data values to the .NET type named by a data type string. Text is parsed with the
 * invariant culture, so a period is the decimal mark regardless of machine settings. The
 * definition-based overload forwards the definition's DataType to the string-based one, which
 * returns false only when a conversion throws. ConvertValueToSystemLocale goes the other way for
 * numbers, turning a value into text formatted for the current culture.
 */
using System;
using System.Globalization;
using System.Linq;
using NLog;

namespace ProLink.Core
{
    public static class LanguageNeutralConvertor
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        private static  CultureInfo _CultureInfo = CultureInfo.InvariantCulture;

        public static bool ConvertValueToNativeType(DataItemDefinition itemDefinition, object sourceData, out object value)
        {
            return ConvertValueToNativeType(itemDefinition.DataType, sourceData, out value);

        }

        /// <summary>
        /// The out value starts as the input, so an unsupported type or a failed conversion leaves
        /// the caller holding sourceData unchanged. An unknown type name is logged but still
        /// returns true. A null dataType throws inside the try and returns false.
        /// </summary>
        public static bool ConvertValueToNativeType(string dataType, object sourceData, out object value)
        {
            bool success = true;

            // Assume the worst
            value = sourceData;

            try
            {
                // Type names are matched ignoring case, so Int32 and INT32 reach the same branch.
                switch (dataType.ToLower())
                {
                    case "bool":
                        // The strings 1 and 0 are accepted first; for other text,
                        // Convert.ToBoolean accepts only True or False, ignoring case.
                        if (sourceData.ToString() == "1")
                            value = true;
                        else if (sourceData.ToString() == "0")
                            value = false;
                        else
                            value = Convert.ToBoolean(sourceData, _CultureInfo);
                        break;
                    case "byte":
                        value = Convert.ToByte(sourceData, _CultureInfo);
                        break;
                    case "int32":
                        value = Convert.ToInt32(sourceData, _CultureInfo);
                        break;
                    case "int":
                        value = Convert.ToInt32(sourceData, _CultureInfo);
                        break;
                    case "float":
                        // Text containing a comma is not parsed, so "1,5" comes back as the
                        // original string with success still true.
                        if (!sourceData.ToString().Contains(','))
                            value = Convert.ToSingle(sourceData, _CultureInfo);
                        break;
                    case "uint32":
                        value = Convert.ToUInt32(sourceData, _CultureInfo);
                        break;
                    case "int16":
                        value = Convert.ToInt16(sourceData, _CultureInfo);
                        break;
                    case "uint16":
                        value = Convert.ToUInt16(sourceData, _CultureInfo);
                        break;
                    case "string":
                        value = Convert.ToString(sourceData, _CultureInfo);
                        break;
                    case "double":
                        if (!sourceData.ToString().Contains(','))
                            value = Convert.ToDouble(sourceData, _CultureInfo);
                        break;
                    case "int64":
                        value = Convert.ToInt64(sourceData, _CultureInfo);
                        break;
                    case "uint64":
                        value = Convert.ToUInt64(sourceData, _CultureInfo);
                        break;
                    case "datetime":
                        value = sourceData;
                        break;
                    case "uint24":
                        // Only the low 24 bits survive: a source of 0x12345678 yields 0x345678.
                        uint uva = Convert.ToUInt32(sourceData, _CultureInfo);
                        value = Convert.ToUInt32(uva & 0x00FFFFFF, _CultureInfo);
                        break;
                    case "int24":
                        // Masking drops the sign: -1 becomes 0xFFFFFF, that is 16777215.
                        int iva = Convert.ToInt32(sourceData, _CultureInfo);
                        value = Convert.ToInt32(iva & 0x00FFFFFF, _CultureInfo);
                        break;
                    default:
                        log.Error(string.Format("Data type {0} not supported to convert the data", dataType));
                        break;
                }
            }
            catch (Exception x)
            {
                success = false;
                log.Error(string.Format("Exception occurred while converting data, type = {0}", dataType), x);
            }

            return success;
        }

        public static object ConvertValueToSystemLocale(object value)
        {
            if (value != null)
            {
                try
                {
                   // Formats the value as invariant text, parses that back as a double, then calls
                   // ToString with the current culture, so 1.5 comes out as "1,5" under a
                   // comma-decimal culture. The result is a string on success, and the original
                   // object when the value is null or not numeric.
                   value =Convert.ToDouble(Convert.ToString(value,_CultureInfo), _CultureInfo).ToString();
                }
                catch (Exception x)
                {

                    log.Error(string.Format("Exception occurred while converting data {0}", value), x);
                    return value;
                }

                return value;
            }

            return value;
        }



    }
}
