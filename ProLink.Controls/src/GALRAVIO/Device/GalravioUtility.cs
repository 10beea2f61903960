/*
 * Converts measured process values between unit codes, grouped by quantity: temperature, density,
 * mass flow, pressure, volume flow and time. One path uses switch-based converters that cast an
 * int code to Device.Unit_Code, then multiply by a fixed factor or apply a formula toward one
 * fixed unit, and throw NotImplementedException for codes they do not list. Dispatchers pick among
 * those converters from a code range, or from a pair of time unit and base unit, and return 0 when
 * a pair is not listed. A second path keeps a string-keyed map of per-quantity tables, filled once
 * by the static constructor. ConvertToCommon reads a factor and method from that map to move a
 * value into or out of a table's internal unit, and passes unknown tables or codes through
 * unchanged. That map is the only shared state, and it is written only during type initialization.
 */
using System;
using System.Collections.Generic;
using ProLink.Controls;

namespace GALRAVIO.Device
{
    /// <summary>
    /// Every member is static, so an instance holds no state of its own. The switch converters
    /// depend only on their arguments, and the table path depends only on UnitConversionTables.
    /// </summary>
    public class GalravioUtility
    {
        /// <summary>
        /// Maps a table name to a map from unit code to its factor and conversion method. It is
        /// filled once by the static constructor and only read afterwards.
        /// </summary>
        private static Dictionary<string, Dictionary<int, Tuple<float, UnitConversionMethod>>> UnitConversionTables = new Dictionary<string, Dictionary<int, Tuple<float, UnitConversionMethod>>>();
        /// <summary>
        /// Builds the tables before first use, so ConvertToCommon never sees an empty map.
        /// </summary>
        static GalravioUtility()
        {
            // The runtime runs this static constructor once, before the first access to any static
            // member. If InitalizeUnitTables throws, for instance on a duplicate key, every later
            // use of the class fails with TypeInitializationException. That includes the switch
            // converters, which never touch the tables.
            InitalizeUnitTables();
        }
        #region Convert Temperature
        /// <summary>
        /// Converts a temperature in the given unit to Celsius; an unlisted code throws
        /// NotImplementedException.
        /// </summary>
        public static double ConvertTemp2Celsius(double sfpValue, int nUnitsCode)
        {
            // The starting value of 0.0 is never returned, because each listed case assigns result
            // and every other code throws.
            double result = 0.0;
            // Casting an int to an enum does not validate it, so any integer is accepted here. A
            // value with no matching case, whether or not it is a named member, reaches the
            // default branch.
            switch ((Device.Unit_Code)nUnitsCode)
            {
                case Unit_Code.TU_CELSIUS:
                    // Celsius needs no change and comes back exactly as given.
                    result = sfpValue;
                    break;
                case Unit_Code.TU_FAHRENHEIT:
                    // The float literals widen to double, so constants such as 1.8f carry float
                    // rounding into the double result.
                    result = (sfpValue - 32) / 1.8f;
                    break;
                case Unit_Code.TU_KELVIN:
                    // Kelvin to Celsius subtracts 273.15, so 373.15 gives about 100. The float
                    // constant widens to roughly 273.14999, so the result differs from 100 only in
                    // the far decimal places.
                    result = sfpValue - 273.15f;
                    break;
                case Unit_Code.TU_RANKINE:
                    // Rankine minus 459.69 gives Fahrenheit, which is then taken to Celsius, e.g.
                    // 671.69 becomes 212 and then 100.
                    result = ((sfpValue - 459.69f) - 32) / 1.8f;
                    break;
                default:
                    // Every code other than the four temperature units ends here, so callers must
                    // pass a temperature code or catch NotImplementedException.
                    throw new System.NotImplementedException();
            }
            return result;
        }
        /// <summary>
        /// Converts a temperature in the given unit to Fahrenheit; an unlisted code throws.
        /// </summary>
        public static double ConvertTemp2Fahrenheit(double sfpValue, int nUnitsCode)
        {
            double result = 0.0;
            switch ((Device.Unit_Code)nUnitsCode)
            {
                case Unit_Code.TU_CELSIUS:
                    // Celsius to Fahrenheit multiplies by 1.8 and adds 32, so 100 gives about 212
                    // and -40 gives about -40.
                    result = sfpValue * 1.8f + 32;
                    break;
                case Unit_Code.TU_FAHRENHEIT:
                    result = sfpValue;
                    break;
                case Unit_Code.TU_KELVIN:
                    // Kelvin is first taken to Celsius by subtracting 273.15 and then scaled as in
                    // the Celsius case. So 373.15 gives about 212, and 273.15 gives about 32.
                    result = (sfpValue - 273.15f) * 1.8f + 32;
                    break;
                case Unit_Code.TU_RANKINE:
                    // Rankine minus 459.69 gives Fahrenheit, e.g. 671.69 becomes 212.
                    result = sfpValue - 459.69f;
                    break;
                default:
                    // The same four temperature codes as in ConvertTemp2Celsius are accepted, and
                    // anything else throws before a value is produced.
                    throw new System.NotImplementedException();
            }
            return result;
        }
        /// <summary>
        /// Converts a Fahrenheit value into the target unit; 0.5555 stands for 1/1.8, so results
        /// carry that rounding.
        /// </summary>
        public static double ConvertFahrenheit2Temp(double sfpValue, int nUnitsCode)
        {
            double result = 0.0;
            switch ((Device.Unit_Code)nUnitsCode)
            {
                case Unit_Code.TU_CELSIUS:
                    // Fahrenheit to Celsius subtracts 32 and then multiplies by 0.5555. So 212
                    // gives 180 × 0.5555 = 99.99 rather than 100, and 32 gives exactly 0.
                    result = (sfpValue - 32) * 0.5555f;
                    break;
                case Unit_Code.TU_FAHRENHEIT:
                    result = sfpValue;
                    break;
                case Unit_Code.TU_KELVIN:
                    // 255.3722 is 32 times 0.5555 taken away from 273.15, so 212 becomes about
                    // 373.14.
                    result = sfpValue * 0.5555f + 255.3722f;
                    break;
                case Unit_Code.TU_RANKINE:
                    // Rankine is Fahrenheit plus 459.69, so 212 gives 671.69, which
                    // ConvertTemp2Fahrenheit takes back to 212.
                    result = sfpValue + 459.69f;
                    break;
                default:
                    // A code outside the four temperature units throws here, so the by-value
                    // assignment and the return below are never reached for it.
                    throw new System.NotImplementedException();
            }
            // The parameter is passed by value, so this assignment does not reach the caller.
            sfpValue = result;
            return sfpValue;
        }
        #endregion
        #region Convert Density
        /// <summary>
        /// Converts a density in g/cm3 into the target unit; an unlisted code throws.
        /// </summary>
        public static double ConvertGPerCC2Density(double sfpValue, int nUnitsCode)
        {
            double result = 0.0;
            // Each case scales a value in g/cm3 into the unit named by the code. Codes outside the
            // density group reach the default branch and throw.
            switch ((Device.Unit_Code)nUnitsCode)
            {
                case Unit_Code.DU_SG:
                    // Specific gravity is the g/cm3 value times 1.00099, so 0.85 gives about
                    // 0.8508.
                    result = sfpValue * 1.00099f;
                    break;
                case Unit_Code.DU_GRAMS_PER_CUCENTIMETER:
                    result = sfpValue;
                    break;
                case Unit_Code.DU_KG_PER_CUMETER:
                    // One g/cm3 is 1000 kg/m3, so 0.85 gives 850.
                    result = sfpValue * 1000.0;
                    break;
                case Unit_Code.DU_POUNDS_PER_USGAL:
                    // One g/cm3 gives 8.3454 pounds per US gallon, so 0.85 gives about 7.094.
                    result = sfpValue * 8.3454f;
                    break;
                case Unit_Code.DU_POUNDS_PER_CUFT:
                    result = sfpValue * 62.42796f;
                    break;
                case Unit_Code.DU_GRAMS_PER_MILLILITER:
                    // Grams per millilitre and kilograms per litre are numerically equal to g/cm3,
                    // so these cases multiply by 1 and the value is unchanged.
                    result = sfpValue * 1.0;
                    break;
                case Unit_Code.DU_KG_PER_LITER:
                    result = sfpValue * 1.0;
                    break;
                case Unit_Code.DU_GRAMS_PER_LITER:
                    // Grams per litre is numerically the same as kilograms per cubic metre, so
                    // this case uses the same factor of 1000.
                    result = sfpValue * 1000.0;
                    break;
                case Unit_Code.DU_POUNDS_PER_CUINCH:
                    result = sfpValue * 0.03613f;
                    break;
                case Unit_Code.DU_SHORT_TONS_PER_CUYD:
                    result = sfpValue * 0.84278f;
                    break;
                case Unit_Code.DU_DEGRESS_API:
                    // A zero density would divide by zero, so the result stays 0 for that input.
                    if (sfpValue != 0)
                    {
                        // API gravity is 141.3602 divided by the density, minus 131.5. So 0.85
                        // gives about 166.31 − 131.5 = 34.81.
                        result = 141.3602f / sfpValue - 131.5;
                    }
                    break;
                default:
                    // Only the density codes listed above are handled; any other code throws here.
                    throw new System.NotImplementedException();
            }
            return result;
        }
        /// <summary>
        /// Converts a density in the given unit to kg/m3; an unlisted code throws.
        /// </summary>
        public static double ConvertDensity2KgPerM3(double sfpValue, int nUnitsCode)
        {
            double result = 0.0;
            // Each case scales a value in the code's unit up to kg/m3. This is the converter
            // ConvertToUnit calls for codes 90 to 104.
            switch ((Device.Unit_Code)nUnitsCode)
            {
                case Unit_Code.DU_SG:
                    // Specific gravity times 999.012, so 0.85 gives about 849.16 kg/m3.
                    result = sfpValue * 999.012f;
                    break;
                case Unit_Code.DU_GRAMS_PER_CUCENTIMETER:
                    // g/cm3, g/mL and kg/L each multiply by 1000 here, so 0.85 in any of them
                    // gives 850 kg/m3.
                    result = sfpValue * 1000.0;
                    break;
                case Unit_Code.DU_KG_PER_CUMETER:
                    result = sfpValue;
                    break;
                case Unit_Code.DU_POUNDS_PER_USGAL:
                    // One pound per US gallon gives about 119.83 kg/m3.
                    result = sfpValue * 119.82643f;
                    break;
                case Unit_Code.DU_POUNDS_PER_CUFT:
                    result = sfpValue * 16.018463f;
                    break;
                case Unit_Code.DU_GRAMS_PER_MILLILITER:
                    result = sfpValue * 1000.0;
                    break;
                case Unit_Code.DU_KG_PER_LITER:
                    result = sfpValue * 1000.0;
                    break;
                case Unit_Code.DU_GRAMS_PER_LITER:
                    // Grams per litre is already numerically kg/m3, so the value passes through
                    // unchanged.
                    result = sfpValue * 1.0;
                    break;
                case Unit_Code.DU_POUNDS_PER_CUINCH:
                    // One pound per cubic inch gives about 27680 kg/m3.
                    result = sfpValue * 27679.905f;
                    break;
                case Unit_Code.DU_SHORT_TONS_PER_CUYD:
                    // One short ton per cubic yard gives about 1186.55 kg/m3.
                    result = sfpValue * 1186.552856f;
                    break;
                case Unit_Code.DU_DEGRESS_API:
                    // API -131.5 would divide by zero, so the result stays 0 for it; e.g. API 10
                    // gives about 999.
                    if (sfpValue != -131.5)
                    {
                        result = 1000.0 * (141.3602f / (sfpValue + 131.5));
                    }
                    break;
                default:
                    throw new System.NotImplementedException();
            }
            // For an API input of -131.5 the returned 0 looks the same as the result for a zero
            // density given in another unit.
            return result;
        }
        /// <summary>
        /// Converts a density in the given unit to kg/L; an unlisted code throws.
        /// </summary>
        public static double ConvertDensity2KGPerL(double sfpValue, int nUnitsCode)
        {
            double result = 0.0;
            // The factors here are those of ConvertDensity2KgPerM3 divided by 1000 and rounded,
            // e.g. 119.82643 appears as 0.11983.
            switch ((Device.Unit_Code)nUnitsCode)
            {
                case Unit_Code.DU_SG:
                    // Specific gravity 0.85 gives about 0.8492 kg/L.
                    result = sfpValue * 0.99901f;
                    break;
                case Unit_Code.DU_GRAMS_PER_CUCENTIMETER:
                    result = sfpValue * 1.0;
                    break;
                case Unit_Code.DU_KG_PER_CUMETER:
                    // 850 kg/m3 times 0.001 gives 0.85 kg/L.
                    result = sfpValue * 0.001f;
                    break;
                case Unit_Code.DU_POUNDS_PER_USGAL:
                    result = sfpValue * 0.11983f;
                    break;
                case Unit_Code.DU_POUNDS_PER_CUFT:
                    result = sfpValue * 0.01602f;
                    break;
                case Unit_Code.DU_GRAMS_PER_MILLILITER:
                    result = sfpValue * 1.0;
                    break;
                case Unit_Code.DU_KG_PER_LITER:
                    result = sfpValue * 1.0;
                    break;
                case Unit_Code.DU_GRAMS_PER_LITER:
                    result = sfpValue * 0.001f;
                    break;
                case Unit_Code.DU_POUNDS_PER_CUINCH:
                    // One pound per cubic inch gives 27.6799 kg/L.
                    result = sfpValue * 27.6799f;
                    break;
                case Unit_Code.DU_SHORT_TONS_PER_CUYD:
                    result = sfpValue * 1.18655f;
                    break;
                case Unit_Code.DU_DEGRESS_API:
                    if (sfpValue != -131.5)
                    {
                        // API 10 gives 141.3602 / 141.5, about 0.99901 kg/L, the same figure as
                        // the specific gravity factor above.
                        result = 141.3602f / (sfpValue + 131.5);
                    }
                    break;
                default:
                    throw new System.NotImplementedException();
            }
            return result;
        }
        /// <summary>
        /// Converts a density in kg/m3 into the target unit; an unlisted code throws.
        /// </summary>
        public static double ConvertKgPerCuM2Density(double sfpValue, int nUnitsCode)
        {
            double result = 0.0;
            // Each case scales a kg/m3 value down into the code's unit, mostly as the reciprocal
            // of the matching factor in ConvertDensity2KgPerM3.
            switch ((Device.Unit_Code)nUnitsCode)
            {
                case Unit_Code.DU_SG:
                    // 999 kg/m3 times 0.001001 gives about 1.0 specific gravity.
                    result = sfpValue * 0.001001f;
                    break;
                case Unit_Code.DU_GRAMS_PER_CUCENTIMETER:
                    result = sfpValue * 0.001f;
                    break;
                case Unit_Code.DU_KG_PER_CUMETER:
                    result = sfpValue;
                    break;
                case Unit_Code.DU_POUNDS_PER_USGAL:
                    // 1000 kg/m3 gives 8.35 pounds per US gallon.
                    result = sfpValue * 0.00835f;
                    break;
                case Unit_Code.DU_POUNDS_PER_CUFT:
                    // 1000 kg/m3 gives about 62.43 lb/ft3.
                    result = sfpValue * 0.06243f;
                    break;
                case Unit_Code.DU_GRAMS_PER_MILLILITER:
                    result = sfpValue * 0.001f;
                    break;
                case Unit_Code.DU_KG_PER_LITER:
                    result = sfpValue * 0.001f;
                    break;
                case Unit_Code.DU_GRAMS_PER_LITER:
                    result = sfpValue * 1.0;
                    break;
                case Unit_Code.DU_POUNDS_PER_CUINCH:
                    // The factor has one significant digit, so 1000 kg/m3 gives 0.04 lb/in3.
                    result = sfpValue * 0.00004f;
                    break;
                case Unit_Code.DU_SHORT_TONS_PER_CUYD:
                    // 1000 kg/m3 gives 0.84 short tons per cubic yard.
                    result = sfpValue * 0.00084f;
                    break;
                case Unit_Code.DU_DEGRESS_API:
                    if (sfpValue != 0)
                    {
                        // Uses the kg/m3 form of the API constant, e.g. 999 kg/m3 gives about 10
                        // API.
                        result = 141360.2031f / sfpValue - 131.5;
                    }
                    break;
                default:
                    throw new System.NotImplementedException();
            }
            return result;
        }
        /// <summary>
        /// Always returns true when it returns at all; an unlisted code throws, and the density
        /// comes back through the out parameter.
        /// </summary>
        public static bool ConvertDensity2GramPerCm3(double sfpValue, int nUnitsCode, out double densityValue)
        {
            // result is never set to false, so the returned bool tells the caller nothing beyond
            // the fact that the method returned.
            bool result = true;
            // tempResult keeps its starting 0 only in the API case, when the input is -131.5.
            double tempResult = 0.0;
            switch ((Device.Unit_Code)nUnitsCode)
            {
                case Unit_Code.DU_SG:
                    // These factors match ConvertDensity2KGPerL because kg/L and g/cm3 are
                    // numerically equal, so 0.85 specific gravity gives about 0.8492 g/cm3.
                    tempResult = sfpValue * 0.99901f;
                    break;
                case Unit_Code.DU_GRAMS_PER_CUCENTIMETER:
                    tempResult = sfpValue;
                    break;
                case Unit_Code.DU_KG_PER_CUMETER:
                    tempResult = sfpValue * 0.001f;
                    break;
                case Unit_Code.DU_POUNDS_PER_USGAL:
                    tempResult = sfpValue * 0.11983f;
                    break;
                case Unit_Code.DU_POUNDS_PER_CUFT:
                    tempResult = sfpValue * 0.01602f;
                    break;
                case Unit_Code.DU_GRAMS_PER_MILLILITER:
                    tempResult = sfpValue * 1.0;
                    break;
                case Unit_Code.DU_KG_PER_LITER:
                    tempResult = sfpValue * 1.0;
                    break;
                case Unit_Code.DU_GRAMS_PER_LITER:
                    tempResult = sfpValue * 0.001f;
                    break;
                case Unit_Code.DU_POUNDS_PER_CUINCH:
                    tempResult = sfpValue * 27.6799f;
                    break;
                case Unit_Code.DU_SHORT_TONS_PER_CUYD:
                    tempResult = sfpValue * 1.18655f;
                    break;
                case Unit_Code.DU_DEGRESS_API:
                    if (sfpValue != -131.5)
                    {
                        // API 10 gives about 0.99901 g/cm3. The multiplication by 1.0 leaves the
                        // quotient unchanged.
                        tempResult = 1.0 * (141.3602f / (sfpValue + 131.5));
                    } break;
                default:
                    throw new System.NotImplementedException();
            }
            // Assigning to the by-value parameter has no effect outside this method.
            sfpValue = tempResult;
            // An out parameter must be assigned on every path that returns. The default branch
            // throws and never returns, so this one assignment covers every case.
            densityValue = tempResult;
            return result;
        }
        /// <summary>
        /// Converts a density to lb/ft3 and gives it back through the out parameter; always returns
        /// true or throws.
        /// </summary>
        public static bool ConvertDensity2LbPerCuFt(double sfpValue, int nUnitsCode, out double densityValue)
        {
            // As in ConvertDensity2GramPerCm3, result stays true, and the only other outcome is
            // the NotImplementedException from the default branch.
            bool result = true;
            double tempResult = 0.0;
            switch ((Device.Unit_Code)nUnitsCode)
            {
                case Unit_Code.DU_SG:
                    // Specific gravity 1.0 gives 62.49151 lb/ft3.
                    tempResult = sfpValue * 62.49151f;
                    break;
                case Unit_Code.DU_GRAMS_PER_CUCENTIMETER:
                    // One g/cm3 gives 62.42796 lb/ft3. kg/L uses the same factor, while g/mL uses
                    // the slightly different 62.42802.
                    tempResult = sfpValue * 62.42796f;
                    break;
                case Unit_Code.DU_KG_PER_CUMETER:
                    tempResult = sfpValue * 0.06243f;
                    break;
                case Unit_Code.DU_POUNDS_PER_USGAL:
                    // A cubic foot holds about 7.48 US gallons, so 1 lb/gal gives about 7.48
                    // lb/ft3.
                    tempResult = sfpValue * 7.480527f;
                    break;
                case Unit_Code.DU_POUNDS_PER_CUFT:
                    tempResult = sfpValue;
                    break;
                case Unit_Code.DU_GRAMS_PER_MILLILITER:
                    tempResult = sfpValue * 62.42802f;
                    break;
                case Unit_Code.DU_KG_PER_LITER:
                    tempResult = sfpValue * 62.42796f;
                    break;
                case Unit_Code.DU_GRAMS_PER_LITER:
                    tempResult = sfpValue * 0.06243f;
                    break;
                case Unit_Code.DU_POUNDS_PER_CUINCH:
                    // A cubic foot holds 12 × 12 × 12 = 1728 cubic inches, so 1 lb/in3 is 1728
                    // lb/ft3.
                    tempResult = sfpValue * 1728.0;
                    break;
                case Unit_Code.DU_SHORT_TONS_PER_CUYD:
                    // A short ton is 2000 lb and a cubic yard is 27 cubic feet, so 2000 / 27 gives
                    // about 74.07 lb/ft3 per ton per cubic yard.
                    tempResult = sfpValue * 74.07408f;
                    break;
                case Unit_Code.DU_DEGRESS_API:
                    if (sfpValue != -131.5)
                    {
                        // 8824.83 is 141.3602 g/cm3 taken into lb/ft3 terms (times 62.42796), so
                        // API 10 gives about 62.37; API -131.5 is guarded as a division by zero.
                        tempResult = 8824.83f / (sfpValue + 131.5);
                    }
                    break;
                default:
                    throw new System.NotImplementedException();
            }
            sfpValue = tempResult;
            densityValue = tempResult;
            // The converted value reaches the caller only through densityValue; the bool is true
            // on every path that returns.
            return result;
        }


