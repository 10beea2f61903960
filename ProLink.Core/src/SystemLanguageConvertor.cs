/*
 * Converts raw data values to the .NET type named by a data type string, parsing text with the
 * current culture so separators follow the machine's regional settings. It matches the
 * invariant-culture converter case for case, except that float and double text containing a comma
 * is parsed instead of being passed through.
 */
using System;
using NLog;

namespace ProLink.Core
{
    public static class SystemLanguageConvertor
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public static bool ConvertValueToNativeType(DataItemDefinition itemDefinition, object sourceData, out object value)
        {
            return ConvertValueToNativeType(itemDefinition.DataType, sourceData, out value);

        }

        /// <summary>
        /// value starts as sourceData, so an unknown type name or a thrown conversion hands back
        /// the input; only an exception makes the result false.
        /// </summary>
        public static bool ConvertValueToNativeType(string dataType, object sourceData, out object value)
        {
            bool success = true;

            // Assume the worst
            value = sourceData;

            try
            {
                switch (dataType.ToLower())
                {
                    case "bool":
                        // The strings 1 and 0 map to true and false; any other text goes to
                        // Convert.ToBoolean.
                        if (sourceData.ToString() == "1")
                            value = true;
                        else if (sourceData.ToString() == "0")
                            value = false;
                        else
                            value = Convert.ToBoolean(sourceData);
                        break;
                    case "byte":
                        value = Convert.ToByte(sourceData);
                        break;
                    case "int32":
                        value = Convert.ToInt32(sourceData);
                        break;
                    case "int":
                        value = Convert.ToInt32(sourceData);
                        break;
                    case "float":
                        // Parsing follows the current culture: "1,5" reads as one and a half where
                        // the comma is the decimal mark.
                        value = Convert.ToSingle(sourceData);
                        break;
                    case "uint32":
                        value = Convert.ToUInt32(sourceData);
                        break;
                    case "int16":
                        value = Convert.ToInt16(sourceData);
                        break;
                    case "uint16":
                        value = Convert.ToUInt16(sourceData);
                        break;
                    case "string":
                        // Convert.ToString also uses the current culture, so a numeric input of
                        // 1.5 becomes "1,5" under a comma-decimal culture.
                        value = Convert.ToString(sourceData);
                        break;
                    case "double":
                        value = Convert.ToDouble(sourceData);
                        break;
                    case "int64":
                        value = Convert.ToInt64(sourceData);
                        break;
                    case "uint64":
                        value = Convert.ToUInt64(sourceData);
                        break;
                    case "datetime":
                        value = sourceData;
                        break;
                    case "uint24":
                        // Only the low 24 bits survive, so 0x01000005 becomes 5.
                        uint uva = Convert.ToUInt32(sourceData);
                        value = Convert.ToUInt32(uva & 0x00FFFFFF);
                        break;
                    case "int24":
                        // The mask clears the sign bits: -2 becomes 0xFFFFFE, that is 16777214.
                        int iva = Convert.ToInt32(sourceData);
                        value = Convert.ToInt32(iva & 0x00FFFFFF);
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


    }
}
