/*
 * String constants whose values equal their identifiers, so item reads and writes name device
 * items by a checked identifier instead of a typed literal; the class has no behaviour, and
 * entries are in alphabetical order, not grouped by screen.
 */
namespace ProLink.DeviceUI
{
    /// <summary>
    /// Names of the device data items (and the virtual items the output levels mediator adds) that the
    /// frequency output, secondary frequency output and output levels screens read and write; each value is
    /// the item's name.
    /// </summary>
    public static class ItemNames
    {
        public const string DefinemAmeasurementpoint = "DefinemAmeasurementpoint";
        public const string DiscreteOutput1Assignment = "DiscreteOutput1Assignment";
        public const string DiscreteOutput2Assignment = "DiscreteOutput2Assignment";
        public const string FO2FixedValue = "FO2FixedValue";
        public const string FOFixed = "FOFixed";
        public const string FixFrequencyOutput = "FixFrequencyOutput";
        public const string FixedFrequency = "FixedFrequency";
        public const string FreqPulseOutputVariable = "FreqPulseOutputVariable";
        /// <summary>
        /// FreqPulseOutputVariable and FreqPulseOutputVariableCode are separate items, as are
        /// PrimaryMAOVariable and PrimaryMAOVariableCode; the constants alone do not say how the
        /// two of a pair relate.
        /// </summary>
        public const string FreqPulseOutputVariableCode = "FreqPulseOutputVariableCode";
        public const string FrequencyOutputFlowrate = "FrequencyOutputFlowrate";
        public const string FrequencyOutputFrequency = "FrequencyOutputFrequency";
        public const string FrequencyOutputVariable = "FrequencyOutputVariable";
        public const string Level_Shifted_4_20mASetOutputTo = "Level_Shifted_4_20mASetOutputTo";
        public const string OutputChannelBTypeAssignment = "OutputChannelBTypeAssignment";
        public const string OutputChannelCTypeAssignment = "OutputChannelCTypeAssignment";
        public const string OutputOptionBoard = "OutputOptionBoard";
        public const string PrimaryMAOVariable = "PrimaryMAOVariable";
        public const string PrimaryMAOVariableCode = "PrimaryMAOVariableCode";
        /// <summary>
        /// Same string that FixMilliamp1 reads as a literal for its read-back, so changing it here
        /// does not change that read.
        /// </summary>
        public const string PrimarymAOutputActual = "PrimarymAOutputActual";
        public const string SecondaryFOFixed = "SecondaryFOFixed";
        public const string SecondaryFrequencyOutputVariable = "SecondaryFrequencyOutputVariable";
        public const string SecondaryVariable = "SecondaryVariable";
        public const string SecondaryVariableCodeHART = "SecondaryVariableCodeHART";
    }
}