        /// <summary>
        /// Converts a density in lb/ft3 into the target unit; a zero input leaves the API result at
        /// 0.
        /// </summary>
        public static double ConvertLbPerCuFt2Density(double sfpValue, int nUnitsCode)
        {
            // The starting 0.0 survives only in the API case, when the input is zero.
            double result = 0.0;
            switch ((Device.Unit_Code)nUnitsCode)
            {
                case Unit_Code.DU_SG:
                    // 62.4 lb/ft3 times 0.016 gives 0.9984 specific gravity.
                    result = sfpValue * 0.016f;
                    break;
                case Unit_Code.DU_GRAMS_PER_CUCENTIMETER:
                    result = sfpValue * 0.01602f;
                    break;
                case Unit_Code.DU_KG_PER_CUMETER:
                    // 62.42796 lb/ft3 gives about 1000 kg/m3, which undoes the g/cm3-to-lb/ft3
                    // step and the g/cm3-to-kg/m3 step.
                    result = sfpValue * 16.01850f;
                    break;
                case Unit_Code.DU_POUNDS_PER_USGAL:
                    // 7.48 lb/ft3 times 0.13368 gives about 1.0 lb per US gallon.
                    result = sfpValue * 0.13368f;
                    break;
                case Unit_Code.DU_POUNDS_PER_CUFT:
                    result = sfpValue;
                    break;
                case Unit_Code.DU_GRAMS_PER_MILLILITER:
                    result = sfpValue * 0.01602f;
                    break;
                case Unit_Code.DU_KG_PER_LITER:
                    result = sfpValue * 0.01602f;
                    break;
                case Unit_Code.DU_GRAMS_PER_LITER:
                    result = sfpValue * 16.01846f;
                    break;
                case Unit_Code.DU_POUNDS_PER_CUINCH:
                    // 1728 lb/ft3 times 0.00058 gives about 1.002 lb/in3.
                    result = sfpValue * 0.00058f;
                    break;
                case Unit_Code.DU_SHORT_TONS_PER_CUYD:
                    // The double literal holds about 0.0135, so 74.07 lb/ft3 gives about 1.0 short
                    // ton per cubic yard.
                    result = sfpValue * 0.013500000350177288;
                    break;
                case Unit_Code.DU_DEGRESS_API:
                    if (sfpValue != 0)
                    {
                        // This reverses the API case of ConvertDensity2LbPerCuFt: 8824.83 / 62.37
                        // is about 141.49, minus 131.5 gives about 9.99 API.
                        result = 8824.83f / sfpValue - 131.5;
                    }
                    break;
                default:
                    throw new System.NotImplementedException();
            }
            sfpValue = result;
            // The value returned is the converted result; the write to sfpValue just above changes
            // only the local copy.
            return sfpValue;
        }
        #endregion

