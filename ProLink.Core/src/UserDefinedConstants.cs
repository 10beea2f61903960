using System;

namespace ProLink.Core
{
    /// <summary>
    /// Defines user-defined constant values.
    /// </summary>
    public static class UserDefinedConstants
    {
        /// <summary>
        /// constant for the special value 253.
        /// </summary>
        public const UInt16 specialValue = 253;
        /// <summary>
        ///  constant string for empty space.
        /// </summary>
        public const string emptySpace = " ";
        /// <summary>
        ///  constant string for New Smv Report.
        /// </summary>
        public const string NewSmvReport = "NewSmvReport";
        /// <summary>
        ///  constant string for sensor index number.
        /// </summary>
        public const string SensorIndexNumber = "SensorIndexNumber";
        /// <summary>
        /// constant string for sensor index SP.
        /// </summary>
        public const string SensorIndexSP = "SensorIndexSP";
        /// <summary>
        ///  constant string for sensor1.
        /// </summary>
        public const string sensor1 = "Sensor1";
        /// <summary>
        ///  constant string for sensor2.
        /// </summary>
        public const string sensor2 = "Sensor2";
        /// <summary>
        ///  constant string for zero value.
        /// </summary>
        public const string zero_String = "0";
        /// <summary>
        ///  constant string for one value.
        /// </summary>
        public const string one_String = "1";
        /// <summary>
        ///  constant string for Sensor type 16.
        /// </summary>
        public const string SensorType_Str16 = "SensorType_Str16";
        /// <summary>
        ///  constant string for field name "Warning".
        /// </summary>
        public const string Warning = "Warning";
        /// <summary>
        /// Names used as property keys; the strings are not the same as the constant names.
        /// </summary>
        public const string UniversalHart = "HartUniversalMode";
        public const string TransmitterSoftwareVersionNumber = "TransmitterSoftwareVersionNumber";
        /// <summary>
        /// The stored key is "WellCfgIndex", not the constant's name.
        /// </summary>
        public const string WellIndexNumber = "WellCfgIndex";
        /// <summary>
        /// Constant string for "."
        /// </summary>
        public const string Dot = ".";


    }
}