        #region Convert Mass Flow Rate
        /// <summary>
        /// Converts a mass flow to g/s. Codes with no case here, such as per-second tons, throw
        /// NotImplementedException.
        /// </summary>
        public static double ConvertMass2GPerSec(double sfpValue, int nUnitsCode)
        {
            // Every listed case assigns result and every other code throws, so this 0.0 is never
            // returned.
            double result = 0.0;
            switch ((Device.Unit_Code)nUnitsCode)
            {
                case Unit_Code.MU_GM_PER_SEC:
                    result = sfpValue;
                    break;
                case Unit_Code.MU_GM_PER_MIN:
                    // Grams per minute times 0.01667 is roughly a division by 60, so 60 g/min
                    // gives about 1.0 g/s.
                    result = sfpValue * 0.01667f;
                    break;
                case Unit_Code.MU_GM_PER_HR:
                    // 3600 g/h times 0.00028 gives 1.008 g/s.
                    result = sfpValue * 0.00028f;
                    break;
                case Unit_Code.MU_KG_PER_SEC:
                    // One kilogram is 1000 grams, so kg/s is multiplied by 1000.
                    result = sfpValue * 1000;
                    break;
                case Unit_Code.MU_KG_PER_MIN:
                    result = sfpValue * 16.6667f;
                    break;
                case Unit_Code.MU_KG_PER_HR:
                    // 3.6 kg/h times 0.27778 gives about 1.0 g/s.
                    result = sfpValue * 0.27778f;
                    break;
                case Unit_Code.MU_KG_PER_DAY:
                    // 86.4 kg per day times 0.01157 gives about 0.9996 g/s.
                    result = sfpValue * 0.01157f;
                    break;
                case Unit_Code.MU_MT_PER_MIN:
                    result = sfpValue * 16666.6667f;
                    break;
                case Unit_Code.MU_MT_PER_HR:
                    // One metric ton per hour gives about 277.78 g/s, i.e. 1,000,000 g over 3600
                    // s.
                    result = sfpValue * 277.77777f;
                    break;
                case Unit_Code.MU_MT_PER_DAY:
                    result = sfpValue * 11.57407f;
                    break;
                case Unit_Code.MU_LB_PER_SEC:
                    // One pound is 453.59237 grams, so 1 lb/s gives 453.59237 g/s.
                    result = sfpValue * 453.59237f;
                    break;
                case Unit_Code.MU_LB_PER_MIN:
                    result = sfpValue * 7.5598698f;
                    break;
                case Unit_Code.MU_LB_PER_HR:
                    result = sfpValue * 0.12599f;
                    break;
                case Unit_Code.MU_LB_PER_DAY:
                    result = sfpValue * 0.00525f;
                    break;
                case Unit_Code.MU_STON_PER_MIN:
                    // One short ton per minute gives about 15112 g/s.
                    result = sfpValue * 15111.9746f;
                    break;
                case Unit_Code.MU_STON_PER_HR:
                    result = sfpValue * 251.99576f;
                    break;
                case Unit_Code.MU_STON_PER_DAY:
                    result = sfpValue * 10.49982f;
                    break;
                case Unit_Code.MU_LTON_PER_HR:
                    result = sfpValue * 282.23526f;
                    break;
                case Unit_Code.MU_LTON_PER_DAY:
                    result = sfpValue * 11.7598f;
                    break;
                default:
                    throw new System.NotImplementedException();
            }
            return result;
        }
        /// <summary>
        /// Converts a mass flow to kg/s; it covers more codes than ConvertMass2GPerSec, including
        /// per-second tons and grams per day.
        /// </summary>
        public static double ConvertMass2KGPerSec(double sfpValue, int nUnitsCode)
        {
            // Every listed case assigns result and every other code throws, so this 0.0 is never
            // returned.
            double result = 0.0;
            switch ((Device.Unit_Code)nUnitsCode)
            {
                case Unit_Code.MU_GM_PER_SEC:
                    // 1000 g/s times 0.001 gives 1 kg/s.
                    result = sfpValue * 0.001f;
                    break;
                case Unit_Code.MU_GM_PER_MIN:
                    result = sfpValue * 0.00002f;
                    break;
                case Unit_Code.MU_GM_PER_HR:
                    result = sfpValue * 0.000002f;
                    break;
                case Unit_Code.MU_KG_PER_SEC:
                    // kg/s is the target unit, so the value passes through.
                    result = sfpValue;
                    break;
                case Unit_Code.MU_KG_PER_MIN:
                    // 60 kg/min times 0.01667 gives about 1.0 kg/s.
                    result = sfpValue * 0.01667f;
                    break;
                case Unit_Code.MU_KG_PER_HR:
                    result = sfpValue * 0.00028f;
                    break;
                case Unit_Code.MU_KG_PER_DAY:
                    result = sfpValue * 0.00001f;
                    break;
                case Unit_Code.MU_MT_PER_MIN:
                    result = sfpValue * 16.66667f;
                    break;
                case Unit_Code.MU_MT_PER_HR:
                    result = sfpValue * 0.27778f;
                    break;
                case Unit_Code.MU_MT_PER_DAY:
                    result = sfpValue * 0.01157f;
                    break;
                case Unit_Code.MU_LB_PER_SEC:
                    // One lb/s gives 0.45359 kg/s, the ConvertMass2GPerSec factor over 1000.
                    result = sfpValue * 0.45359f;
                    break;
                case Unit_Code.MU_LB_PER_MIN:
                    result = sfpValue * 0.00756f;
                    break;
                case Unit_Code.MU_LB_PER_HR:
                    result = sfpValue * 0.00013f;
                    break;
                case Unit_Code.MU_LB_PER_DAY:
                    result = sfpValue * 0.00000525f;
                    break;
                case Unit_Code.MU_STON_PER_MIN:
                    // One short ton per minute gives about 15.12 kg/s.
                    result = sfpValue * 15.11970f;
                    break;
                case Unit_Code.MU_STON_PER_HR:
                    result = sfpValue * 0.25200f;
                    break;
                case Unit_Code.MU_STON_PER_DAY:
                    result = sfpValue * 0.01050f;
                    break;
                case Unit_Code.MU_LTON_PER_HR:
                    result = sfpValue * 0.28223f;
                    break;
                case Unit_Code.MU_LTON_PER_DAY:
                    result = sfpValue * 0.01176f;
                    break;
                case Unit_Code.MU_STON_PER_SEC:
                    // One short ton per second gives about 907.185 kg/s, close to the factor
                    // stored for code 8400 in the mass flow table.
                    result = sfpValue * 907.18499755859375;
                    break;
                case Unit_Code.MU_LTON_PER_SEC:
                    // One long ton per second gives about 1016.05 kg/s, close to the factor stored
                    // for code 8800.
                    result = sfpValue * 1016.0469360351562;
                    break;
                case Unit_Code.MU_LTON_PER_MIN:
                    // One long ton per minute gives about 16.934 kg/s; 60 of these make the
                    // per-second factor above.
                    result = sfpValue * 16.934120178222656;
                    break;
                case Unit_Code.MU_MT_PER_SEC:
                    // One metric ton per second is 1000 kg/s.
                    result = sfpValue * 1000;
                    break;
                case Unit_Code.MU_GM_PER_DAY:
                    // A day has 86,400 seconds and a kilogram 1000 grams, so 86,400,000 g per day
                    // gives about 1 kg/s.
                    result = sfpValue * 1.15741e-08f;
                    break;
                default:
                    // Codes outside the mass flow group throw here, as in the other switch
                    // converters.
                    throw new System.NotImplementedException();
            }
            return result;
        }
        #endregion

        #region Convert Pressure
        /// <summary>
        /// Converts a pressure to psi; an unlisted code throws.
        /// </summary>
        public static double ConvertPressure2Psi(double sfpValue, int nUnitsCode)
        {
            // Every listed case assigns result and every other code throws, so this 0.0 is never
            // returned.
            double result = 0.0;
            switch ((Device.Unit_Code)nUnitsCode)
            {
                case Unit_Code.PU_IN_H20_68_DEG_F:
                    // Inches of water times 0.03601, so about 27.77 of them give 1 psi.
                    result = sfpValue * 0.03601f;
                    break;
                case Unit_Code.PU_IN_HG_0_DEG_C:
                    result = sfpValue * 0.49115f;
                    break;
                case Unit_Code.PU_FT_H20_68_DEG_F:
                    result = sfpValue * 0.43353f;
                    break;
                case Unit_Code.PU_MM_H20_68_DEG_F:
                    result = sfpValue * 0.00142f;
                    break;
                case Unit_Code.PU_MM_HG_0_DEG_C:
                    result = sfpValue * 0.01934f;
                    break;
                case Unit_Code.PU_PSI:
                    // psi is the target unit, so the value passes through.
                    result = sfpValue;
                    break;
                case Unit_Code.PU_BAR:
                    // Two bar times 14.50378 gives 29.00756 psi.
                    result = sfpValue * 14.50378f;
                    break;
                case Unit_Code.PU_MBAR:
                    // 1000 mbar times 0.014504 gives 14.504 psi.
                    result = sfpValue * 0.014504f;
                    break;
                case Unit_Code.PU_GRAM_PER_CM2:
                    result = sfpValue * 0.01422f;
                    break;
                case Unit_Code.PU_KG_PER_CM2:
                    result = sfpValue * 14.22357f;
                    break;
                case Unit_Code.PU_PA:
                    // The pascal factor has two significant digits, so 100000 Pa gives 15 psi.
                    result = sfpValue * 0.00015f;
                    break;
                case Unit_Code.PU_KPA:
                    // 100 kPa times 0.14504 gives 14.504 psi.
                    result = sfpValue * 0.14504f;
                    break;
                case Unit_Code.PU_TORR:
                    result = sfpValue * 0.01934f;
                    break;
                case Unit_Code.PU_ATM:
                    // One atmosphere gives 14.69616 psi.
                    result = sfpValue * 14.69616f;
                    break;
                case Unit_Code.PU_IN_H20_60_DEG_F:
                    result = sfpValue * 0.06895f;
                    break;
                case Unit_Code.PU_MPA:
                    // One MPa gives about 145.14 psi.
                    result = sfpValue * 145.13788f;
                    break;
                case Unit_Code.PU_IN_H20_4_DEG_C:
                    result = sfpValue * 0.03601f;
                    break;
                case Unit_Code.PU_MM_H20_4_DEG_C:
                    result = sfpValue * 0.00142f;
                    break;
                default:
                    throw new System.NotImplementedException();
            }
            return result;
        }
        /// <summary>
        /// Converts psi into the target unit in place through ref; it returns true or throws, and
        /// on a throw sfpValue is left unchanged.
        /// </summary>
        public static bool ConvertPsi2Pressure(ref double sfpValue, int nUnitsCode)
        {
            // result is never set to false, so callers learn of failure only through the
            // exception.
            bool result = true;
            // The result is built in this local and copied into sfpValue only after the switch, so
            // the throwing default leaves the caller's value untouched.
            double tempResult = 0.0;
            switch ((Device.Unit_Code)nUnitsCode)
            {
                case Unit_Code.PU_IN_H20_68_DEG_F:
                    // One psi gives about 27.77 inches of water.
                    tempResult = sfpValue * 27.77292f;
                    break;
                case Unit_Code.PU_IN_HG_0_DEG_C:
                    tempResult = sfpValue * 2.03604f;
                    break;
                case Unit_Code.PU_FT_H20_68_DEG_F:
                    tempResult = sfpValue * 2.30665f;
                    break;
                case Unit_Code.PU_MM_H20_68_DEG_F:
                    tempResult = sfpValue * 704.22534f;
                    break;
                case Unit_Code.PU_MM_HG_0_DEG_C:
                    tempResult = sfpValue * 51.71433f;
                    break;
                case Unit_Code.PU_PSI:
                    tempResult = sfpValue;
                    break;
                case Unit_Code.PU_BAR:
                    // 14.5 psi times 0.06895 gives about 0.99978 bar.
                    tempResult = sfpValue * 0.06895f;
                    break;
                case Unit_Code.PU_MBAR:
                    tempResult = sfpValue * 68.94757f;
                    break;
                case Unit_Code.PU_GRAM_PER_CM2:
                    tempResult = sfpValue * 70.30865f;
                    break;
                case Unit_Code.PU_KG_PER_CM2:
                    tempResult = sfpValue * 0.07031f;
                    break;
                case Unit_Code.PU_PA:
                    // One psi gives about 6894.76 Pa.
                    tempResult = sfpValue * 6894.75684f;
                    break;
                case Unit_Code.PU_KPA:
                    // 14.504 psi times 6.89476 gives about 100 kPa.
                    tempResult = sfpValue * 6.89476f;
                    break;
                case Unit_Code.PU_TORR:
                    tempResult = sfpValue * 51.71507f;
                    break;
                case Unit_Code.PU_ATM:
                    tempResult = sfpValue * 0.06805f;
                    break;
                case Unit_Code.PU_IN_H20_60_DEG_F:
                    tempResult = sfpValue * 14.503780364990234;
                    break;
                case Unit_Code.PU_MPA:
                    tempResult = sfpValue * 0.00689f;
                    break;
                case Unit_Code.PU_IN_H20_4_DEG_C:
                    tempResult = sfpValue * 27.679899215698242;
                    break;
                case Unit_Code.PU_MM_H20_4_DEG_C:
                    tempResult = sfpValue * 704.225341796875;
                    break;
                default:
                    throw new System.NotImplementedException();
            }
            // This overwrites the caller's variable through ref, replacing the psi value, so a
            // caller that still needs psi must copy it before the call.
            sfpValue = tempResult;
            return result;
        }
        #endregion

        #region Convert Volume Flow Rate
        /// <summary>
        /// Converts a volume flow to L/s. Actual, normal and standard codes of the same size and
        /// time share one factor, so no base-condition correction is applied here.
        /// </summary>
        public static double ConvertVolume2LiterPerSec(double sfpValue, int nUnitsCode)
        {
            // Every listed case assigns result and every other code throws, so this 0.0 is never
            // returned.
            double result = 0.0;
            switch ((Device.Unit_Code)nUnitsCode)
            {
                case Unit_Code.VU_B_PER_SEC:
                    // One barrel per second gives 158.98729 L/s.
                    result = sfpValue * 158.98729f;
                    break;
                case Unit_Code.VU_B_PER_MIN:
                    // Each time step divides the per-second factor: 158.98729 / 60 ≈ 2.64979 for
                    // minutes, / 3600 ≈ 0.04416 for hours, and / 86400 ≈ 0.00184 for days.
                    result = sfpValue * 2.64979f;
                    break;
                case Unit_Code.VU_B_PER_HR:
                    result = sfpValue * 0.04416f;
                    break;
                case Unit_Code.VU_B_PER_DAY:
                    // This factor is a double literal without the f suffix, so it is used as
                    // written; 1000 barrels per day give 1.84 L/s.
                    result = sfpValue * 0.00184;
                    break;
                case Unit_Code.VU_BB_PER_SEC:
                    // The BB family starts at 117.348 L/s and follows the same pattern, e.g.
                    // 117.348 / 60 ≈ 1.9558 for minutes.
                    result = sfpValue * 117.348f;
                    break;
                case Unit_Code.VU_BB_PER_MIN:
                    result = sfpValue * 1.9558f;
                    break;
                case Unit_Code.VU_BB_PER_HR:
                    result = sfpValue * 0.03259f;
                    break;
                case Unit_Code.VU_BB_PER_DAY:
                    result = sfpValue * 0.00135f;
                    break;
                case Unit_Code.VU_FT3_PER_SEC:
                case Unit_Code.VU_SCF_PER_SEC:
                    // One cubic foot per second gives 28.31685 L/s.
                    result = sfpValue * 28.31685f;
                    break;
                case Unit_Code.VU_FT3_PER_MIN:
                case Unit_Code.VU_SCF_PER_MIN:
                    result = sfpValue * 0.47195f;
                    break;
                case Unit_Code.VU_FT3_PER_HR:
                case Unit_Code.VU_SCF_PER_HR:
                    result = sfpValue * 0.00787f;
                    break;
                case Unit_Code.VU_FT3_PER_DAY:
                case Unit_Code.VU_SCF_PER_DAY:
                    result = sfpValue * 0.00033f;
                    break;
                case Unit_Code.VU_IMPGAL_PER_SEC:
                    // One imperial gallon per second gives 4.54609 L/s.
                    result = sfpValue * 4.54609f;
                    break;
                case Unit_Code.VU_IMPGAL_PER_MIN:
                    result = sfpValue * 0.07577f;
                    break;
                case Unit_Code.VU_IMPGAL_PER_HR:
                    result = sfpValue * 0.00126f;
                    break;
                case Unit_Code.VU_IMPGAL_PER_DAY:
                    result = sfpValue * 0.00005f;
                    break;
                case Unit_Code.VU_L_PER_SEC:
                case Unit_Code.VU_NL_PER_SEC:
                case Unit_Code.VU_SL_PER_SEC:
                    // Litres per second are already the target unit, so the value passes through.
                    result = sfpValue;
                    break;
                case Unit_Code.VU_L_PER_MIN:
                case Unit_Code.VU_NL_PER_MIN:
                case Unit_Code.VU_SL_PER_MIN:
                    result = sfpValue * 0.01667f;
                    break;
                case Unit_Code.VU_NL_PER_HR:
                case Unit_Code.VU_L_PER_HR:
                case Unit_Code.VU_SL_PER_HR:
                    result = sfpValue * 0.00028f;
                    break;
                case Unit_Code.VU_NL_PER_DAY:
                case Unit_Code.VU_SL_PER_DAY:
                case Unit_Code.VU_L_PER_DAY:
                    // 86400 litres per day times 0.000011574 gives about 1.0 L/s.
                    result = sfpValue * 0.000011574f;
                    break;
                case Unit_Code.VU_M3_PER_SEC:
                case Unit_Code.VU_NM3_PER_SEC:
                case Unit_Code.VU_SM3_PER_SEC:
                    // One cubic metre is 1000 litres, so m3/s is multiplied by 1000.
                    result = sfpValue * 1000;
                    break;
                case Unit_Code.VU_M3_PER_MIN:
                case Unit_Code.VU_NM3_PER_MIN:
                case Unit_Code.VU_SM3_PER_MIN:
                    result = sfpValue * 16.66667f;
                    break;
                case Unit_Code.VU_M3_PER_HR:
                case Unit_Code.VU_NM3_PER_HR:
                case Unit_Code.VU_SM3_PER_HR:
                    // 3.6 m3/h times 0.27778 gives about 1.0 L/s.
                    result = sfpValue * 0.27778f;
                    break;
                case Unit_Code.VU_M3_PER_DAY:
                case Unit_Code.VU_NM3_PER_DAY:
                case Unit_Code.VU_SM3_PER_DAY:
                    result = sfpValue * 0.01157f;
                    break;
                case Unit_Code.VU_USGal_PER_SEC:
                    // One US gallon per second gives 3.78541 L/s.
                    result = sfpValue * 3.78541f;
                    break;
                case Unit_Code.VU_USGal_PER_MIN:
                    result = sfpValue * 0.06309f;
                    break;
                case Unit_Code.VU_USGal_PER_HR:
                    result = sfpValue * 0.00105f;
                    break;
                case Unit_Code.VU_USGal_PER_DAY:
                    result = sfpValue * 0.00004f;
                    break;
                case Unit_Code.VU_MilUSGal_PER_DAY:
                    // One million US gallons per day gives about 43.81 L/s, i.e. about 3,785,412
                    // litres over 86,400 seconds.
                    result = sfpValue * 43.812629699707031;
                    break;
                case Unit_Code.VU_MilL_PER_Day:
                    result = sfpValue * 1.1574099900713009e-08;
                    break;
                default:
                    // Codes outside the volume flow group throw, so a caller that passes a volume
                    // code from another group gets NotImplementedException.
                    throw new System.NotImplementedException();
            }
            return result;
        }
        #endregion

        #region Unit Conversion Methods


        /// <summary>
        /// Picks a converter by unit code range. Mass flow goes to g/s, density to kg/m3, pressure
        /// to psi and temperature to Fahrenheit; any other code throws NotImplementedException.
        /// variableUnitCode is not read.
        /// </summary>
        public static double ConvertToUnit(string variableUnitCode, double value, int unitCode)
        {
            // Each branch either assigns result or throws, so this 0.0 is never returned.
            double result = 0.0;
            // The bounds are exclusive, so codes 70 to 88 are mass flow and 90 to 104 are density;
            // 69, 89 and 105 fall through to the later checks.
            if (unitCode > 69 && unitCode < 89)//Mass flow rate
            {
                // A code in this range must also be a case in ConvertMass2GPerSec. Otherwise
                // NotImplementedException comes from that method rather than from the else below.
                result = ConvertMass2GPerSec(value, unitCode);
            }
            else if (unitCode > 89 && unitCode < 105)//Density
            {
                // Density results are in kg/m3 here, although the table path stores density
                // factors against a different internal unit.
                result = ConvertDensity2KgPerM3(value, unitCode);
            }
            else if (unitCode >= 1 && unitCode <= 14
                       || unitCode == 145
                       || unitCode >= 237 && unitCode <= 239)//Pressure
            {
                // && binds tighter than ||, so the test reads as three alternatives: 1 to 14,
                // exactly 145, or 237 to 239. These are the same codes that
                // PressureConversionTable lists.
                result = ConvertPressure2Psi(value, unitCode);
            }

            else if (unitCode >= 32 && unitCode <= 35)//Temperature
            {
                // 32 to 35 are the same codes that TemperatureConversionTable lists; here they end
                // up in Fahrenheit.
                result = ConvertTemp2Fahrenheit(value, unitCode);
            }
            else
            {
                // Codes that fall in none of the ranges, such as 15 to 31, throw here.
                throw new System.NotImplementedException();
            }
            return result;
        }

        /// <summary>
        /// 获取时间间隔的毫秒值
        /// </summary>
        /// <param name="interval">时间值</param>
        /// <param name="unit">时间单位</param>
        /// <returns>时间间隔的毫秒值</returns>
        public static int GetTimeInterval(int interval, TimeUnitTypeInfo unit)
        {
            // The starting value of 1000 is always replaced, since the default branch returns
            // interval unchanged.
            int rValue = 1000;
            // TimeUnitTypeInfo is its own enum, separate from Device.Unit_Code and from the time
            // codes 50 to 53 in the table path.
            switch (unit)
            {
                case TimeUnitTypeInfo.MILLISECONDS:
                    rValue = interval;
                    break;
                case TimeUnitTypeInfo.SECONDS:
                    // Five seconds give 5000 milliseconds.
                    rValue = interval * 1000;
                    break;
                case TimeUnitTypeInfo.MINUTES:
                    // Two minutes give 120000. C# integer arithmetic is unchecked by default, so
                    // intervals above 35791 minutes wrap around instead of throwing.
                    rValue = interval * 60000;
                    break;
                case TimeUnitTypeInfo.HOURS:
                    // Two hours give 7200000. Intervals above 596 hours exceed int.MaxValue and
                    // wrap around in the default unchecked context.
                    rValue = interval * 3600000;
                    break;
                default:
                    // Any unlisted unit is treated as milliseconds.
                    rValue = interval;
                    break;
            }
            return rValue;
        }

        /// <summary>
        /// Get a value in L/SEC unit base on passed in time and volume unit codes
        /// </summary>
        public static double GetSpecialUnitVolumeValueInStandardUnitFormat(int baseTimeUnit, int baseValumeUnit, double volumeValue)
        {
            // The outer switch picks the time base and the inner switch picks the volume base.
            // Together they name one VU_ code, and ConvertVolume2LiterPerSec turns the value into
            // L/s.
            switch ((Device.Unit_Code)baseTimeUnit)
            {
                case Device.Unit_Code.Time_Min:
                    switch ((Device.Unit_Code)baseValumeUnit)
                    {
                        case Device.Unit_Code.Base_Volume_In_USGal:
                            // Convert.ToInt16 takes the enum's numeric value, which must fit in a
                            // short; codes above 32767 would throw OverflowException.
                            return ConvertVolume2LiterPerSec(volumeValue, System.Convert.ToInt16(Device.Unit_Code.VU_USGal_PER_MIN));
                        case Device.Unit_Code.Base_Volume_In_L:
                        case Device.Unit_Code.Base_GSV_IN_NL:
                        // Some VU_ flow codes are also accepted as base volume codes, and each
                        // maps to the unit named in its own line rather than to the unit in its
                        // name.
                        case Device.Unit_Code.VU_BB_PER_MIN:
                            return ConvertVolume2LiterPerSec(volumeValue, System.Convert.ToInt16(Device.Unit_Code.VU_L_PER_MIN));
                        case Device.Unit_Code.Base_Volume_In_IMPGal:
                            return ConvertVolume2LiterPerSec(volumeValue, System.Convert.ToInt16(Device.Unit_Code.VU_IMPGAL_PER_MIN));
                        case Device.Unit_Code.Base_Volume_In_M3:
                        case Device.Unit_Code.Base_GSV_IN_NM3:
                        case Device.Unit_Code.VU_BB_PER_HR:
                            // 60 m3 per minute times 16.66667 gives about 1000 L/s.
                            return ConvertVolume2LiterPerSec(volumeValue, System.Convert.ToInt16(Device.Unit_Code.VU_M3_PER_MIN));
                        case Device.Unit_Code.Base_Volume_In_BARRELS:
                            // One barrel per minute gives about 2.64979 L/s.
                            return ConvertVolume2LiterPerSec(volumeValue, System.Convert.ToInt16(Device.Unit_Code.VU_B_PER_MIN));
                        case Device.Unit_Code.Base_Volume_In_FT3:
                        case Device.Unit_Code.Base_GSV_IN_SCF:
                            // Plain and standard cubic feet share the same VU_ code, so both bases
                            // get the same result.
                            return ConvertVolume2LiterPerSec(volumeValue, System.Convert.ToInt16(Device.Unit_Code.VU_FT3_PER_MIN));
                        case Device.Unit_Code.VU_BB_PER_SEC:
                            return ConvertVolume2LiterPerSec(volumeValue, System.Convert.ToInt16(Device.Unit_Code.VU_BB_PER_MIN));
                    }
                    // An unlisted volume base breaks out of the outer switch and reaches the final
                    // return of 0.
                    break;
                case Device.Unit_Code.TIME_SEC:
                    switch ((Device.Unit_Code)baseValumeUnit)
                    {
                        case Device.Unit_Code.Base_Volume_In_USGal:
                            // With a per-second base, one US gallon gives 3.78541 L/s.
                            return ConvertVolume2LiterPerSec(volumeValue, System.Convert.ToInt16(Device.Unit_Code.VU_USGal_PER_SEC));
                        case Device.Unit_Code.Base_Volume_In_L:
                        case Device.Unit_Code.Base_GSV_IN_NL:
                        case Device.Unit_Code.VU_BB_PER_MIN:
                            return ConvertVolume2LiterPerSec(volumeValue, System.Convert.ToInt16(Device.Unit_Code.VU_L_PER_SEC));
                        case Device.Unit_Code.Base_Volume_In_IMPGal:
                            return ConvertVolume2LiterPerSec(volumeValue, System.Convert.ToInt16(Device.Unit_Code.VU_IMPGAL_PER_SEC));
                        case Device.Unit_Code.Base_Volume_In_M3:
                        case Device.Unit_Code.Base_GSV_IN_NM3:
                        case Device.Unit_Code.VU_BB_PER_HR:
                            return ConvertVolume2LiterPerSec(volumeValue, System.Convert.ToInt16(Device.Unit_Code.VU_M3_PER_SEC));
                        case Device.Unit_Code.Base_Volume_In_BARRELS:
                            return ConvertVolume2LiterPerSec(volumeValue, System.Convert.ToInt16(Device.Unit_Code.VU_B_PER_SEC));
                        case Device.Unit_Code.Base_Volume_In_FT3:
                        case Device.Unit_Code.Base_GSV_IN_SCF:
                            return ConvertVolume2LiterPerSec(volumeValue, System.Convert.ToInt16(Device.Unit_Code.VU_FT3_PER_SEC));
                        case Device.Unit_Code.VU_BB_PER_SEC:
                            // Under a per-second base, VU_BB_PER_SEC maps to itself, so 1 gives
                            // 117.348 L/s.
                            return ConvertVolume2LiterPerSec(volumeValue, System.Convert.ToInt16(Device.Unit_Code.VU_BB_PER_SEC));
                    }
                    break;
                case Device.Unit_Code.Time_Hour:
                    switch ((Device.Unit_Code)baseValumeUnit)
                    {
                        case Device.Unit_Code.Base_Volume_In_USGal:
                            return ConvertVolume2LiterPerSec(volumeValue, System.Convert.ToInt16(Device.Unit_Code.VU_USGal_PER_HR));
                        case Device.Unit_Code.Base_Volume_In_L:
                        case Device.Unit_Code.Base_GSV_IN_NL:
                        case Device.Unit_Code.VU_BB_PER_MIN:
                            return ConvertVolume2LiterPerSec(volumeValue, System.Convert.ToInt16(Device.Unit_Code.VU_L_PER_HR));
                        case Device.Unit_Code.Base_Volume_In_IMPGal:
                            return ConvertVolume2LiterPerSec(volumeValue, System.Convert.ToInt16(Device.Unit_Code.VU_IMPGAL_PER_HR));
                        case Device.Unit_Code.Base_Volume_In_M3:
                        case Device.Unit_Code.Base_GSV_IN_NM3:
                        case Device.Unit_Code.VU_BB_PER_HR:
                            // 3.6 m3 per hour gives about 1.0 L/s.
                            return ConvertVolume2LiterPerSec(volumeValue, System.Convert.ToInt16(Device.Unit_Code.VU_M3_PER_HR));
                        case Device.Unit_Code.Base_Volume_In_BARRELS:
                            return ConvertVolume2LiterPerSec(volumeValue, System.Convert.ToInt16(Device.Unit_Code.VU_B_PER_HR));
                        case Device.Unit_Code.Base_Volume_In_FT3:
                        case Device.Unit_Code.Base_GSV_IN_SCF:
                            return ConvertVolume2LiterPerSec(volumeValue, System.Convert.ToInt16(Device.Unit_Code.VU_FT3_PER_HR));
                        case Device.Unit_Code.VU_BB_PER_SEC:
                            return ConvertVolume2LiterPerSec(volumeValue, System.Convert.ToInt16(Device.Unit_Code.VU_BB_PER_HR));
                    }
                    break;
                case Device.Unit_Code.Time_Day:
                    switch ((Device.Unit_Code)baseValumeUnit)
                    {
                        case Device.Unit_Code.Base_Volume_In_USGal:
                            // With a per-day base, 86400 US gallons give about 3.46 L/s (86400 ×
                            // 0.00004).
                            return ConvertVolume2LiterPerSec(volumeValue, System.Convert.ToInt16(Device.Unit_Code.VU_USGal_PER_DAY));
                        case Device.Unit_Code.Base_Volume_In_L:
                        case Device.Unit_Code.Base_GSV_IN_NL:
                        case Device.Unit_Code.VU_BB_PER_MIN:
                            return ConvertVolume2LiterPerSec(volumeValue, System.Convert.ToInt16(Device.Unit_Code.VU_L_PER_DAY));
                        case Device.Unit_Code.Base_Volume_In_IMPGal:
                            return ConvertVolume2LiterPerSec(volumeValue, System.Convert.ToInt16(Device.Unit_Code.VU_IMPGAL_PER_DAY));
                        case Device.Unit_Code.Base_Volume_In_M3:
                        case Device.Unit_Code.Base_GSV_IN_NM3:
                        case Device.Unit_Code.VU_BB_PER_HR:
                            return ConvertVolume2LiterPerSec(volumeValue, System.Convert.ToInt16(Device.Unit_Code.VU_M3_PER_DAY));
                        case Device.Unit_Code.Base_Volume_In_BARRELS:
                            return ConvertVolume2LiterPerSec(volumeValue, System.Convert.ToInt16(Device.Unit_Code.VU_B_PER_DAY));
                        case Device.Unit_Code.Base_Volume_In_FT3:
                        case Device.Unit_Code.Base_GSV_IN_SCF:
                            return ConvertVolume2LiterPerSec(volumeValue, System.Convert.ToInt16(Device.Unit_Code.VU_FT3_PER_DAY));
                        case Device.Unit_Code.VU_BB_PER_SEC:
                            return ConvertVolume2LiterPerSec(volumeValue, System.Convert.ToInt16(Device.Unit_Code.VU_BB_PER_DAY));
                    }
                    break;
                default:
                    // An unlisted time code skips every inner switch, so the method returns 0
                    // whatever the volume base.
                    break;
            }
            // A 0 for an unmatched pair looks the same as a real zero flow; no exception is
            // raised.
            return 0;
        }

        /// <summary>
        /// Get a value in KG/SEC unit base on passed in time and mass unit codes
        /// </summary>
        public static double GetSpecialUnitMassValueInStandardUnitFormat(int baseTimeUnit, int baseMassUnit, double massValue)
        {
            // The layout matches the volume method: time base, then mass base, then one MU_ code.
            // ConvertMass2KGPerSec returns the result in kg/s.
            switch ((Device.Unit_Code)baseTimeUnit)
            {
                case Device.Unit_Code.Time_Min:
                    switch ((Device.Unit_Code)baseMassUnit)
                    {
                        case Device.Unit_Code.Base_Mass_In_Gram:
                            return ConvertMass2KGPerSec(massValue, System.Convert.ToInt16(Device.Unit_Code.MU_GM_PER_MIN));
                        case Device.Unit_Code.Base_Mass_In_KG:
                            // 60 kg per minute gives about 1.0 kg/s.
                            return ConvertMass2KGPerSec(massValue, System.Convert.ToInt16(Device.Unit_Code.MU_KG_PER_MIN));
                        case Device.Unit_Code.Base_Mass_In_mTON:
                            // One metric ton per minute gives about 16.67 kg/s.
                            return ConvertMass2KGPerSec(massValue, System.Convert.ToInt16(Device.Unit_Code.MU_MT_PER_MIN));
                        case Device.Unit_Code.Base_Mass_In_LBS:
                            return ConvertMass2KGPerSec(massValue, System.Convert.ToInt16(Device.Unit_Code.MU_LB_PER_MIN));
                        case Device.Unit_Code.Base_Mass_In_sTON:
                            return ConvertMass2KGPerSec(massValue, System.Convert.ToInt16(Device.Unit_Code.MU_STON_PER_MIN));
                        case Device.Unit_Code.Base_Mass_In_lTON:
                            return ConvertMass2KGPerSec(massValue, System.Convert.ToInt16(Device.Unit_Code.MU_LTON_PER_MIN));
                    }
                    // An unlisted mass base breaks out to the final return of 0.
                    break;
                case Device.Unit_Code.TIME_SEC:
                    switch ((Device.Unit_Code)baseMassUnit)
                    {
                        case Device.Unit_Code.Base_Mass_In_Gram:
                            return ConvertMass2KGPerSec(massValue, System.Convert.ToInt16(Device.Unit_Code.MU_GM_PER_SEC));
                        case Device.Unit_Code.Base_Mass_In_KG:
                            return ConvertMass2KGPerSec(massValue, System.Convert.ToInt16(Device.Unit_Code.MU_KG_PER_SEC));
                        case Device.Unit_Code.Base_Mass_In_mTON:
                            // Two metric tons per second give 2000 kg/s.
                            return ConvertMass2KGPerSec(massValue, System.Convert.ToInt16(Device.Unit_Code.MU_MT_PER_SEC));
                        case Device.Unit_Code.Base_Mass_In_LBS:
                            return ConvertMass2KGPerSec(massValue, System.Convert.ToInt16(Device.Unit_Code.MU_LB_PER_SEC));
                        case Device.Unit_Code.Base_Mass_In_sTON:
                            // MU_STON_PER_SEC and MU_LTON_PER_SEC are cases only in
                            // ConvertMass2KGPerSec, so sending them to ConvertMass2GPerSec would
                            // throw.
                            return ConvertMass2KGPerSec(massValue, System.Convert.ToInt16(Device.Unit_Code.MU_STON_PER_SEC));
                        case Device.Unit_Code.Base_Mass_In_lTON:
                            return ConvertMass2KGPerSec(massValue, System.Convert.ToInt16(Device.Unit_Code.MU_LTON_PER_SEC));
                    }
                    break;
                case Device.Unit_Code.Time_Hour:
                    switch ((Device.Unit_Code)baseMassUnit)
                    {
                        case Device.Unit_Code.Base_Mass_In_Gram:
                            return ConvertMass2KGPerSec(massValue, System.Convert.ToInt16(Device.Unit_Code.MU_GM_PER_HR));
                        case Device.Unit_Code.Base_Mass_In_KG:
                            // 3600 kg per hour times 0.00028 gives about 1.008 kg/s.
                            return ConvertMass2KGPerSec(massValue, System.Convert.ToInt16(Device.Unit_Code.MU_KG_PER_HR));
                        case Device.Unit_Code.Base_Mass_In_mTON:
                            return ConvertMass2KGPerSec(massValue, System.Convert.ToInt16(Device.Unit_Code.MU_MT_PER_HR));
                        case Device.Unit_Code.Base_Mass_In_LBS:
                            return ConvertMass2KGPerSec(massValue, System.Convert.ToInt16(Device.Unit_Code.MU_LB_PER_HR));
                        case Device.Unit_Code.Base_Mass_In_sTON:
                            return ConvertMass2KGPerSec(massValue, System.Convert.ToInt16(Device.Unit_Code.MU_STON_PER_HR));
                        case Device.Unit_Code.Base_Mass_In_lTON:
                            return ConvertMass2KGPerSec(massValue, System.Convert.ToInt16(Device.Unit_Code.MU_LTON_PER_HR));
                    }
                    break;
                case Device.Unit_Code.Time_Day:
                    switch ((Device.Unit_Code)baseMassUnit)
                    {
                        case Device.Unit_Code.Base_Mass_In_Gram:
                            // Grams per day use the 1.15741e-08 factor, so 86,400,000 grams per
                            // day give about 1 kg/s.
                            return ConvertMass2KGPerSec(massValue, System.Convert.ToInt16(Device.Unit_Code.MU_GM_PER_DAY));
                        case Device.Unit_Code.Base_Mass_In_KG:
                            return ConvertMass2KGPerSec(massValue, System.Convert.ToInt16(Device.Unit_Code.MU_KG_PER_DAY));
                        case Device.Unit_Code.Base_Mass_In_mTON:
                            return ConvertMass2KGPerSec(massValue, System.Convert.ToInt16(Device.Unit_Code.MU_MT_PER_DAY));
                        case Device.Unit_Code.Base_Mass_In_LBS:
                            return ConvertMass2KGPerSec(massValue, System.Convert.ToInt16(Device.Unit_Code.MU_LB_PER_DAY));
                        case Device.Unit_Code.Base_Mass_In_sTON:
                            return ConvertMass2KGPerSec(massValue, System.Convert.ToInt16(Device.Unit_Code.MU_STON_PER_DAY));
                        case Device.Unit_Code.Base_Mass_In_lTON:
                            return ConvertMass2KGPerSec(massValue, System.Convert.ToInt16(Device.Unit_Code.MU_LTON_PER_DAY));
                    }
                    break;
                default:
                    break;
            }
            // As in the volume method, 0 means no listed pair matched and does not mean the mass
            // was zero.
            return 0;

        }

        /// <summary>
        /// Returns the mass flow unit code for a time unit and base mass unit pair, or 0 when the
        /// pair is not listed; it uses the same pairs as
        /// GetSpecialUnitMassValueInStandardUnitFormat.
        /// </summary>
        public static int SpecialMassUnitInStandardUnitFormat(int baseTimeUnit, int baseMassUnit)
        {
            // The code is returned instead of a converted value. The pairs match
            // GetSpecialUnitMassValueInStandardUnitFormat, so passing this code with the value to
            // ConvertMass2KGPerSec gives the same number that method returns.
            switch ((Device.Unit_Code)baseTimeUnit)
            {
                case Device.Unit_Code.Time_Min:
                    switch ((Device.Unit_Code)baseMassUnit)
                    {
                        case Device.Unit_Code.Base_Mass_In_Gram:
                            // Convert.ToInt16 yields a short, which widens to the int return type
                            // without loss.
                            return System.Convert.ToInt16(Device.Unit_Code.MU_GM_PER_MIN);
                        case Device.Unit_Code.Base_Mass_In_KG:
                            return System.Convert.ToInt16(Device.Unit_Code.MU_KG_PER_MIN);
                        case Device.Unit_Code.Base_Mass_In_mTON:
                            return System.Convert.ToInt16(Device.Unit_Code.MU_MT_PER_MIN);
                        case Device.Unit_Code.Base_Mass_In_LBS:
                            return System.Convert.ToInt16(Device.Unit_Code.MU_LB_PER_MIN);
                        case Device.Unit_Code.Base_Mass_In_sTON:
                            return System.Convert.ToInt16(Device.Unit_Code.MU_STON_PER_MIN);
                        case Device.Unit_Code.Base_Mass_In_lTON:
                            return System.Convert.ToInt16(Device.Unit_Code.MU_LTON_PER_MIN);
                    }
                    break;
                case Device.Unit_Code.TIME_SEC:
                    switch ((Device.Unit_Code)baseMassUnit)
                    {
                        case Device.Unit_Code.Base_Mass_In_Gram:
                            return System.Convert.ToInt16(Device.Unit_Code.MU_GM_PER_SEC);
                        case Device.Unit_Code.Base_Mass_In_KG:
                            return System.Convert.ToInt16(Device.Unit_Code.MU_KG_PER_SEC);
                        case Device.Unit_Code.Base_Mass_In_mTON:
                            return System.Convert.ToInt16(Device.Unit_Code.MU_MT_PER_SEC);
                        case Device.Unit_Code.Base_Mass_In_LBS:
                            return System.Convert.ToInt16(Device.Unit_Code.MU_LB_PER_SEC);
                        case Device.Unit_Code.Base_Mass_In_sTON:
                            return System.Convert.ToInt16(Device.Unit_Code.MU_STON_PER_SEC);
                        case Device.Unit_Code.Base_Mass_In_lTON:
                            return System.Convert.ToInt16(Device.Unit_Code.MU_LTON_PER_SEC);
                    }
                    break;
                case Device.Unit_Code.Time_Hour:
                    switch ((Device.Unit_Code)baseMassUnit)
                    {
                        case Device.Unit_Code.Base_Mass_In_Gram:
                            return System.Convert.ToInt16(Device.Unit_Code.MU_GM_PER_HR);
                        case Device.Unit_Code.Base_Mass_In_KG:
                            return System.Convert.ToInt16(Device.Unit_Code.MU_KG_PER_HR);
                        case Device.Unit_Code.Base_Mass_In_mTON:
                            return System.Convert.ToInt16(Device.Unit_Code.MU_MT_PER_HR);
                        case Device.Unit_Code.Base_Mass_In_LBS:
                            return System.Convert.ToInt16(Device.Unit_Code.MU_LB_PER_HR);
                        case Device.Unit_Code.Base_Mass_In_sTON:
                            return System.Convert.ToInt16(Device.Unit_Code.MU_STON_PER_HR);
                        case Device.Unit_Code.Base_Mass_In_lTON:
                            return System.Convert.ToInt16(Device.Unit_Code.MU_LTON_PER_HR);
                    }
                    break;
                case Device.Unit_Code.Time_Day:
                    switch ((Device.Unit_Code)baseMassUnit)
                    {
                        case Device.Unit_Code.Base_Mass_In_Gram:
                            return System.Convert.ToInt16(Device.Unit_Code.MU_GM_PER_DAY);
                        case Device.Unit_Code.Base_Mass_In_KG:
                            return System.Convert.ToInt16(Device.Unit_Code.MU_KG_PER_DAY);
                        case Device.Unit_Code.Base_Mass_In_mTON:
                            return System.Convert.ToInt16(Device.Unit_Code.MU_MT_PER_DAY);
                        case Device.Unit_Code.Base_Mass_In_LBS:
                            return System.Convert.ToInt16(Device.Unit_Code.MU_LB_PER_DAY);
                        case Device.Unit_Code.Base_Mass_In_sTON:
                            return System.Convert.ToInt16(Device.Unit_Code.MU_STON_PER_DAY);
                        case Device.Unit_Code.Base_Mass_In_lTON:
                            return System.Convert.ToInt16(Device.Unit_Code.MU_LTON_PER_DAY);
                    }
                    break;
                default:
                    break;
            }
            // An unlisted time or mass base gives 0, so callers must check for it before using the
            // code.
            return 0;

        }
        #endregion

        #region Old/New Unit Conversion Methods
        /// <summary>
        /// Fills the shared table map once from the static constructor. Dictionary.Add throws on a
        /// duplicate key, so a repeated unit code inside one table would stop type initialization,
        /// while the same code may appear in different tables (for example 58, 100 to 103 and 170
        /// to 172).
        /// </summary>
        private static void InitalizeUnitTables()
        {
            // Each local table is filled and then registered under its string key, and no local is
            // kept afterwards, so UnitConversionTables holds the only reference. In every table, a
            // code stored as Scalar with factor 1.0 passes values through unchanged; in the
            // temperature table that code is 32.
            var TemperatureConversionTable = new Dictionary<int, Tuple<float, UnitConversionMethod>>();
            var PressureConversionTable = new Dictionary<int, Tuple<float, UnitConversionMethod>>();
            var VolumeFlowConversionTable = new Dictionary<int, Tuple<float, UnitConversionMethod>>();
            var VolumeConversionTable = new Dictionary<int, Tuple<float, UnitConversionMethod>>();
            var MassConversionTable = new Dictionary<int, Tuple<float, UnitConversionMethod>>();
            var MassFlowConversionTable = new Dictionary<int, Tuple<float, UnitConversionMethod>>();
            var VelocityConversionTable = new Dictionary<int, Tuple<float, UnitConversionMethod>>();
            var TimeConversionTable = new Dictionary<int, Tuple<float, UnitConversionMethod>>();
            var DensityConversionTable = new Dictionary<int, Tuple<float, UnitConversionMethod>>();
            var ViscosityConversionTable = new Dictionary<int, Tuple<float, UnitConversionMethod>>();
            var EMFConversionTable = new Dictionary<int, Tuple<float, UnitConversionMethod>>();
            var CurrentConversionTable = new Dictionary<int, Tuple<float, UnitConversionMethod>>();
            var ConcentrationConversionTable = new Dictionary<int, Tuple<float, UnitConversionMethod>>();

            //Temperature Conversion
            TemperatureConversionTable.Add(32, new Tuple<float, UnitConversionMethod>(1.0f, UnitConversionMethod.Scalar));
            // Codes 33 and 34 use FunctionConversion; their factor of 1.0 is not read.
            TemperatureConversionTable.Add(33, new Tuple<float, UnitConversionMethod>(1.0f, UnitConversionMethod.Function));
            // FunctionConversion has formulas for codes 33 and 34, so these two entries depend on
            // that switch rather than on the stored float.
            TemperatureConversionTable.Add(34, new Tuple<float, UnitConversionMethod>(1.0f, UnitConversionMethod.Function));
            // Code 35 is stored as an offset of -273.15 and is applied by addition or subtraction.
            TemperatureConversionTable.Add(35, new Tuple<float, UnitConversionMethod>(-273.15f, UnitConversionMethod.Bias));

            // The key strings used here are the names callers must pass to ConvertToCommon.
            UnitConversionTables.Add("TemperatureConversion", TemperatureConversionTable);

            //Pressure Conversion
            PressureConversionTable.Add(1, new Tuple<float, UnitConversionMethod>(0.0024908176f, UnitConversionMethod.Scalar));
            PressureConversionTable.Add(2, new Tuple<float, UnitConversionMethod>(0.0338639f, UnitConversionMethod.Scalar));
            PressureConversionTable.Add(3, new Tuple<float, UnitConversionMethod>(0.02988981f, UnitConversionMethod.Scalar));
            PressureConversionTable.Add(4, new Tuple<float, UnitConversionMethod>(0.00009806379f, UnitConversionMethod.Scalar));
            PressureConversionTable.Add(5, new Tuple<float, UnitConversionMethod>(0.00133322458f, UnitConversionMethod.Scalar));
            // Code 6 with factor 0.068947576 turns 100 into 6.8947576 on the way in, and division
            // brings it back to 100.
            PressureConversionTable.Add(6, new Tuple<float, UnitConversionMethod>(0.068947576f, UnitConversionMethod.Scalar));
            // Code 7 has factor 1.0, so values in it equal the internal pressure unit.
            PressureConversionTable.Add(7, new Tuple<float, UnitConversionMethod>(1.0f, UnitConversionMethod.Scalar));
            PressureConversionTable.Add(8, new Tuple<float, UnitConversionMethod>(0.001f, UnitConversionMethod.Scalar));
            PressureConversionTable.Add(9, new Tuple<float, UnitConversionMethod>(0.000980665f, UnitConversionMethod.Scalar));
            PressureConversionTable.Add(10, new Tuple<float, UnitConversionMethod>(0.980665f, UnitConversionMethod.Scalar));
            PressureConversionTable.Add(11, new Tuple<float, UnitConversionMethod>(0.000009999967f, UnitConversionMethod.Scalar));
            PressureConversionTable.Add(12, new Tuple<float, UnitConversionMethod>(0.00999996662f, UnitConversionMethod.Scalar));
            PressureConversionTable.Add(13, new Tuple<float, UnitConversionMethod>(0.00133322458f, UnitConversionMethod.Scalar));
            PressureConversionTable.Add(14, new Tuple<float, UnitConversionMethod>(1.01324952f, UnitConversionMethod.Scalar));
            PressureConversionTable.Add(145, new Tuple<float, UnitConversionMethod>(0.0024884f, UnitConversionMethod.Scalar));
            // Code 237 has factor 10, so 3 becomes 30 on the way in.
            PressureConversionTable.Add(237, new Tuple<float, UnitConversionMethod>(10.0f, UnitConversionMethod.Scalar));
            PressureConversionTable.Add(238, new Tuple<float, UnitConversionMethod>(0.00249085183f, UnitConversionMethod.Scalar));
            PressureConversionTable.Add(239, new Tuple<float, UnitConversionMethod>(0.0000980650321f, UnitConversionMethod.Scalar));

            UnitConversionTables.Add("PressureConversion", PressureConversionTable);

            // Volume Flow Conversion 
            VolumeFlowConversionTable.Add(15, new Tuple<float, UnitConversionMethod>(0.47194743f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(16, new Tuple<float, UnitConversionMethod>(0.0630902f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(17, new Tuple<float, UnitConversionMethod>(0.016666668f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(18, new Tuple<float, UnitConversionMethod>(0.075768165f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(19, new Tuple<float, UnitConversionMethod>(0.2777778f, UnitConversionMethod.Scalar));

            // Codes 20 and 21 are missing from this table and appear in the velocity table
            // instead. A lookup of either under "VolumeFlowConversion" returns null, and the value
            // passes through unchanged.
            VolumeFlowConversionTable.Add(22, new Tuple<float, UnitConversionMethod>(3.7854118f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(23, new Tuple<float, UnitConversionMethod>(43.812637f, UnitConversionMethod.Scalar));
            // Code 24 has factor 1.0, as do 176 and 180, so values in those codes equal the
            // internal volume flow unit.
            VolumeFlowConversionTable.Add(24, new Tuple<float, UnitConversionMethod>(1.0f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(25, new Tuple<float, UnitConversionMethod>(11.574074f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(26, new Tuple<float, UnitConversionMethod>(28.316847f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(27, new Tuple<float, UnitConversionMethod>(0.0003277413f, UnitConversionMethod.Scalar));
            // Code 28 with factor 1000 turns 2 into 2000 on the way in, and 2000 / 1000 gives back
            // 2.
            VolumeFlowConversionTable.Add(28, new Tuple<float, UnitConversionMethod>(1000f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(29, new Tuple<float, UnitConversionMethod>(0.011574074f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(30, new Tuple<float, UnitConversionMethod>(0.0012628027f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(31, new Tuple<float, UnitConversionMethod>(0.000052616782f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(121, new Tuple<float, UnitConversionMethod>(0.2777778f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(122, new Tuple<float, UnitConversionMethod>(0.00027777778f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(123, new Tuple<float, UnitConversionMethod>(0.47194743f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(130, new Tuple<float, UnitConversionMethod>(0.00786579f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(131, new Tuple<float, UnitConversionMethod>(16.666666f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(132, new Tuple<float, UnitConversionMethod>(158.98729f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(133, new Tuple<float, UnitConversionMethod>(2.6497881f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(134, new Tuple<float, UnitConversionMethod>(0.044163138f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(135, new Tuple<float, UnitConversionMethod>(0.0018401308f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(136, new Tuple<float, UnitConversionMethod>(0.0010515032f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(137, new Tuple<float, UnitConversionMethod>(4.54609f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(138, new Tuple<float, UnitConversionMethod>(0.00027777778f, UnitConversionMethod.Scalar));
            // Codes 170 to 172 also appear in VolumeConversionTable with other factors; the table
            // name passed to ConvertToCommon decides which factor applies.
            VolumeFlowConversionTable.Add(170, new Tuple<float, UnitConversionMethod>(117.34776f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(171, new Tuple<float, UnitConversionMethod>(1.9557953f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(172, new Tuple<float, UnitConversionMethod>(0.03259654f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(173, new Tuple<float, UnitConversionMethod>(0.0013581892f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(174, new Tuple<float, UnitConversionMethod>(0.000011574074f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(175, new Tuple<float, UnitConversionMethod>(0.016666668f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(176, new Tuple<float, UnitConversionMethod>(1f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(177, new Tuple<float, UnitConversionMethod>(0.000011574074f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(178, new Tuple<float, UnitConversionMethod>(0.00027777778f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(179, new Tuple<float, UnitConversionMethod>(0.016666668f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(180, new Tuple<float, UnitConversionMethod>(1f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(181, new Tuple<float, UnitConversionMethod>(0.011574074f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(182, new Tuple<float, UnitConversionMethod>(16.666666f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(183, new Tuple<float, UnitConversionMethod>(1000f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(184, new Tuple<float, UnitConversionMethod>(0.0003277413f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(185, new Tuple<float, UnitConversionMethod>(0.00786579f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(186, new Tuple<float, UnitConversionMethod>(28.316847f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(187, new Tuple<float, UnitConversionMethod>(0.011574074f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(188, new Tuple<float, UnitConversionMethod>(0.2777778f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(189, new Tuple<float, UnitConversionMethod>(16.666666f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(190, new Tuple<float, UnitConversionMethod>(1000f, UnitConversionMethod.Scalar));
            VolumeFlowConversionTable.Add(235, new Tuple<float, UnitConversionMethod>(0.000043812637f, UnitConversionMethod.Scalar));
            // Code 2400 sits outside every range that ConvertToUnit checks, so only this table
            // path converts it.
            VolumeFlowConversionTable.Add(2400, new Tuple<float, UnitConversionMethod>(0.000011574f, UnitConversionMethod.Scalar));
            UnitConversionTables.Add("VolumeFlowConversion", VolumeFlowConversionTable);

            //Velocity Conversion
            VelocityConversionTable.Add(20, new Tuple<float, UnitConversionMethod>(0.3048f, UnitConversionMethod.Scalar));
            // Code 21 has factor 1.0 and is the internal velocity unit. Code 20, just above, with
            // factor 0.3048 turns 10 into 3.048.
            VelocityConversionTable.Add(21, new Tuple<float, UnitConversionMethod>(1.0f, UnitConversionMethod.Scalar));
            VelocityConversionTable.Add(114, new Tuple<float, UnitConversionMethod>(0.0254f, UnitConversionMethod.Scalar));
            VelocityConversionTable.Add(115, new Tuple<float, UnitConversionMethod>(0.000423333352f, UnitConversionMethod.Scalar));
            VelocityConversionTable.Add(116, new Tuple<float, UnitConversionMethod>(0.005080f, UnitConversionMethod.Scalar));
            VelocityConversionTable.Add(120, new Tuple<float, UnitConversionMethod>(0.00027777778f, UnitConversionMethod.Scalar));

            UnitConversionTables.Add("VelocityConversion", VelocityConversionTable);

            // Time Conversion 
            TimeConversionTable.Add(50, new Tuple<float, UnitConversionMethod>(60.0f, UnitConversionMethod.Scalar));
            // Code 51 has factor 1.0. Code 50 with factor 60 turns 2 into 120, and dividing 120 by
            // 60 brings it back to 2.
            TimeConversionTable.Add(51, new Tuple<float, UnitConversionMethod>(1.0f, UnitConversionMethod.Scalar));
            TimeConversionTable.Add(52, new Tuple<float, UnitConversionMethod>(3600.0f, UnitConversionMethod.Scalar));
            TimeConversionTable.Add(53, new Tuple<float, UnitConversionMethod>(86400.0f, UnitConversionMethod.Scalar));

            UnitConversionTables.Add("TimeConversion", TimeConversionTable);

            // Density Conversion 
            DensityConversionTable.Add(90, new Tuple<float, UnitConversionMethod>(0.999012f, UnitConversionMethod.Scalar));
            // Code 91 has factor 1.0 and is the internal density unit. This differs from the kg/m3
            // target of ConvertToUnit's density branch.
            DensityConversionTable.Add(91, new Tuple<float, UnitConversionMethod>(1.0f, UnitConversionMethod.Scalar));
            // Code 92 with factor 0.001 turns 850 into 0.85 on the way in.
            DensityConversionTable.Add(92, new Tuple<float, UnitConversionMethod>(0.001f, UnitConversionMethod.Scalar));
            DensityConversionTable.Add(93, new Tuple<float, UnitConversionMethod>(0.11982643f, UnitConversionMethod.Scalar));
            DensityConversionTable.Add(94, new Tuple<float, UnitConversionMethod>(0.016018463f, UnitConversionMethod.Scalar));
            DensityConversionTable.Add(95, new Tuple<float, UnitConversionMethod>(1.0f, UnitConversionMethod.Scalar));
            DensityConversionTable.Add(96, new Tuple<float, UnitConversionMethod>(1.0f, UnitConversionMethod.Scalar));
            DensityConversionTable.Add(97, new Tuple<float, UnitConversionMethod>(0.001f, UnitConversionMethod.Scalar));
            DensityConversionTable.Add(98, new Tuple<float, UnitConversionMethod>(27.679905f, UnitConversionMethod.Scalar));
            DensityConversionTable.Add(99, new Tuple<float, UnitConversionMethod>(1.1865529f, UnitConversionMethod.Scalar));
            // NONE entries are listed so the code is recognized, and the value passes through
            // unchanged.
            DensityConversionTable.Add(100, new Tuple<float, UnitConversionMethod>(1.0f, UnitConversionMethod.NONE));
            // Code 101 has no entry in this table, so ConvertToCommon returns such a value
            // unchanged through the null lookup, with the same effect as a NONE entry.
            DensityConversionTable.Add(102, new Tuple<float, UnitConversionMethod>(1.0f, UnitConversionMethod.NONE));
            DensityConversionTable.Add(103, new Tuple<float, UnitConversionMethod>(1.0f, UnitConversionMethod.NONE));
            // Code 104 goes through the API gravity formula in FunctionConversion.
            DensityConversionTable.Add(104, new Tuple<float, UnitConversionMethod>(1.0f, UnitConversionMethod.Function));
            DensityConversionTable.Add(146, new Tuple<float, UnitConversionMethod>(1.0f, UnitConversionMethod.NONE));
            DensityConversionTable.Add(147, new Tuple<float, UnitConversionMethod>(1.0f, UnitConversionMethod.NONE));
            DensityConversionTable.Add(148, new Tuple<float, UnitConversionMethod>(1.0f, UnitConversionMethod.NONE));

            UnitConversionTables.Add("DensityConversion", DensityConversionTable);

            //Viscosity Conversion
            ViscosityConversionTable.Add(54, new Tuple<float, UnitConversionMethod>(1.0f, UnitConversionMethod.NONE));
            // Both viscosity codes are NONE, so their stored 1.0 is never read and values pass
            // through unchanged.
            ViscosityConversionTable.Add(55, new Tuple<float, UnitConversionMethod>(1.0f, UnitConversionMethod.NONE));
            UnitConversionTables.Add("ViscosityConversion", ViscosityConversionTable);

            //EMF Conversion
            EMFConversionTable.Add(36, new Tuple<float, UnitConversionMethod>(1000f, UnitConversionMethod.Scalar));
            // Code 36 with factor 1000 turns 0.5 into 500 and back. Code 58 also appears in the
            // current table as NONE, and in both tables it leaves values unchanged.
            EMFConversionTable.Add(58, new Tuple<float, UnitConversionMethod>(1.0f, UnitConversionMethod.Scalar));

            UnitConversionTables.Add("EMFConversion", EMFConversionTable);

            //CurrentConversion
            CurrentConversionTable.Add(58, new Tuple<float, UnitConversionMethod>(1f, UnitConversionMethod.NONE));

            // This table has a single entry, so any other code under "CurrentConversion" passes
            // through through the null lookup.
            UnitConversionTables.Add("CurrentConversion", CurrentConversionTable);

            // Concentration Conversion 
            ConcentrationConversionTable.Add(100, new Tuple<float, UnitConversionMethod>(1.0f, UnitConversionMethod.NONE));
            ConcentrationConversionTable.Add(101, new Tuple<float, UnitConversionMethod>(1.0f, UnitConversionMethod.NONE));
            ConcentrationConversionTable.Add(102, new Tuple<float, UnitConversionMethod>(1.0f, UnitConversionMethod.NONE));
            ConcentrationConversionTable.Add(103, new Tuple<float, UnitConversionMethod>(1.0f, UnitConversionMethod.NONE));
            ConcentrationConversionTable.Add(105, new Tuple<float, UnitConversionMethod>(1.0f, UnitConversionMethod.NONE));
            ConcentrationConversionTable.Add(106, new Tuple<float, UnitConversionMethod>(1.0f, UnitConversionMethod.NONE));
            ConcentrationConversionTable.Add(107, new Tuple<float, UnitConversionMethod>(1.0f, UnitConversionMethod.NONE));
            ConcentrationConversionTable.Add(108, new Tuple<float, UnitConversionMethod>(1.0f, UnitConversionMethod.NONE));
            ConcentrationConversionTable.Add(109, new Tuple<float, UnitConversionMethod>(1.0f, UnitConversionMethod.NONE));
            // Code 139 is the one Scalar entry in this table: 250 becomes 0.00025 on the way in,
            // and dividing by 0.000001 gives back 250.
            ConcentrationConversionTable.Add(139, new Tuple<float, UnitConversionMethod>(0.000001f, UnitConversionMethod.Scalar));
            ConcentrationConversionTable.Add(160, new Tuple<float, UnitConversionMethod>(1.0f, UnitConversionMethod.NONE));
            ConcentrationConversionTable.Add(169, new Tuple<float, UnitConversionMethod>(1.0f, UnitConversionMethod.NONE));
            UnitConversionTables.Add("ConcentrationConversion", ConcentrationConversionTable);

            //MassFlow Conversion
            MassFlowConversionTable.Add(70, new Tuple<float, UnitConversionMethod>(0.001f, UnitConversionMethod.Scalar));
            MassFlowConversionTable.Add(71, new Tuple<float, UnitConversionMethod>(0.0000166666668f, UnitConversionMethod.Scalar));
            MassFlowConversionTable.Add(72, new Tuple<float, UnitConversionMethod>(0.0000002777778f, UnitConversionMethod.Scalar));
            // Code 73 has factor 1.0 and is the internal mass flow unit. Code 70, above it, with
            // factor 0.001 turns 500 into 0.5.
            MassFlowConversionTable.Add(73, new Tuple<float, UnitConversionMethod>(1.0f, UnitConversionMethod.Scalar));
            MassFlowConversionTable.Add(74, new Tuple<float, UnitConversionMethod>(0.016666668f, UnitConversionMethod.Scalar));
            MassFlowConversionTable.Add(75, new Tuple<float, UnitConversionMethod>(0.000277777781f, UnitConversionMethod.Scalar));
            MassFlowConversionTable.Add(76, new Tuple<float, UnitConversionMethod>(0.0000115740742f, UnitConversionMethod.Scalar));
            MassFlowConversionTable.Add(77, new Tuple<float, UnitConversionMethod>(16.6666670f, UnitConversionMethod.Scalar));
            MassFlowConversionTable.Add(78, new Tuple<float, UnitConversionMethod>(0.277777791f, UnitConversionMethod.Scalar));
            MassFlowConversionTable.Add(79, new Tuple<float, UnitConversionMethod>(0.0115740742f, UnitConversionMethod.Scalar));
            MassFlowConversionTable.Add(80, new Tuple<float, UnitConversionMethod>(0.45359236f, UnitConversionMethod.Scalar));
            MassFlowConversionTable.Add(81, new Tuple<float, UnitConversionMethod>(0.0075598727f, UnitConversionMethod.Scalar));
            MassFlowConversionTable.Add(82, new Tuple<float, UnitConversionMethod>(0.000125997878f, UnitConversionMethod.Scalar));
            MassFlowConversionTable.Add(83, new Tuple<float, UnitConversionMethod>(0.00000524991159f, UnitConversionMethod.Scalar));
            MassFlowConversionTable.Add(84, new Tuple<float, UnitConversionMethod>(15.1197462f, UnitConversionMethod.Scalar));
            MassFlowConversionTable.Add(85, new Tuple<float, UnitConversionMethod>(0.251995773f, UnitConversionMethod.Scalar));
            MassFlowConversionTable.Add(86, new Tuple<float, UnitConversionMethod>(0.010499824f, UnitConversionMethod.Scalar));
            MassFlowConversionTable.Add(87, new Tuple<float, UnitConversionMethod>(0.282235265f, UnitConversionMethod.Scalar));
            MassFlowConversionTable.Add(88, new Tuple<float, UnitConversionMethod>(0.0117598032f, UnitConversionMethod.Scalar));
            // Four-digit codes such as 7000 to 8800 and 2400 sit outside the ranges ConvertToUnit
            // checks, so they are reached only through these tables.
            MassFlowConversionTable.Add(7000, new Tuple<float, UnitConversionMethod>(115741000f, UnitConversionMethod.Scalar));
            // Code 7700 with factor 1000 turns 1.5 into 1500 on the way in.
            MassFlowConversionTable.Add(7700, new Tuple<float, UnitConversionMethod>(1000f, UnitConversionMethod.Scalar));
            MassFlowConversionTable.Add(8400, new Tuple<float, UnitConversionMethod>(907.185f, UnitConversionMethod.Scalar));
            MassFlowConversionTable.Add(8700, new Tuple<float, UnitConversionMethod>(16.93412f, UnitConversionMethod.Scalar));
            MassFlowConversionTable.Add(8800, new Tuple<float, UnitConversionMethod>(1016.04694f, UnitConversionMethod.Scalar));
            UnitConversionTables.Add("MassFlowConversion", MassFlowConversionTable);

            //Volume Conversion
            VolumeConversionTable.Add(40, new Tuple<float, UnitConversionMethod>(3.7854118f, UnitConversionMethod.Scalar));
            // Codes 41, 167 and 171 have factor 1.0 and match the internal volume unit.
            VolumeConversionTable.Add(41, new Tuple<float, UnitConversionMethod>(1f, UnitConversionMethod.Scalar));
            VolumeConversionTable.Add(42, new Tuple<float, UnitConversionMethod>(4.54609f, UnitConversionMethod.Scalar));
            // Code 43 with factor 1000 turns 2 into 2000 on the way in.
            VolumeConversionTable.Add(43, new Tuple<float, UnitConversionMethod>(1000f, UnitConversionMethod.Scalar));
            VolumeConversionTable.Add(46, new Tuple<float, UnitConversionMethod>(158.98729f, UnitConversionMethod.Scalar));
            VolumeConversionTable.Add(110, new Tuple<float, UnitConversionMethod>(35.23907f, UnitConversionMethod.Scalar));
            VolumeConversionTable.Add(111, new Tuple<float, UnitConversionMethod>(764.5549f, UnitConversionMethod.Scalar));
            VolumeConversionTable.Add(112, new Tuple<float, UnitConversionMethod>(28.316847f, UnitConversionMethod.Scalar));
            VolumeConversionTable.Add(113, new Tuple<float, UnitConversionMethod>(0.016387064f, UnitConversionMethod.Scalar));
            VolumeConversionTable.Add(124, new Tuple<float, UnitConversionMethod>(119.24047f, UnitConversionMethod.Scalar));
            VolumeConversionTable.Add(166, new Tuple<float, UnitConversionMethod>(1000f, UnitConversionMethod.Scalar));
            VolumeConversionTable.Add(167, new Tuple<float, UnitConversionMethod>(1f, UnitConversionMethod.Scalar));
            VolumeConversionTable.Add(168, new Tuple<float, UnitConversionMethod>(28.316847f, UnitConversionMethod.Scalar));
            // Code 170 here differs slightly from the 117.34776 stored for it in the volume flow
            // table.
            VolumeConversionTable.Add(170, new Tuple<float, UnitConversionMethod>(117.348694f, UnitConversionMethod.Scalar));
            VolumeConversionTable.Add(171, new Tuple<float, UnitConversionMethod>(1f, UnitConversionMethod.Scalar));
            VolumeConversionTable.Add(172, new Tuple<float, UnitConversionMethod>(1000f, UnitConversionMethod.Scalar));
            VolumeConversionTable.Add(236, new Tuple<float, UnitConversionMethod>(100f, UnitConversionMethod.Scalar));
            UnitConversionTables.Add("VolumeConversion", VolumeConversionTable);

            //Mass Conversion
            MassConversionTable.Add(60, new Tuple<float, UnitConversionMethod>(0.001f, UnitConversionMethod.Scalar));
            // Code 61 has factor 1.0 and is the internal mass unit.
            MassConversionTable.Add(61, new Tuple<float, UnitConversionMethod>(1f, UnitConversionMethod.Scalar));
            MassConversionTable.Add(62, new Tuple<float, UnitConversionMethod>(1000f, UnitConversionMethod.Scalar));
            // Code 63 with factor 0.45359236 turns 10 into about 4.5359 on the way in.
            MassConversionTable.Add(63, new Tuple<float, UnitConversionMethod>(0.45359236f, UnitConversionMethod.Scalar));
            MassConversionTable.Add(64, new Tuple<float, UnitConversionMethod>(907.18475f, UnitConversionMethod.Scalar));
            MassConversionTable.Add(65, new Tuple<float, UnitConversionMethod>(1016.04694f, UnitConversionMethod.Scalar));
            MassConversionTable.Add(125, new Tuple<float, UnitConversionMethod>(0.028349523f, UnitConversionMethod.Scalar));
            // This is the last registration. If any earlier Add threw, the map stays partly filled
            // and type initialization fails.
            UnitConversionTables.Add("MassConversion", MassConversionTable);
        }
        /// <summary>
        /// Throws KeyNotFoundException for an unknown table name, which is why ConvertToCommon
        /// checks the name first; an unknown unit code returns null.
        /// </summary>
        private static Tuple<float, UnitConversionMethod> GetConversionMethod(string conversionTableKey, int unitCode)
        {
            // The Dictionary indexer throws KeyNotFoundException for an absent table name; this
            // method itself does no check.
            Dictionary<int, Tuple<float, UnitConversionMethod>> conversionTable = UnitConversionTables[conversionTableKey];
            // The code is checked before indexing because the indexer would otherwise throw for a
            // code the table lacks.
            if (conversionTable.ContainsKey(unitCode))
            {
                return conversionTable[unitCode];
            }
            // null tells ConvertToCommon that the code is unknown, and it then returns the input
            // unchanged.
            return null;
        }
        /// <summary>
        /// Function Conversion
        /// </summary>
        /// <param name="conversionType">TO_INERNAL_UNIT or FROM_INTERNAL_UNIT</param>
        public static double FunctionConversion(UnitConversionType conversionType, int unitCode, double value)
        {
            // result starts as the input, so a code with no case below comes back unchanged.
            double result = value;
            // Only codes 33, 34 and 104 have a formula here; any other code returns the value
            // unchanged, so a table entry marked Function without a case below is silently a
            // no-op.
            switch (unitCode)
            {
                case 33:
                    {
                        if (conversionType == UnitConversionType.TO_INERNAL_UNIT)
                        {
                            // Fahrenheit to internal: (value - 32) / 1.8, e.g. 212 gives 100.
                            result = (value - 32) / 1.8;
                        }
                        else
                        {
                            // Internal back to Fahrenheit multiplies by the float 1.8, so 100
                            // gives about 211.999995; the to-internal branch divides by the double
                            // 1.8.
                            result = (value * 1.8f) + 32;
                        }
                        break;
                    }
                case 34:
                    {
                        if (conversionType == UnitConversionType.TO_INERNAL_UNIT)
                        {
                            // Rankine to internal: (value - 491.67) / 1.8, e.g. 671.67 gives 100.
                            result = (value - 491.67f) / 1.8f;
                        }
                        else
                        {
                            // Internal back to Rankine: 100 × 1.8 + 491.67 gives about 671.67.
                            result = (value * 1.8f) + 491.67f;
                        }
                        break;
                    }
                case 104:
                    {
                        if (conversionType == UnitConversionType.TO_INERNAL_UNIT)
                        {
                            // An API gravity of -131.5 would divide by zero, so that input maps to
                            // 0 instead of throwing or returning infinity.
                            if (value == -131.5)
                            {
                                result = 0;
                            }
                            else
                            {
                                // API gravity to density: 141.3602 / (API + 131.5), e.g. 10 gives
                                // about 0.999.
                                result = 141.3602f / (value + 131.5);
                            }
                        }
                        else
                        {
                            // A zero density has no finite API gravity, so it is reported as the
                            // 9999 ceiling.
                            if (value == 0)
                            {
                                result = 9999;
                            }
                            else
                            {
                                // Density to API gravity: 0.999 gives about 141.50 − 131.5 = 10.0.
                                result = (141.3602f / (value)) - 131.5;
                            }
                            // Very small densities give huge API values (0.01 gives about 14004),
                            // so results are clamped to 9999 in both the zero and non-zero paths.
                            if (result > 9999)
                            {
                                result = 9999;
                            }
                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
            // The method is public and does not check the table map, so it can also be called
            // directly with any code.
            return result;
        }

        /// <summary>
        /// Converts between a table's unit and that table's internal unit using the factor and
        /// method stored for unitCode. An unknown table name or an unknown unit code returns the
        /// value unchanged rather than failing.
        /// </summary>
        public static double ConvertToCommon(UnitConversionType conversionType, int unitCode, double value, string conversionTable)
        {
            // result starts as the input, so each early return below hands back the value
            // untouched.
            double result = value;
            // The map uses the default string comparer, so table names must match the keys
            // exactly, including case; a mismatch passes the value through.
            if (!UnitConversionTables.ContainsKey(conversionTable))
            {
                return result;
            }
            // The name is already known here, so GetConversionMethod cannot throw, and it returns
            // null only for an unknown code.
            Tuple<float, UnitConversionMethod> targetUnitCode = GetConversionMethod(conversionTable, unitCode);
            // An unknown unit code is not an error; the value is returned as given.
            if (targetUnitCode == null)
            {
                return result;
            }
            // A method value not listed below also leaves the value unchanged.
            switch (targetUnitCode.Item2)
            {
                case UnitConversionMethod.NONE:
                    // NONE entries leave the value as it was, and their stored float is ignored.
                    result = value;
                    break;
                case UnitConversionMethod.Bias:
                    {
                        if (conversionType == UnitConversionType.TO_INERNAL_UNIT)
                        {
                            // Bias adds the stored offset going to internal units and subtracts it
                            // coming back, e.g. code 35 with -273.15 turns 373.15 into 100.
                            result = value + targetUnitCode.Item1;
                        }
                        else
                        {
                            // Leaving the internal unit, code 35 computes 100 − (−273.15) =
                            // 373.15.
                            result = value - targetUnitCode.Item1;
                        }
                        break;
                    }
                case UnitConversionMethod.Scalar:
                    {
                        // Scalar multiplies going to internal units and divides coming back, so a
                        // stored factor of zero would give infinity on the way out; every factor
                        // in the tables is non-zero.
                        if (conversionType == UnitConversionType.TO_INERNAL_UNIT)
                        {
                            // Going to internal units, code 6 turns 100 into 100 × 0.068947576 =
                            // 6.8947576.
                            result = value * targetUnitCode.Item1;
                        }
                        else
                        {
                            // Leaving the internal unit reverses the scaling, so 6.8947576 divided
                            // by 0.068947576 gives back 100.
                            result = value / targetUnitCode.Item1;
                        }
                        break;
                    }
                case UnitConversionMethod.Function:
                    {
                        // The stored float is ignored for Function entries; the formula is chosen
                        // by unitCode alone.
                        result = FunctionConversion(conversionType, unitCode, value);
                        break;
                    }
            }
            // Apart from the early returns, this is the one exit, and it carries either the
            // converted value or the untouched input.
            return result;
        }
        #endregion
    }
}
